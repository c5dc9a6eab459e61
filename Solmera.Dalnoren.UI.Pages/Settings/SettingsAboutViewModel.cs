namespace Solmera.Dalnoren.UI.Pages.Settings
{
    using System.Globalization;
    using System.Reflection;
    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// "About" tab of the settings page: the version of the UIP and the identity of the connected device
    /// (protocol, device type, device revision and software revision).
    /// </summary>
    public class SettingsAboutViewModel : DevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsAboutViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page (the settings page).</param>
        public SettingsAboutViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // The tab title is a string table key, resolved in the current language.
            this.Label.Reference = "STR_About";
        }

        /// <summary>
        /// Gets the name of this view model.
        /// </summary>
        public override string Name
        {
            get { return "SettingsAbout"; }
        }

        /// <summary>
        /// Gets the version of the UIP: the one the device information names, else the version of the UIP
        /// assembly (the assembly of its navigation).
        /// </summary>
        public string UipVersion
        {
            get
            {
                // The version named by the device information wins over the assembly version.
                string version = this.UipTools.Device.DeviceInformation.UipVersion;
                if (string.IsNullOrEmpty(version))
                {
                    // The type of the navigation object decides whose assembly version is shown.
                    Assembly uipAssembly = this.UipTools.Navigation.GetType().Assembly;
                    version = uipAssembly.GetName().Version.ToString();
                }

                return version;
            }
        }

        /// <summary>
        /// Gets the protocol of the connected device.
        /// </summary>
        public ProtocolType Protocol
        {
            get { return this.UipTools.Device.DeviceInformation.Protocol; }
        }

        /// <summary>
        /// Gets the device type code of the connected device, in hexadecimal.
        /// </summary>
        public string DeviceType
        {
            // "X4" gives upper-case hexadecimal padded to at least four digits, e.g. 43 gives
            // "002B". A code of more than four hex digits is shown in full.
            get { return this.UipTools.Device.DeviceInformation.DeviceType.ToString("X4", CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Gets the device revision of the connected device.
        /// </summary>
        public byte DeviceRevision
        {
            get { return this.UipTools.Device.DeviceInformation.DeviceRevision; }
        }

        /// <summary>
        /// Gets the general software revision of the connected device ("1.B0").
        /// </summary>
        public string SoftwareRevision
        {
            // The raw revision is converted by IniFileInfo first, and its formatted string is what
            // the tab shows.
            get { return IniFileInfo.FromConvertedString(this.UipTools.Device.DeviceInformation.GswRevision).FormattedVersionString; }
        }
    }
}
