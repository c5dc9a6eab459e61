/*
 * Defines a settings bag for status-bar setup and the code-behind of a localizable view. The bag
 * holds tag, serial number, software revision, model code and alert-summary parameter names, plus
 * protocol, device type, package version and an alert-status callback. The view builds its XAML
 * content and then hands itself to ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using Solmera.Dalnoren.Framework;

    public class ConfigStatusBarInitInfo
    {
        public List<string> TagParameters { get; set; } = new List<string>();
        /// <summary>
        /// Stays ProtocolType.Invalid until a caller assigns a protocol.
        /// </summary>
        public ProtocolType Protocol { get; set; } = ProtocolType.Invalid;
        public DeviceType DeviceType { get; set; }
        public string SerialNumberParameter { get; set; } = string.Empty;
        public string SoftwareRevisionParameter { get; set; } = string.Empty;
        public string ModelCodeParameter { get; set; } = string.Empty;
        public string PackageVersion { get; set; } = string.Empty;
        public string AlertSummaryParameter { get; set; } = string.Empty;
        /// <summary>
        /// Maps a uint to an int; it stays null unless assigned, so any caller must check it before
        /// invoking.
        /// </summary>
        public System.Func<uint, int> ProvideAlertSummaryStatus { get; set; }
    }

    public partial class ConfigStatusBarView : LocalizableView
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigStatusBarView"/> class.
        /// </summary>
        public ConfigStatusBarView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, so the view passed in already holds the elements its
            // XAML declares.
            ResourceManager.CheckResources(this);
        }

        #endregion
    }
}
