/*
 * Root page that builds the navigation menu for the given UIP mode, passes the list to the
 * navigation service and keeps the show-more-options setting in step with the menu. Offline mode
 * adds three icon categories with their pages, while the two online modes add diagnostic pages
 * between separators.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    public class UserInterfaceViewModel : RootPageBase
    {
        public UserInterfaceViewModel(UipUiTools uipTools, UipMode uipMode) : base(uipTools)
        {
            // Empty and Settings come first in every mode and start hidden; Empty has an empty
            // page path.
            var menuEntries = new List<MenuEntryBase>
            {
                new GeneralMenuEntry("Empty", "STR_EmptyPage", string.Empty, false) {IsVisible = false},
                new GeneralMenuEntry("Settings", "STR_Settings", "Settings", false) {IsVisible = false },
            };

            // There is no default branch, so any mode other than the three below keeps only the
            // two hidden entries.
            switch (uipMode)
            {
                case UipMode.Offline:
                    {
                        // Each category entry takes its icon from a string resource key and points
                        // at the path of its first page. For example, Overview opens
                        // Overview\PrimaryVariables, the same path as the entry that follows it.
                        var imageKey = ResourceManager.FindString("IMG_IconOverview");
                        menuEntries.Add(new CategoryMenuEntry("Overview", "STR_Overview", @"Overview\PrimaryVariables", false, imageKey));
                        menuEntries.Add(new GeneralMenuEntry("PrimaryVariables", "STR_PrimaryVariables", @"Overview\PrimaryVariables", false));
                        menuEntries.Add(new GeneralMenuEntry("AllVariables", "STR_AllVariables", @"Overview\AllVariables", false));
                        // In every offline category, the entries after the separator pass true as
                        // the fourth argument and those before it pass false.
                        menuEntries.Add(new SeparatorMenuEntry(5, true));
                        menuEntries.Add(new GeneralMenuEntry("DeviceInformation", "STR_DeviceInformation", @"Overview\DeviceInformation", true));

                        imageKey = ResourceManager.FindString("IMG_IconConfigure");
                        menuEntries.Add(new CategoryMenuEntry("Configure", "STR_Configure", @"Configure\GuidedSetup", false, imageKey));
                        menuEntries.Add(new GeneralMenuEntry("GuidedSetup", "STR_GuidedSetup", @"Configure\GuidedSetup", false));
                        menuEntries.Add(new GeneralMenuEntry("VerifyLevel", "STR_VerifyLevel", @"Configure\VerifyLevel", false));
                        menuEntries.Add(new SeparatorMenuEntry(5, true));
                        menuEntries.Add(new GeneralMenuEntry("DeviceSetup", "STR_DeviceSetup", @"Configure\DeviceSetup", true));
                        menuEntries.Add(new GeneralMenuEntry("LevelSetup", "STR_LevelSetup", @"Configure\LevelSetup", true));
                        menuEntries.Add(new GeneralMenuEntry("AlertSetup", "STR_AlertSetup", @"Configure\AlertSetup", true));

                        imageKey = ResourceManager.FindString("IMG_IconServiceTools");
                        menuEntries.Add(new CategoryMenuEntry("ServiceTools", "STR_ServiceTools", @"ServiceTools\Alerts", false, imageKey));
                        menuEntries.Add(new GeneralMenuEntry("Alerts", "STR_Alerts", @"ServiceTools\Alerts", false));
                        menuEntries.Add(new GeneralMenuEntry("EchoCurve", "STR_EchoCurve", @"ServiceTools\EchoCurve", false));
                        // Communications starts hidden. ConfigStartupDeviceSpecificViewModel finds
                        // it by this exact name and shows it when hardware config bit 0x4000 is
                        // set, so renaming it breaks that lookup.
                        menuEntries.Add(new GeneralMenuEntry("Communications", "STR_Communications", @"ServiceTools\Communications", false) {IsVisible = false});
                        menuEntries.Add(new GeneralMenuEntry("SmartMeterVerification", "STR_Verification", @"ServiceTools\SmartMeterVerification", false));
                        menuEntries.Add(new GeneralMenuEntry("ProofTest", "STR_ProofTest", @"ServiceTools\ProofTest", false));
                        menuEntries.Add(new SeparatorMenuEntry(5, true));
                        menuEntries.Add(new GeneralMenuEntry("Maintenance", "STR_Maintenance", @"ServiceTools\Maintenance", true));
                        menuEntries.Add(new GeneralMenuEntry("Simulate", "STR_Simulate", @"ServiceTools\Simulate", true));
                        break;
                    }
                // Backup mode shows overview, all parameters and active alerts between two
                // separators; these separators pass false, unlike the offline ones.
                case UipMode.OnlineBackup:
                    {
                        menuEntries.Add(new SeparatorMenuEntry(5, false));
                        menuEntries.Add(new GeneralMenuEntry("DiagOverview", "STR_Overview", "DiagOverview", false));
                        menuEntries.Add(new GeneralMenuEntry("DiagAllParameters", "STR_AllParameters", "DiagAllParameters", false));
                        menuEntries.Add(new GeneralMenuEntry("DiagActiveAlerts", "STR_ActiveAlerts", "DiagActiveAlerts", false));
                        menuEntries.Add(new SeparatorMenuEntry(5, false));
                        break;
                    }
                // Echo curve mode shows a single echo curve entry between two separators.
                case UipMode.OnlineEchoCurve:
                    {
                        menuEntries.Add(new SeparatorMenuEntry(5, false));
                        menuEntries.Add(new GeneralMenuEntry("DiagEchoCurve", "STR_EchoCurve", "DiagEchoCurve", false));
                        menuEntries.Add(new SeparatorMenuEntry(5, false));
                        break;
                    }
            }

            // Navigation receives the finished list, and the PropertyChanged subscription comes
            // after it because it goes through the menu that Init sets up.
            UipTools.Navigation.Init(this, menuEntries, UipTools);

            UipTools.Navigation.Menu.PropertyChanged += MenuPropertyChanged;
        }

        public override string Name => "Main";

        private void MenuPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to IsOptionalShown are copied into ShowMoreOptions; other menu property
            // changes are ignored.
            if (e.PropertyName == "IsOptionalShown")
            {
                UipTools.Settings.ShowMoreOptions = UipTools.Navigation.Menu.IsOptionalShown;
            }
        }
    }
}
