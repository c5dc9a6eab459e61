/*
 * Builds the root page of the UIP. The constructor assembles a flat menu list whose contents
 * depend on the UIP mode, hands it to navigation, and then subscribes to the menu's property
 * changes so that the show-optional choice is written into the settings. Some entries start hidden
 * and are looked up by name elsewhere: the startup page searches for "SmartMeterVerification" and
 * "ProofTest" and makes them visible depending on the GSW revision, so these names must stay in
 * step with that lookup.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Provides data for the UserInterfaceView of the UIP
    /// </summary>
    public class UserInterfaceViewModel : RootPageBase
    {
        /// <summary>
        /// Initializes a new instance of UserInterfaceViewModel class
        /// </summary>
        /// <param name="uipTools">Toolset for UIP development including objects for common, device and uip specific functions</param>
        /// <param name="uipMode">UIP Mode</param>
        /// <param name="hasProofTest">True if the UIP has the proof test (menu entry "ProofTest")</param>
        public UserInterfaceViewModel(UipUiTools uipTools, UipMode uipMode, bool hasProofTest = true)
            : base(uipTools)
        {
            List<MenuEntryBase> menu = new List<MenuEntryBase>();
            // The hidden "Empty" entry and the hidden "Settings" entry are added before the
            // switch, so every mode's menu begins with them.
            MenuEntryBase separatorAndEmpty = new GeneralMenuEntry("Empty", "STR_EmptyPage", string.Empty, false) { IsVisible = false };

            menu.Add(separatorAndEmpty);

            MenuEntryBase settings = new GeneralMenuEntry("Settings", "STR_Settings", "Settings", false) { IsVisible = false };
            menu.Add(settings);

            // No default case exists, so any other mode value gets a menu containing only the two
            // hidden entries.
            switch (uipMode)
            {
                case UipMode.Standard:
                    // Overview
                    string overviewImage = ResourceManager.FindString("IMG_IconOverview");
                    // The category's target path is the same as that of its first child entry, so
                    // choosing the category opens the primary variables page; the same pattern
                    // holds for Configure and ServiceTools.
                    menu.Add(new CategoryMenuEntry("Overview", "STR_Overview", "Overview\\PrimaryVariables", image: overviewImage));
                    menu.Add(new GeneralMenuEntry("PrimaryVariables", "STR_PrimaryVariables", "Overview\\PrimaryVariables"));
                    menu.Add(new GeneralMenuEntry("AllVariables", "STR_AllVariables", "Overview\\AllVariables"));
                    menu.Add(new SeparatorMenuEntry(5d, true));
                    // Each category lists its plain entries first, then a separator, then the
                    // entries marked isOptional.
                    menu.Add(new GeneralMenuEntry("DeviceInformation", "STR_DeviceInformation", "Overview\\DeviceInformation", isOptional: true));

                    // Configure
                    string configureImage = ResourceManager.FindString("IMG_IconConfigure");
                    menu.Add(new CategoryMenuEntry("Configure", "STR_Configure", "Configure\\GuidedSetup", image: configureImage));
                    menu.Add(new GeneralMenuEntry("GuidedSetup", "STR_GuidedSetup", "Configure\\GuidedSetup"));
                    menu.Add(new GeneralMenuEntry("VerifyLevel", "STR_VerifyLevel", "Configure\\VerifyLevel"));
                    menu.Add(new SeparatorMenuEntry(5d, true));
                    menu.Add(new GeneralMenuEntry("DeviceSetup", "STR_DeviceSetup", "Configure\\DeviceSetup", isOptional: true));
                    menu.Add(new GeneralMenuEntry("LevelSetup", "STR_LevelSetup", "Configure\\LevelSetup", isOptional: true));
                    menu.Add(new GeneralMenuEntry("AlertSetup", "STR_AlertSetup", "Configure\\AlertSetup", isOptional: true));

                    // Service Tools
                    string serviceToolsImage = ResourceManager.FindString("IMG_IconServiceTools");
                    menu.Add(new CategoryMenuEntry("ServiceTools", "STR_ServiceTools", "ServiceTools\\Alerts", image: serviceToolsImage));
                    menu.Add(new GeneralMenuEntry("Alerts", "STR_Alerts", "ServiceTools\\Alerts"));
                    menu.Add(new GeneralMenuEntry("EchoCurve", "STR_EchoCurve", "ServiceTools\\EchoCurve"));
                    // The entry starts hidden; the startup page makes it visible only when GSW
                    // revision 1D0 is actual.
                    menu.Add(new GeneralMenuEntry("SmartMeterVerification", "STR_Verification", "ServiceTools\\SmartMeterVerification", false) { IsVisible = false });
                    // When hasProofTest is false, no "ProofTest" entry exists, so the startup
                    // page's lookup returns null and its null check leaves the menu unchanged.
                    if (hasProofTest)
                    {
                        menu.Add(new GeneralMenuEntry("ProofTest", "STR_ProofTest", "ServiceTools\\ProofTest", false) { IsVisible = false });
                    }

                    menu.Add(new SeparatorMenuEntry(5d, true));
                    menu.Add(new GeneralMenuEntry("Maintenance", "STR_Maintenance", "ServiceTools\\Maintenance", isOptional: true));
                    menu.Add(new GeneralMenuEntry("Simulate", "STR_Simulate", "ServiceTools\\Simulate", isOptional: true));
                    break;

                // Diagnostics mode has no categories: four single-segment entries framed by
                // separators.
                case UipMode.Diagnostics:
                    menu.Add(new SeparatorMenuEntry(5d, false));
                    menu.Add(new GeneralMenuEntry("DiagOverview", "STR_Overview", "DiagOverview"));
                    menu.Add(new GeneralMenuEntry("DiagAllParameters", "STR_AllParameters", "DiagAllParameters"));
                    menu.Add(new GeneralMenuEntry("DiagActiveAlerts", "STR_ActiveAlerts", "DiagActiveAlerts"));
                    menu.Add(new SeparatorMenuEntry(5d, false));
                    break;

                // ParticularDiagnostics mode shows only the echo curve, between two separators.
                case UipMode.ParticularDiagnostics:
                    menu.Add(new SeparatorMenuEntry(5d, false));
                    menu.Add(new GeneralMenuEntry("DiagEchoCurve", "STR_EchoCurve", "DiagEchoCurve"));
                    menu.Add(new SeparatorMenuEntry(5d, false));
                    break;
            }

            // init navigation with menu entries
            this.UipTools.Navigation.Init(this, menu, this.UipTools);

            // Always write back the optional-section show setting to make it available for next start of the UIP
            this.UipTools.Navigation.Menu.PropertyChanged += this.MenuPropertyChanged;
        }

        /// <summary>
        /// Gets a unique identifier for the page.
        /// </summary>
        public override string Name
        {
            // The root page is identified as "Main".
            get { return "Main"; }
        }

        /// <summary>
        /// Subscribed in the constructor, this handler receives every property change of the menu
        /// and reacts to only one of them.
        /// </summary>
        private void MenuPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is compared as a plain string, so renaming IsOptionalShown would
            // silently stop the write-back; the cast below throws InvalidCastException if Settings
            // is not a GeneralUipSettings.
            if (e.PropertyName == "IsOptionalShown")
            {
                ((GeneralUipSettings)this.UipTools.Settings).ShowMoreOptions = this.UipTools.Navigation.Menu.IsOptionalShown;
            }
        }
    }
}
