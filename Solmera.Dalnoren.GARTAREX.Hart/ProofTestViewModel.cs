/*
 * Keeps two opposite flags that tell the proof-test view whether the smart proof test is
 * available. Both come from the device options' high-level verification setting. They are
 * recomputed on each value refresh and whenever DeviceInfo-SwFuncActive reports a new
 * DisplayValue. The handler attached in the constructor is detached in Dispose.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;

    public class ProofTestViewModel : DevicePageBase
    {
        private bool disposed;
        private bool isSmartProofTestDisabled;
        private bool isSmartProofTestEnabled;

        internal ProofTestViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_ProofTest";

            this.Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("AlertBitTree-AlertSummary");

            // Subscribes so option changes update the flags between refreshes; Dispose removes
            // this handler.
            this.Parameters["DeviceInfo-SwFuncActive"].PropertyChanged += this.OptionsChanged;
        }

        public override string Name
        {
            get
            {
                return "ProofTest";
            }
        }

        public bool IsSmartProofTestDisabled
        {
            get
            {
                return this.isSmartProofTestDisabled;
            }

            private set
            {
                this.Set("IsSmartProofTestDisabled", ref this.isSmartProofTestDisabled, value);
            }
        }

        public bool IsSmartProofTestEnabled
        {
            get
            {
                return this.isSmartProofTestEnabled;
            }

            private set
            {
                this.Set("IsSmartProofTestEnabled", ref this.isSmartProofTestEnabled, value);
            }
        }

        protected override void RefreshValuesCallback()
        {
            this.UpdateSoftwareOptions();
            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            this.UpdateSoftwareOptions();
            base.ForceRefreshValuesCallback();
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls return early, so the handler is removed and base disposal runs only
            // once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.Parameters["DeviceInfo-SwFuncActive"].PropertyChanged -= this.OptionsChanged;
            }

            this.disposed = true;
            base.Dispose(disposing);
        }

        private void OptionsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Ignores events after disposal and any property change other than DisplayValue.
            if (this.disposed || e.PropertyName != "DisplayValue")
            {
                return;
            }

            this.UpdateSoftwareOptions();
        }

        private void UpdateSoftwareOptions()
        {
            // Both flags are set from one reading, so after each update they are opposites.
            this.IsSmartProofTestDisabled = !((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionHighLevelVerificationEnabled;
            this.IsSmartProofTestEnabled = !this.IsSmartProofTestDisabled;
        }
    }
}
