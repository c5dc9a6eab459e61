namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;

    using Solmera.Dalnoren.Database;
    using Solmera.Dalnoren.Database.GARTAREX;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Config status bar view model.
    /// </summary>
    public class ConfigStatusBarViewModel : DevicePageBase
    {
        /// <summary>
        /// A value indicating whether this object has been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigStatusBarViewModel" /> class.
        /// </summary>
        /// <param name="uipTools">The UIP uiTools.</param>
        /// <param name="parentPage">The page parent.</param>
        public ConfigStatusBarViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_StatusBar";
            this.VersionInfo = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
            this.Parameters.AddParameter("CM_Factory-FinalAssemblySerialNo_0", ParameterHandling.Refresh);
            this.Parameters.AddParameter("CM_Factory-ModelCode_0", ParameterHandling.Refresh);
            this.Parameters.AddParameter("CM_HART-Tag", ParameterHandling.Refresh);
            // Tag changes on the device are copied into the database header. This handler is
            // removed again in Dispose.
            this.Parameters["CM_HART-Tag"].PropertyChanged += this.DeviceTagValueChanged;
            this.Parameters.AddParameter("CM_HART-LongTag", ParameterHandling.Refresh);
            this.Parameters.AddParameter("DeviceInfo-ApplSWVerNum", ParameterHandling.Refresh);
            this.Parameters.AddParameter("AlertBitTree-AlertSummary", ParameterHandling.Refresh);

            // The device information must be a SolmeraFieldDeviceInfo. Any other type makes this
            // cast throw and the page cannot be built.
            var fileInfo = IniFileInfo.FromConvertedString(((SolmeraFieldDeviceInfo)uipTools.Device.DeviceInformation).GswRevision);
            this.IniVersion = fileInfo.FormattedVersionString;
        }

        /// <summary>
        /// Gets the page name.
        /// </summary>
        /// <value>Page name.</value>
        public override string Name
        {
            get
            {
                return "StatusBar";
            }
        }

        /// <summary>
        /// Gets the FDI package version information (supports localization).
        /// </summary>
        public string VersionInfo
        {
            get;
        }

        /// <summary>
        /// Gets the INI version information (supports localization).
        /// </summary>
        public string IniVersion
        {
            get;
        }

        /// <summary>
        /// Translate control.
        /// </summary>
        public override void Translate()
        {
            // Raised before the base translation so the view reads the tag's display text again in
            // the new language.
            this.Parameters["CM_HART-Tag"].RaisePropertyChanged("DisplayValue");
            base.Translate();
        }

        /// <summary>
        /// Initialize method.
        /// </summary>
        protected override void Initialize()
        {
            // Status bar.
            var parameters = new List<string>
            {
                "AlertBitTree-AlertSummary",
            };

            // Only the alert summary is polled, with 5000 as the subscription's interval. The id
            // is kept so the subscription belongs to this page.
            var subscriptionId = this.UipTools.Device.CreateSubscription(parameters, 5000);
            this.Subscriptions.Add(subscriptionId);

            base.Initialize();
        }

        /// <summary>
        /// Releases the unmanaged resources used by this FrameworkElement and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose returns here, so the handler is not removed twice and the base is
            // disposed only once.
            if (this.disposed)
            {
                return;
            }

            // The handler is removed only on an explicit dispose. The finalizer path leaves the
            // parameter objects alone.
            if (disposing)
            {
                this.Parameters["CM_HART-Tag"].PropertyChanged -= this.DeviceTagValueChanged;
            }

            this.disposed = true;

            // Call base class implementation.
            base.Dispose(disposing);
        }

        /// <summary>
        /// GSW tag changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void DeviceTagValueChanged(object sender, PropertyChangedEventArgs e)
        {
            var parameter = sender as ParameterViewModelBase;
            // Changes raised by anything other than a parameter view model are ignored.
            if (parameter == null)
            {
                return;
            }

            // Only a new value from the device counts. Display changes, such as those raised by
            // Translate, do not touch the header.
            if (e.PropertyName != "DeviceValue")
            {
                return;
            }

            // The DataManager entry must be a DatabaseManager, or this cast throws.
            var header = ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).GetHeader();
            // Nothing is written when there is no header or when the stored tag already equals the
            // device tag.
            if (header == null || header.Tag == parameter.DeviceValue.ToString())
            {
                // Same tag. no modification. Exiting.
                return;
            }

            // The new header copies each listed field from the old one, so the tag is the only
            // value that changes.
            var newHeader = new DbHeader()
            {
                ProtocolType = header.ProtocolType,
                Manufacturer = header.Manufacturer,
                DeviceType = header.DeviceType,
                SerialNumber = header.SerialNumber,
                ModelCode = header.ModelCode,
                Tag = parameter.DeviceValue.ToString(),
                DeviceRevision = header.DeviceRevision,
                DbFormat = header.DbFormat
            };

            ((DatabaseManager)this.UipTools.CustomTools["DataManager"]).SetHeader(newHeader);
        }
    }
}
