/*
 * Opens single pages of the GARTAREX and FENVANOR UIPs inside UipHarness.Run, which starts a UIP
 * on a simulated HART or Fieldbus host and gives the test a harness for navigating and checking.
 * Most tests navigate to a page and cast the root page's current page to the expected view model
 * through CurrentPage. They then assert on its members, on the 65k commands the simulated device
 * received, or on the messages the harness recorded. Some tests first set registers or device
 * parameter values so that the page meets a chosen device state. The guided setup tests build
 * their own GuidedSetup from step builders instead of navigating to one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Fdi.Host;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.UI.Pages.Settings;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    /// <summary>
    /// Pages of the UIPs' maps, navigated on the stand-in host as the UIP navigates them.
    /// </summary>
    public class UipPageTests
    {
        /// <summary>
        /// Reads the page shown inside the root page at the moment of the call, so tests call it
        /// again after each navigation. The cast only holds while the navigation's root page
        /// implements IRootPage.
        /// </summary>
        private static IPage CurrentPage(UipHarness harness) => ((IRootPage)harness.Tools.Navigation.RootPage).CurrentPage;

        [Fact]
        public void SuppressedEchoesPageShowsTheLengthUnitInItsHeaders()
        {
            // Its headers follow the length unit's text: a refresh that changes nothing must not start them again
            UipHarness.Run("GARTAREX.Hart", UipHarness.HartHost(0x7A, 0x1D0), harness =>
            {
                // Navigate returns the path it ended on, so comparing it with the requested path
                // fails the test if navigation stopped on another page.
                Assert.Equal("EchoCurveSuppressedEchoes", harness.Navigate("EchoCurveSuppressedEchoes", "EchoCurveSuppressedEchoes", true));
                var page = Assert.IsType<EchoCurveSuppressedEchoesViewModel>(CurrentPage(harness));
                // Only the prefix is checked, so the test holds whichever length unit the settings
                // choose.
                Assert.StartsWith("Distance [", page.DistanceHeader);
            });
        }

        [Fact]
        public void EchoCurveOptionsLeftWithoutSavingKeepTheCustomRange()
        {
            UipHarness.Run("GARTAREX.Hart", UipHarness.HartHost(0x7A, 0x1D0), harness =>
            {
                // The page adds its local range parameters; a saved custom range of 2..5 m
                harness.Navigate("EchoCurveOptions", "EchoCurveOptions", true);
                // Leaving for Settings after the first visit lets the range parameters, which
                // exist once the page has been opened, be set from outside before the page is
                // opened again.
                harness.Tools.Navigation.ExecuteNavigate("Settings");
                FieldDeviceBase device = harness.Tools.Device;
                // The same parameter objects are kept across the navigations, so the assertions
                // below read the values the page itself writes.
                IParameter from = device.GetParameter(EchoCurveOptionsViewModel.DistanceRangeFromName);
                IParameter to = device.GetParameter(EchoCurveOptionsViewModel.DistanceRangeToName);
                from.Value.SetDeviceValue(2.0f);
                to.Value.SetDeviceValue(5.0f);
                // Writing 0 to the use-default flag makes the reopened page start with the custom
                // range.
                device.GetParameter(EchoCurveOptionsViewModel.UseDefaultDistanceRangeName).Value.SetDeviceValue(0u);

                harness.Navigate("EchoCurveOptions", "EchoCurveOptions", true);
                var page = Assert.IsType<EchoCurveOptionsViewModel>(CurrentPage(harness));
                Assert.False(page.UseDefaultDistanceRange);
                // Ticking the box writes the default range into the same "from" parameter the test
                // holds, which is what the next assertion reads.
                page.UseDefaultDistanceRange = true;
                Assert.Equal(0.0f, Convert.ToSingle(from.Value.DeviceValue)); // the tick shows the default range (reference offset 0)

                // Left by the menu without saving: the custom range is kept
                harness.Tools.Navigation.ExecuteNavigate("Settings");
                // After leaving without saving, "from" is back at 2.0 and "to" at 5.0, not the 0.0
                // default that the tick had put in.
                Assert.Equal(2.0f, Convert.ToSingle(from.Value.DeviceValue));
                Assert.Equal(5.0f, Convert.ToSingle(to.Value.DeviceValue));
            });
        }

        [Fact]
        public void SettingsEntryOfTheRootViewsShowsTheAboutTab()
        {
            // The root views' Settings button navigates the menu's hidden entry by its path
            UipHarness.Run("GARTAREX.Fieldbus", UipHarness.FieldbusHost(), harness =>
            {
                Assert.Equal("Settings", harness.Navigate("Settings", "Settings"));
                // Single fails unless the settings page holds exactly one tab, and IsType fails
                // unless that tab is the About page.
                var about = Assert.IsType<SettingsAboutViewModel>(Assert.IsType<SettingsViewModel>(CurrentPage(harness)).Pages.Single());
                Assert.Equal(Framework.ProtocolType.Fieldbus, about.Protocol);
                Assert.False(string.IsNullOrEmpty(about.UipVersion));
            });
        }

        [Theory]
        [InlineData(0x4000u, true)]
        [InlineData(0u, false)]
        public void FenvanorStartShowsCommunicationsForADeviceWithItsHardware(uint hardwareConfiguration, bool shown)
        {
            HostDeviceAccess host = UipHarness.HartHost(0x93, 0x1B0);
            // The register is set on the host before Run, so its value is already there when the
            // startup pages read the device.
            host.HartDevice.SetRegister(SimulatedRegisterType.Input, 1204, hardwareConfiguration);
            UipHarness.Run("FENVANOR.Hart", host, harness =>
            {
                // The menu is checked only after navigation has reached StartupStatusBar, that is,
                // after the device-specific startup page.
                harness.Navigate("StartupDeviceSpecific", "StartupStatusBar");
                // Single throws if the menu holds no entry named Communications or more than one,
                // so the visibility check is made on exactly one item.
                Assert.Equal(shown, harness.Tools.Navigation.Menu.MenuItems.Single(entry => entry.Name == "Communications").IsVisible);
            });
        }

        [Fact]
        public void ActiveAlertsPageListsAnActiveAlertWithItsDetails()
        {
            // No host device is passed, so the alert parameters get their values directly from
            // ReadResult objects instead of from a device read. The run uses UipMode.Diagnostics.
            UipHarness.Run("GARTAREX.Hart", null, harness =>
            {
                // As the backup load page reads a backup into the device: bit 3 (antenna) active with two of its details
                foreach (var register in new Dictionary<string, uint> { ["AlertBitTree-AlertSummary"] = 0x8, ["AlertBitTree-Alert_Antenna_Details"] = 0x5 })
                {
                    // Each value is wrapped in a ReadResult with status Ok, the form in which a
                    // device read delivers it, and is set on the parameter found by its name.
                    var result = new ReadResult(register.Key);
                    result.SetResult(register.Value, ReadStatus.Ok, DateTime.Now);
                    harness.Tools.Device.GetAllParameters()[register.Key].Value.SetDeviceValue(result);
                }

                Assert.Equal("DiagActiveAlerts", harness.Navigate("DiagActiveAlerts", "DiagActiveAlerts", true));
                var alert = Assert.Single(Assert.IsType<DiagActiveAlertsEagleViewModel>(CurrentPage(harness)).Alerts);
                // 0x8 has only bit 3 set, which gives one alert with BitNumber 3. Details keeps
                // the raw 0x5, and the 2 items match the two set bits of 0x5 (bits 0 and 2).
                Assert.Equal(new uint[] { 3, 5, 2 }, new[] { alert.BitNumber, alert.Details, (uint)alert.Items.Count });
            }, UipMode.Diagnostics);
        }

        [Fact]
        public void ProofTestPageOfADeviceReportingHartRevisionZeroOpensWithoutASubPage()
        {
            // HART revision (holding register 1010) left at 0: neither proof test applies
            UipHarness.Run("GARTAREX.Hart", UipHarness.HartHost(0x7A, 0x1D0), harness =>
            {
                // The version parameter is read before navigating, so the page builds its sub
                // pages from the value the host holds.
                harness.Tools.Device.ReadParameters(new List<string> { "CM_HART-HartVersion" });
                Assert.Equal("ProofTest", harness.Navigate("ProofTest", "ProofTest"));
                Assert.Empty(Assert.IsType<GARTAREX.Pages.ProofTestAndVerificationViewModel>(CurrentPage(harness)).Pages);
            });
        }

        [Fact]
        public void LoopTestSetsTheLoopCurrentThroughItsCommand()
        {
            HostDeviceAccess host = UipHarness.HartHost(0x7A, 0x1D0);
            UipHarness.Run("GARTAREX.Hart", host, harness =>
            {
                // 4 mA: the button the page selects when it has read the device
                harness.Navigate("LoopTest", "LoopTest", true);
                // PushFrame pumps the dispatcher on this thread until the ApplyChanges callback
                // clears Continue. The asynchronous write has therefore finished before the
                // received commands are inspected, and without it First could find no command.
                var done = new DispatcherFrame();
                ((DevicePageBase)CurrentPage(harness)).ApplyChanges(() => done.Continue = false);
                Dispatcher.PushFrame(done);
                var command = host.HartDevice.Received65kCommands.First();
                // Parameter2 carries the bit pattern of the 4.0f float read as an unsigned integer
                // (0x40800000), which is how the loop current travels in the command.
                Assert.Equal(new uint[] { 1, 0xBADBAD, BitConverter.ToUInt32(BitConverter.GetBytes(4.0f), 0) }, new[] { command.Command, command.Parameter1, command.Parameter2 });
            });
        }

        [Fact]
        public void UpgradeGoesBackOnceAfterTheStartCodeIsWritten()
        {
            // The page passes its own callback to its operation: it runs once
            UipHarness.Run("GARTAREX.Hart", UipHarness.HartHost(0x7A, 0x1D0), harness =>
            {
                NavigationBase navigation = harness.Tools.Navigation;
                harness.Navigate("WriteProtectionEnable", "WriteProtectionEnable");
                navigation.ExecuteNavigate("SafetyModeDisable", true);
                navigation.ExecuteNavigate("UpgradeDevice", true);
                var page = (DevicePageBase)CurrentPage(harness);
                // Apply is only triggered once the page has stopped communicating. RunUntil's
                // result is asserted, so the test fails if the page is still busy when the wait
                // gives up.
                Assert.True(harness.RunUntil(() => !page.IsCommunicationBusy));
                page.ApplyChangesCommand.Execute(null);
                // Waits for the page to navigate away on its own after the start code has been
                // written.
                Assert.True(harness.RunUntil(() => navigation.CurrentPath != "UpgradeDevice"));
                // Ending on SafetyModeDisable, the page opened just before UpgradeDevice, shows
                // exactly one back navigation; a second one would have left that page too.
                Assert.Equal("SafetyModeDisable", navigation.CurrentPath);
            });
        }

        [Fact]
        public void ShownWriteProtectionDisablePageIsLeftWithoutAskingAboutUnsavedChanges()
        {
            UipHarness.Run("GARTAREX.Hart", UipHarness.HartHost(0x7A, 0x1D0), harness =>
            {
                harness.Navigate("WriteProtectionDisable", "WriteProtectionDisable", true);
                Assert.Equal("WriteProtectionEnable", harness.Navigate("WriteProtectionEnable", "WriteProtectionEnable"));
                // An empty message list means no question about unsaved changes was raised on
                // leaving the write protection disable page.
                Assert.Empty(harness.Messages);
            });
        }

        [Fact]
        public void WizardPassesOverAStepThatDoesNotApplyAndMovingOnRunsTheStepsOwnWrite()
        {
            // Under Mono the guided setup's own classes need WPF: its first steps run in a guided setup of their own
            HostDeviceAccess host = UipHarness.HartHost(0x7A, 0x1D0);
            UipHarness.Run("GARTAREX.Hart", host, harness =>
            {
                // The wizard is assembled by hand from the step builders: the operational mode
                // step, the disable safety mode step, and a wrapped WriteProtectionEnable page as
                // the last step.
                var wizard = new GuidedSetup(harness.Tools);
                var operationalMode = new GsOperationalModeViewModelBuilder(harness.Tools, wizard, true)
                    .OperationalMode("PM_SystemInfo-OperationalMode").SisOptions("OperationalMode", "IsSisEnabled").Build();
                wizard.Pages.Add(operationalMode);
                wizard.Pages.Add(new GsDisableSafetyModeViewModelBuilder(harness.Tools, wizard, true)
                    .DeviceStatus("PM_SystemInfo-OperationalMode", "Status-WriteProtectStatus").SisMessage("CM_HostData-Scratch_0")
                    .SisStatus("PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter").SisOptions("IsSafetyModeEnabled").Build());
                // CreatePage builds the WriteProtectionEnable page without navigating to it, and
                // the wrapper turns it into a plain wizard step.
                var last = new WizardPageWrapperViewModel(harness.Tools, wizard, false, harness.Tools.Navigation.CreatePage("WriteProtectionEnable"), null, null);
                wizard.Pages.Add(last);
                // Load runs after all three steps are added, so the wizard starts on the
                // operational mode step.
                wizard.Load();

                // Safety SIS chosen: moving on sends the operational mode and passes over disabling the safety mode, which is off
                operationalMode.SelectButton.Execute(1);
                // Only one move is asked for, so reaching the last step proves the disable safety
                // mode step in between was passed over.
                wizard.MoveToNextPage();
                Assert.True(harness.RunUntil(() => wizard.CurrentPage == last));
                // The operational mode write is recognised as a 65k command with code 100 whose
                // first parameter is 1.
                Assert.Contains(host.HartDevice.Received65kCommands, c => c.Command == 100 && c.Parameter1 == 1u);
            });
        }

        [Fact]
        public void DisableSafetyModeStepWithAPasswordMovesOnWhenYesIsChosenAfterNo()
        {
            UipHarness.Run("GARTAREX.Hart", UipHarness.HartHost(0x7A, 0x1D0), harness =>
            {
                // With the password flag set, the disable safety mode step goes down its password
                // path.
                harness.Tools.Device.Options.IsWriteProtectedWithPassword = true;
                var page = new GsDisableSafetyModeViewModelBuilder(harness.Tools, new GuidedSetup(harness.Tools), true)
                    .DeviceStatus("PM_SystemInfo-OperationalMode", "Status-WriteProtectStatus").SisMessage("CM_HostData-Scratch_0")
                    .SisStatus("PM_SystemInfo-SISModeTimeStamp", "PM_SystemInfo-SISModeCounter").SisOptions("IsSafetyModeEnabled").Build();
                // Choosing No first and then Yes checks that the earlier No does not stop the step
                // from recording its values.
                page.SelectButton.Execute((int)DisableSafetyModeButtonState.No);
                page.SelectButton.Execute((int)DisableSafetyModeButtonState.Yes);
                Assert.True(page.HasValuesUpdated);
            });
        }

        /// <summary>
        /// A bare GuidedSetupPageBase subclass, given null as the second base argument, in which
        /// the tests host steps without the product's guided setup classes.
        /// </summary>
        private sealed class GuidedSetup : GuidedSetupPageBase
        {
            public GuidedSetup(UipUiTools uipTools)
                : base(uipTools, null)
            {
            }
        }
    }
}
