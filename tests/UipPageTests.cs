using System.Linq;
using Fdi.Host;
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
        private static IPage CurrentPage(UipHarness harness) => ((IRootPage)harness.Tools.Navigation.RootPage).CurrentPage;

        [Fact]
        public void SuppressedEchoesPageShowsTheLengthUnitInItsHeaders()
        {
            // Its headers follow the length unit's text: a refresh that changes nothing must not start them again
            UipHarness.Run("GARTAREX.Hart", UipHarness.HartHost(0x7A, 0x1D0), harness =>
            {
                Assert.Equal("EchoCurveSuppressedEchoes", harness.Navigate("EchoCurveSuppressedEchoes", "EchoCurveSuppressedEchoes", true));
                var page = Assert.IsType<EchoCurveSuppressedEchoesViewModel>(CurrentPage(harness));
                Assert.StartsWith("Distance [", page.DistanceHeader);
            });
        }

        [Fact]
        public void SettingsEntryOfTheRootViewsShowsTheAboutTab()
        {
            // The root views' Settings button navigates the menu's hidden entry by its path
            UipHarness.Run("GARTAREX.Fieldbus", UipHarness.FieldbusHost(), harness =>
            {
                Assert.Equal("Settings", harness.Navigate("Settings", "Settings"));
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
            host.HartDevice.SetRegister(SimulatedRegisterType.Input, 1204, hardwareConfiguration);
            UipHarness.Run("FENVANOR.Hart", host, harness =>
            {
                harness.Navigate("StartupDeviceSpecific", "StartupStatusBar");
                Assert.Equal(shown, harness.Tools.Navigation.Menu.MenuItems.Single(entry => entry.Name == "Communications").IsVisible);
            });
        }
    }
}
