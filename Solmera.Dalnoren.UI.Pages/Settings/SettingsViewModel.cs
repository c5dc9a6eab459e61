/*
 * A tabbed settings page with one tab, the About page, which is selected at construction. Its
 * label reference is STR_Settings and its fixed name is "Settings".
 */
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.UI.Pages.Settings
{
    public class SettingsViewModel : TabbedDevicePageBase
    {
        public SettingsViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Settings";

            Pages.Add(new SettingsAboutViewModel(UipTools, this));
            // Pages[0] exists only because the Add call above comes first. Swapping the two lines
            // would fail on an empty list.
            CurrentPageInternal = Pages[0];
        }

        public override string Name
        {
            get
            {
                return "Settings";
            }
        }
    }
}
