namespace Solmera.Dalnoren.UI.Pages.Settings
{
    /// <summary>
    /// The settings page of a UIP (menu entry "Settings"): a tabbed page whose one tab tells about the UIP
    /// and the connected device (<see cref="SettingsAboutViewModel"/>).
    /// </summary>
    public class SettingsViewModel : TabbedDevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page (the root page).</param>
        public SettingsViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Settings";

            this.Pages.Add(new SettingsAboutViewModel(this.UipTools, this));
            this.CurrentPageInternal = this.Pages[0];
        }

        /// <summary>
        /// Gets the name of this view model.
        /// </summary>
        public override string Name
        {
            get { return "Settings"; }
        }
    }
}
