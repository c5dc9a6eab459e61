/*
 * Backs the fieldbus security page, showing whether software and hardware write protection is on
 * as localized Enabled or Disabled text. Both strings are recomputed from the device options at
 * construction, on each normal or forced refresh callback, after a language change, and on any
 * property change of the device options. The page subscribes to those changes in the constructor
 * and unsubscribes in Dispose.
 */
using System.ComponentModel;
using System.Windows.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public class DeviceSetupSecurityFieldbusViewModel : DevicePageBase
    {
        /// <summary>
        /// Holds localized text rather than a flag, and is set only by UpdateWriteProtection.
        /// </summary>
        private string writeProtectionSW;
        private string writeProtectionHW;

        /// <summary>
        /// Guards Dispose so that the options handler is removed only once, even if Dispose runs
        /// again.
        /// </summary>
        private bool disposed = false;

        public DeviceSetupSecurityFieldbusViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Security";
            Parameters.AddParameter("Status-WriteProtectStatus");

            // Runs before the handler is attached, so both strings already have a value before the
            // first options change arrives.
            UpdateWriteProtection();

            ((INotifyPropertyChanged)((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.Options).PropertyChanged += OnDeviceOptionsChanged;
        }

        public override string Name
        {
            get
            {
                return "Security";
            }
        }

        public string WriteProtectionSW
        {
            get { return writeProtectionSW; }
            // The private setter raises change notification through Set, so the view updates
            // whenever UpdateWriteProtection assigns a new text.
            private set { this.Set(nameof(WriteProtectionSW), ref writeProtectionSW, value); }
        }

        public string WriteProtectionHW
        {
            get { return writeProtectionHW; }
            private set { this.Set(nameof(WriteProtectionHW), ref writeProtectionHW, value); }
        }

        public override void Translate()
        {
            base.Translate();
            // The strings were looked up in the previous language, so they are rebuilt after the
            // base translation.
            UpdateWriteProtection();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Unsubscribing only when disposing explicitly keeps the device options from holding a
            // reference to this page after it is closed.
            if (disposing)
            {
                ((INotifyPropertyChanged)((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.Options).PropertyChanged -= OnDeviceOptionsChanged;
            }

            disposed = true;

            base.Dispose(disposing);
        }

        protected override void RefreshValuesCallback()
        {
            UpdateWriteProtection();
            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            UpdateWriteProtection();
            base.ForceRefreshValuesCallback();
        }

        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateWriteProtection();
        }

        private void UpdateWriteProtection()
        {
            // Any options property change rewrites both strings, whatever property changed. The
            // cast to R5408DeviceOptions throws if the options are of another type.
            WriteProtectionSW = ((R5408DeviceOptions)((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.Options).IsWriteProtectedFieldbusSoftware ? Solmera.Dalnoren.UI.ResourceManager.FindString("STR_Enabled") : Solmera.Dalnoren.UI.ResourceManager.FindString("STR_Disabled");
            WriteProtectionHW = ((R5408DeviceOptions)((Solmera.Dalnoren.Framework.UipTools)base.UipTools).Device.Options).IsWriteProtectedFieldbusHardware ? Solmera.Dalnoren.UI.ResourceManager.FindString("STR_Enabled") : Solmera.Dalnoren.UI.ResourceManager.FindString("STR_Disabled");
        }
    }
}
