/*
 * Shows a device's empty tank settings as two local choice parameters. These are decoded from, and
 * written back into, two packed bit-field parameters: the auto-configuration value and the echo
 * configuration value. The builder registers the device parameters and assigns them to the view
 * model. RefreshPage decodes the bit fields after every refresh, after a discard and after an
 * apply that reports no write error. SaveLocalParameters encodes the choices back just before the
 * base class applies changes. Every DisplayValue change in either choice recomputes two boolean
 * flags.
 */
using System;
using System.ComponentModel;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Page view model whose local choices are kept in a cache of their own, apart from the base
    /// Parameters. They reach the packed parameters only through SaveLocalParameters.
    /// </summary>
    public class EmptyTankHandlingViewModel : DevicePageBase
    {
        #region Fields
        /// <summary>
        /// Holds the two local choices. Translate, the validation and change checks, and Dispose
        /// all cover this cache separately from the base Parameters.
        /// </summary>
        private readonly ParameterCache localParameters;
        /// <summary>
        /// isEthUserDefined is true for any EmptyTankHandling value except "0". isTbpEnabled is
        /// true only when TankBottomProjection is "1".
        /// </summary>
        private bool isEthUserDefined;
        private bool isTbpEnabled;
        /// <summary>
        /// Makes Dispose run its work once, and makes OnParameterChanged ignore later events.
        /// </summary>
        private bool disposed;
        #endregion

        #region Constructors
        /// <summary>
        /// Registers the two local choices and subscribes to their PropertyChanged. Dispose removes
        /// the same two subscriptions.
        /// </summary>
        internal EmptyTankHandlingViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_EmptyTankHandling";

            this.localParameters = new ParameterCache(this.UipTools.Device);
            this.localParameters.AddParameter("EmptyTankHandlingLocal");
            this.localParameters.AddParameter("TankBottomProjectionLocal");

            this.localParameters["EmptyTankHandlingLocal"].PropertyChanged += this.OnParameterChanged;
            this.localParameters["TankBottomProjectionLocal"].PropertyChanged += this.OnParameterChanged;
        }
        #endregion

        #region IPage Properties
        public override string Name
        {
            get { return "EmptyTankHandling"; }
        }
        #endregion

        #region Properties
        public ParameterCache LocalParameters
        {
            get { return this.localParameters; }
        }

        public bool IsEthUserDefined
        {
            get { return this.isEthUserDefined; }
            set { this.Set("IsEthUserDefined", ref this.isEthUserDefined, value); }
        }

        public bool IsTbpEnabled
        {
            get { return this.isTbpEnabled; }
            set { this.Set("IsTbpEnabled", ref this.isTbpEnabled, value); }
        }

        /// <summary>
        /// The builder assigns these. RefreshPage and SaveLocalParameters read
        /// AutoConfigFunctionParameter and EchoConfigParameter without a null check, so
        /// SetConfigParameters must run before any refresh or apply. This class reads none of the
        /// others.
        /// </summary>
        public IParameterViewModel AutoConfigFunctionParameter { get; internal set; }
        public IParameterViewModel EchoConfigParameter { get; internal set; }
        public IParameterViewModel EchoConfigInfoParameter { get; internal set; }
        public IParameterViewModel DetectAreaParameter { get; internal set; }
        public IParameterViewModel DetectAreaInfoParameter { get; internal set; }
        public IParameterViewModel LowerProductParameter { get; internal set; }
        public IParameterViewModel MaxDistanceParameter { get; internal set; }
        public IParameterViewModel MinBottomEchoParameter { get; internal set; }
        #endregion

        #region Methods
        /// <summary>
        /// The local cache is translated first, because base.Translate does not cover it.
        /// </summary>
        public override void Translate()
        {
            this.LocalParameters.Translate();
            base.Translate();
        }
        #endregion

        #region IPageViewModel Methods
        protected override void RefreshValuesCallback()
        {
            RefreshPage();
            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            RefreshPage();
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// The choices are packed into the bit fields before the base apply, so the values it
        /// applies include them.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            SaveLocalParameters();
            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// A write error skips decoding, so the user's local choices are not replaced by the bit
        /// fields.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            if (!HasStatusErrorWrite)
                RefreshPage();

            base.ApplyChangesCallback();
        }

        /// <summary>
        /// The base discard runs first, so RefreshPage decodes the restored bit fields.
        /// </summary>
        protected override void DiscardChangesSync()
        {
            base.DiscardChangesSync();
            RefreshPage();
        }

        protected override bool CheckValidationError()
        {
            return this.localParameters.HasValidationError ||
                base.CheckValidationError();
        }

        /// <summary>
        /// An edit to a local choice counts as updated and unsaved, even before SaveLocalParameters
        /// changes the packed parameters.
        /// </summary>
        protected override bool CheckValuesUpdated()
        {
            return this.localParameters.HasValuesUpdated ||
                base.CheckValuesUpdated();
        }

        protected override bool CheckUnsavedChanges()
        {
            return this.localParameters.HasValuesUpdated ||
                base.CheckUnsavedChanges();
        }
        #endregion

        #region IDisposable Methods
        /// <summary>
        /// Only the first call does any work. The handlers are removed before the cache is
        /// disposed, and the disposed flag is set on both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing)
            {
                this.localParameters["EmptyTankHandlingLocal"].PropertyChanged -= this.OnParameterChanged;
                this.localParameters["TankBottomProjectionLocal"].PropertyChanged -= this.OnParameterChanged;

                this.localParameters.Dispose();
            }
            this.disposed = true;
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// If autoConfig fails to parse, nothing changes. EmptyTankHandling is 0 when auto bit 0x02
        /// is set and 1 otherwise. TankBottomProjection also needs echoConfig to parse as an int:
        /// auto bit 512 gives 0, otherwise echo bit 131072 gives 1, and anything else gives 2.
        /// Example: autoConfig 2 and echoConfig 131072 give EmptyTankHandling 0 and
        /// TankBottomProjection 1.
        /// </summary>
        private void RefreshPage()
        {
            bool autoConfigValue = uint.TryParse(this.AutoConfigFunctionParameter.DisplayValue, out uint autoConfig);

            // EmptyTankHandling
            if (autoConfigValue)
                this.localParameters["EmptyTankHandlingLocal"].DeviceParameter.Value.SetDeviceValue((autoConfig & 0x02) == 0x02 ? 0 : 1);

            // TankBottomProjection
            if (autoConfigValue &&
                int.TryParse(this.EchoConfigParameter.DisplayValue, out int echoConfig))
            {
                if ((autoConfig & 512) == 512)
                    this.localParameters["TankBottomProjectionLocal"].DeviceParameter.Value.SetDeviceValue(0);
                else if ((echoConfig & 131072) == 131072)
                    this.localParameters["TankBottomProjectionLocal"].DeviceParameter.Value.SetDeviceValue(1);
                else
                    this.localParameters["TankBottomProjectionLocal"].DeviceParameter.Value.SetDeviceValue(2);
            }
        }

        /// <summary>
        /// Reverses RefreshPage, changing only bits 0x02 and 512 of autoConfig and bit 131072 of
        /// echoConfig. Both values must parse as uint, or nothing is written and neither flag
        /// changes. Example: starting from 2 and 131072 with choices 1 and 0 gives autoConfig 512
        /// and echoConfig 0.
        /// </summary>
        private void SaveLocalParameters()
        {
            bool autoConfigValue = uint.TryParse(this.AutoConfigFunctionParameter.DisplayValue, out uint autoConfig);
            bool echoConfigValue = uint.TryParse(this.EchoConfigParameter.DisplayValue, out uint echoConfig);

            if (autoConfigValue &&
                echoConfigValue)
            {
                // TETHLdt001
                if (this.localParameters["EmptyTankHandlingLocal"].DisplayValue == "0")
                {
                    // Choice "0" sets auto bit 0x02. Any other value, including an unknown one,
                    // clears it in the else branch.
                    autoConfig |= 0x02;                    
                    IsEthUserDefined = false;
                }
                else
                {
                    autoConfig &= ~0x02u;
                    IsEthUserDefined = true;
                }

                // TBPSldt001
                switch (this.localParameters["TankBottomProjectionLocal"].DisplayValue)
                {
                    // Each choice encodes the bits RefreshPage maps back to it. An unrecognised
                    // value leaves both bit fields and IsTbpEnabled unchanged.
                    case "0":
                        autoConfig |= 512;
                        echoConfig &= ~131072u;
                        IsTbpEnabled = false;
                        break;
                    case "1":
                        autoConfig &= ~512u;
                        echoConfig |= 131072;
                        IsTbpEnabled = true;
                        break;
                    case "2":
                        autoConfig &= ~512u;
                        echoConfig &= ~131072u;
                        IsTbpEnabled = false;
                        break;
                    default:
                        break;
                }

                // Both values are written back as decimal strings, the form that RefreshPage
                // parses.
                AutoConfigFunctionParameter.DisplayValue = autoConfig.ToString();
                EchoConfigParameter.DisplayValue = echoConfig.ToString();
            }
        }

        /// <summary>
        /// Whenever either choice raises a DisplayValue change, both flags are recomputed, using
        /// the same mappings as SaveLocalParameters. Other property names are ignored.
        /// </summary>
        private void OnParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            if (disposed) return;
            if (e.PropertyName == "DisplayValue")
            {
                IsEthUserDefined = this.localParameters["EmptyTankHandlingLocal"].DisplayValue != "0";

                switch (this.localParameters["TankBottomProjectionLocal"].DisplayValue)
                {
                    case "0":
                        IsTbpEnabled = false;
                        break;
                    case "1":
                        IsTbpEnabled = true;
                        break;
                    case "2":
                        IsTbpEnabled = false;
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Creates the view model up front. Each chainable Set method registers named parameters in its
    /// Parameters, assigns them to its properties and marks its step in Parts, which starts out all
    /// false.
    /// </summary>
    public class EmptyTankHandlingViewModelBuilder : PageBuilder<EmptyTankHandlingViewModel>
    {
        #region Constructors
        public EmptyTankHandlingViewModelBuilder(
            UipUiTools uipTools,
            IPage parentPage)
        {
            Parts["SetConfigParameters"] = false;
            Parts["SetDetectAreaParameters"] = false;
            Parts["SetSizeParameters"] = false;

            Product = new EmptyTankHandlingViewModel(uipTools, parentPage);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Registers the two packed bit-field parameters that RefreshPage and SaveLocalParameters
        /// need, plus a display-only info parameter.
        /// </summary>
        public EmptyTankHandlingViewModelBuilder SetConfigParameters(
            string autoConfigMeasFunction,
            string echoConfigParameter,
            string echoConfigInfoParameter)
        {
            this.Product.Parameters.AddParameter(autoConfigMeasFunction);
            this.Product.AutoConfigFunctionParameter = this.Product.Parameters[autoConfigMeasFunction];
            this.Product.Parameters.AddParameter(echoConfigParameter);
            this.Product.EchoConfigParameter = this.Product.Parameters[echoConfigParameter];
            this.Product.Parameters.AddParameter(echoConfigInfoParameter, ParameterHandling.OnlyDisplayable);
            this.Product.EchoConfigInfoParameter = this.Product.Parameters[echoConfigInfoParameter];

            Parts["SetConfigParameters"] = true;

            return this;
        }

        /// <summary>
        /// Registers the detect area parameter and its info parameter, both with the default
        /// handling.
        /// </summary>
        public EmptyTankHandlingViewModelBuilder SetDetectAreaParameters(
            string detectAreaParameter,
            string detectAreaInfoParameter)
        {
            this.Product.Parameters.AddParameter(detectAreaParameter);
            this.Product.DetectAreaParameter = this.Product.Parameters[detectAreaParameter];
            this.Product.Parameters.AddParameter(detectAreaInfoParameter);
            this.Product.DetectAreaInfoParameter = this.Product.Parameters[detectAreaInfoParameter];

            Parts["SetDetectAreaParameters"] = true;

            return this;
        }

        /// <summary>
        /// Registers three parameters that are stored on the product but not read by its own code.
        /// </summary>
        public EmptyTankHandlingViewModelBuilder SetSizeParameters(
            string lowerProductParameter,
            string maxDistanceParameter,
            string minBottomEchoParameter)
        {
            this.Product.Parameters.AddParameter(lowerProductParameter);
            this.Product.LowerProductParameter = this.Product.Parameters[lowerProductParameter];
            this.Product.Parameters.AddParameter(maxDistanceParameter);
            this.Product.MaxDistanceParameter = this.Product.Parameters[maxDistanceParameter];
            this.Product.Parameters.AddParameter(minBottomEchoParameter);
            this.Product.MinBottomEchoParameter = this.Product.Parameters[minBottomEchoParameter];

            Parts["SetSizeParameters"] = true;

            return this;
        }
        #endregion
    }
}
