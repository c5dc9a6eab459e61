namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls.Dialog;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Page for empty tank handling and tank bottom projection. Two local choices are mapped onto
    /// bits of PM_Sip-AutoConfMeasFunc and PM_Echo-EchoConfig.
    /// </summary>
    public class EmptyTankHandlingViewModel : DevicePageBase
    {
        private ParameterCache localParameters;
        private bool isEthUserDefined;
        private bool isTbpEnabled;
        private bool disposed;

        public EmptyTankHandlingViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_EmptyTankHandling";

            this.Parameters.AddParameter("PM_Echo-EchoConfig");
            this.Parameters.AddParameter("PM_Echo-ET_EmptyTankDetectArea");
            // Read-only auto-info values, read again after every apply.
            this.Parameters.AddParameter("PM_EchoConfAutoInfo-ET_EmptyTankDetectArea", ParameterHandling.Read);
            this.Parameters.AddParameter("PM_EchoConfAutoInfo-EchoConfig", ParameterHandling.Read);
            this.Parameters.AddParameter("PM_Echo-LowerProductDC");
            this.Parameters.AddParameter("PM_Echo-EPRJ_MaxProjDist");
            this.Parameters.AddParameter("PM_Echo-EPRJ_MinBottomEchoAmpl");
            this.Parameters.AddParameter("PM_Sip-AutoConfMeasFunc");

            // The local choices live outside Parameters, so the Check overrides below merge in
            // their validation and update state.
            this.localParameters = new ParameterCache(this.UipTools.Device);
            this.localParameters.AddParameter("EmptyTankHandlingLocal");
            this.localParameters.AddParameter("TankBottomProjectionLocal");
            (this.localParameters["EmptyTankHandlingLocal"] as INotifyPropertyChanged).PropertyChanged += this.OnParameterChanged;
            (this.localParameters["TankBottomProjectionLocal"] as INotifyPropertyChanged).PropertyChanged += this.OnParameterChanged;

            this.isTbpEnabled = false;
            this.isEthUserDefined = false;
        }

        public override string Name
        {
            get
            {
                return "EmptyTankHandling";
            }
        }

        public ParameterCache LocalParameters
        {
            get
            {
                return this.localParameters;
            }
        }

        public bool IsEthUserDefined
        {
            get
            {
                return this.isEthUserDefined;
            }

            set
            {
                this.Set("IsEthUserDefined", ref this.isEthUserDefined, value);
            }
        }

        public bool IsTbpEnabled
        {
            get
            {
                return this.isTbpEnabled;
            }

            set
            {
                this.Set("IsTbpEnabled", ref this.isTbpEnabled, value);
            }
        }

        public override void Translate()
        {
            this.LocalParameters.Translate();
            base.Translate();
        }

        protected override void RefreshValuesCallback()
        {
            this.RefreshPage();
            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            this.RefreshPage();
            base.ForceRefreshValuesCallback();
        }

        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Must run before ApplyChanges, because it writes the local choices into the two
            // device parameters that are then applied.
            this.SaveLocalParameters();

            this.Parameters.ApplyChanges(false);

            // re-read auto measurement info parameters
            var list = new List<string>
            {
                "PM_EchoConfAutoInfo-ET_EmptyTankDetectArea",
                "PM_EchoConfAutoInfo-EchoConfig",
            };

            // Read after the write so the page shows the auto-info values as they stand after the
            // apply.
            this.UipTools.Device.ReadParameters(list);
            this.UnlockCommunication();

            // The page may have been disposed during the write; the callback is then skipped.
            if (!this.disposed && operationCallback != null)
            {
                operationCallback();
            }
        }

        protected override void ApplyChangesCallback()
        {
            if (!this.HasStatusErrorWrite)  // NOTE: when writing Parameters failed, refreshing the page would discard the unapplied changes
            {
                this.RefreshPage();
            }

            base.ApplyChangesCallback();
        }

        protected override void DiscardChangesSync()
        {
            base.DiscardChangesSync();
            this.RefreshPage();
        }

        protected override bool CheckValidationError()
        {
            // The base check is consulted only when the local choices have no validation error.
            var hasValidationError = this.localParameters.HasValidationError;

            if (!hasValidationError)
            {
                hasValidationError = base.CheckValidationError();
            }

            return hasValidationError;
        }

        protected override bool CheckValuesUpdated()
        {
            var hasValuesUpdated = this.localParameters.HasValuesUpdated;

            if (!hasValuesUpdated)
            {
                hasValuesUpdated = base.CheckValuesUpdated();
            }

            return hasValuesUpdated;
        }

        protected override bool CheckUnsavedChanges()
        {
            // Local choices count as unsaved once their values are updated.
            var hasUnsavedChanges = this.localParameters.HasValuesUpdated;

            if (!hasUnsavedChanges)
            {
                hasUnsavedChanges = base.CheckUnsavedChanges();
            }

            return hasUnsavedChanges;
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls do nothing; handlers are detached only when disposing.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                (this.localParameters["EmptyTankHandlingLocal"] as INotifyPropertyChanged).PropertyChanged -= this.OnParameterChanged;
                (this.localParameters["TankBottomProjectionLocal"] as INotifyPropertyChanged).PropertyChanged -= this.OnParameterChanged;
                this.localParameters.Dispose();
            }

            // Set before the base call so OnParameterChanged and the apply callback ignore
            // anything that arrives later.
            this.disposed = true;

            base.Dispose(disposing);
        }

        private void RefreshPage()
        {
            uint measurementFunction;

            // Bit 1 (value 2) set maps to choice 0 and clear maps to 1, e.g. 6 gives 0 and 4 gives
            // 1. If parsing fails, the choice keeps its last value.
            if (uint.TryParse(this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out measurementFunction))
            {
                this.localParameters["EmptyTankHandlingLocal"].DeviceParameter.Value.SetDeviceValue((measurementFunction & (1 << 1)) == (1 << 1) ? 0 : 1);
            }

            int echoConfig;

            // 0x200 in the measurement function takes priority (choice 0), then 0x20000 in
            // EchoConfig (choice 1), otherwise 2. This mirrors SaveLocalParameters.
            if (uint.TryParse(this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out measurementFunction) && int.TryParse(this.Parameters["PM_Echo-EchoConfig"].DisplayValue, out echoConfig))
            {
                if ((measurementFunction & 0x200) == 0x200)
                {
                    this.localParameters["TankBottomProjectionLocal"].DeviceParameter.Value.SetDeviceValue(0);
                }
                else if ((echoConfig & 0x20000) == 0x20000)
                {
                    this.localParameters["TankBottomProjectionLocal"].DeviceParameter.Value.SetDeviceValue(1);
                }
                else
                {
                    this.localParameters["TankBottomProjectionLocal"].DeviceParameter.Value.SetDeviceValue(2);
                }
            }
        }

        private void SaveLocalParameters()
        {
            uint measurementFunction, echoConfig;

            // Nothing is written unless both values parse.
            if (uint.TryParse(this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out measurementFunction) && uint.TryParse(this.Parameters["PM_Echo-EchoConfig"].DisplayValue, out echoConfig))
            {
                if (this.localParameters["EmptyTankHandlingLocal"].DisplayValue == "0")
                {
                    // Choice 0 sets bit 1, e.g. 4 becomes 6; the inverse of RefreshPage.
                    measurementFunction |= 1 << 1;
                    this.IsEthUserDefined = false;
                }
                else
                {
                    measurementFunction &= ~(1U << 1);
                    this.IsEthUserDefined = true;
                }

                // A value other than 0, 1 or 2 leaves both bits unchanged, but both parameters are
                // still written back.
                switch (this.localParameters["TankBottomProjectionLocal"].DisplayValue)
                {
                    case "0":
                        measurementFunction |= 0x200;
                        echoConfig &= ~0x20000U;
                        this.IsTbpEnabled = false;
                        break;

                    case "1":
                        measurementFunction &= ~0x200U;
                        echoConfig |= 0x20000;
                        this.IsTbpEnabled = true;
                        break;

                    case "2":
                        measurementFunction &= ~0x200U;
                        echoConfig &= ~0x20000U;
                        this.IsTbpEnabled = false;
                        break;
                }

                // Written as decimal strings, the same form RefreshPage parses.
                this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue = measurementFunction.ToString();
                this.Parameters["PM_Echo-EchoConfig"].DisplayValue = echoConfig.ToString();
            }
        }

        private void OnParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both flags are recomputed from both choices, whichever one raised the change.
            if (!this.disposed && e.PropertyName == "DisplayValue")
            {
                // reflect IsEthUserDefined based on EmptyTankHandlingLocal
                if (this.localParameters["EmptyTankHandlingLocal"].DisplayValue == "0")
                {
                    this.IsEthUserDefined = false;
                }
                else
                {
                    this.IsEthUserDefined = true;
                }

                // reflect IsTbpEnabled based on TankBottomProjectionLocal
                switch (this.localParameters["TankBottomProjectionLocal"].DisplayValue)
                {
                    case "0":
                        this.IsTbpEnabled = false;
                        break;

                    case "1":
                        this.IsTbpEnabled = true;
                        break;

                    case "2":
                        this.IsTbpEnabled = false;
                        break;
                }
            }
        }
    }
}
