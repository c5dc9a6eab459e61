/*
 * Shows a device's echo tracking settings as four local choice parameters. These choices are
 * decoded from, and written back into, two packed bit-field parameters: the auto-configuration
 * value and the echo configuration value. The builder registers the device parameters and assigns
 * them to the view model. RefreshPage decodes the bit fields into the choices after every refresh,
 * after a discard and after an apply that reports no write error. SaveLocalParameters encodes the
 * choices back into the bit fields just before the base class applies changes. Every change to a
 * choice's DisplayValue recomputes four boolean flags.
 */
using System;
using System.ComponentModel;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Page view model whose local choices are kept in a cache of their own, separate from the base
    /// Parameters. Those choices reach the packed parameters only when SaveLocalParameters
    /// re-encodes them.
    /// </summary>
    public class EchoTrackingViewModel : DevicePageBase
    {
        #region Fields
        /// <summary>
        /// Holds the four local choices and is built on the same device as the base page.
        /// Translate, the validation and change checks, and Dispose all cover this cache separately
        /// from the base Parameters.
        /// </summary>
        private readonly ParameterCache localParameters;
        /// <summary>
        /// Each flag follows one choice. isSetUserDefined is true for any SurfaceEchoTracking value
        /// except "0". Each of the other three flags is true for exactly one value, and an
        /// unrecognised value leaves it unchanged.
        /// </summary>
        private bool isSetUserDefined;
        private bool isTrackLowerSurface;
        private bool isDbhEnabled;
        private bool isOpUserDefinedEnabled;
        /// <summary>
        /// Makes Dispose run its work once, and makes OnParameterChanged ignore events that arrive
        /// after disposal.
        /// </summary>
        private bool disposed;
        #endregion

        #region Constructors
        /// <summary>
        /// Registers the four local choices and subscribes to each one's PropertyChanged. Dispose
        /// removes exactly these four subscriptions, so a new choice needs both an added and a
        /// removed handler. The builder below creates the instance.
        /// </summary>
        internal EchoTrackingViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_EchoTracking";

            this.localParameters = new ParameterCache(this.UipTools.Device);
            this.localParameters.AddParameter("SurfaceEchoTrackingLocal");
            this.localParameters.AddParameter("DoubleSurfaceHandlingLocal");
            this.localParameters.AddParameter("DoubleBounceHandlingLocal");
            this.localParameters.AddParameter("OverfillPreventionLocal");

            this.localParameters["SurfaceEchoTrackingLocal"].PropertyChanged += this.OnParameterChanged;
            this.localParameters["DoubleSurfaceHandlingLocal"].PropertyChanged += this.OnParameterChanged;
            this.localParameters["DoubleBounceHandlingLocal"].PropertyChanged += this.OnParameterChanged;
            this.localParameters["OverfillPreventionLocal"].PropertyChanged += this.OnParameterChanged;
        }
        #endregion

        #region IPage Properties
        public override string Name
        {
            get { return "EchoTracking"; }
        }
        #endregion

        #region Properties
        public ParameterCache LocalParameters
        {
            get { return this.localParameters; }
        }

        /// <summary>
        /// True whenever SurfaceEchoTrackingLocal is not "0", so this includes an empty or unknown
        /// value.
        /// </summary>
        public bool IsSetUserDefined
        {
            get { return this.isSetUserDefined; }
            set { this.Set("IsSetUserDefined", ref this.isSetUserDefined, value); }
        }

        /// <summary>
        /// True only when DoubleSurfaceHandlingLocal is "2", the choice where echo bits 32 and
        /// 65536 are both set.
        /// </summary>
        public bool IsTrackLowerSurface
        {
            get { return this.isTrackLowerSurface; }
            set { this.Set("IsTrackLowerSurface", ref this.isTrackLowerSurface, value); }
        }

        /// <summary>
        /// True only when DoubleBounceHandlingLocal is "1", the choice that sets echo bit 8.
        /// </summary>
        public bool IsDbhEnabled
        {
            get { return this.isDbhEnabled; }
            set { this.Set("IsDbhEnabled", ref this.isDbhEnabled, value); }
        }

        /// <summary>
        /// True only when OverfillPreventionLocal is "1", the choice that sets echo bit 2048.
        /// </summary>
        public bool IsOpUserDefinedEnabled
        {
            get { return this.isOpUserDefinedEnabled; }
            set { this.Set("IsOpUserDefinedEnabled", ref this.isOpUserDefinedEnabled, value); }
        }

        /// <summary>
        /// The builder assigns these. AutoConfigFunctionParameter and EchoConfigParameter hold the
        /// packed bit fields, and RefreshPage and SaveLocalParameters read them without a null
        /// check, so SetConfigParameters must run before any refresh or apply. This class reads
        /// none of the other properties.
        /// </summary>
        public IParameterViewModel AutoConfigFunctionParameter { get; internal set; }
        public IParameterViewModel EchoConfigParameter { get; internal set; }
        public IParameterViewModel EchoConfigInfoParameter { get; internal set; }
        public IParameterViewModel EchoProductParameter { get; internal set; }
        public IParameterViewModel DoubleOffsetParameter { get; internal set; }
        public IParameterViewModel EchoCloseDistanceParameter { get; internal set; }
        public IParameterViewModel EchoCloseDistanceInfoParameter { get; internal set; }
        public IParameterViewModel PreventionRangeParameter { get; internal set; }
        public IParameterViewModel PreventionRangeInfoParameter { get; internal set; }
        #endregion

        #region Methods
        /// <summary>
        /// The local cache is translated first, since it is not part of the collection that
        /// base.Translate handles.
        /// </summary>
        public override void Translate()
        {
            this.LocalParameters.Translate();
            base.Translate();
        }
        #endregion

        #region IPageViewModel Methods
        /// <summary>
        /// The local choices are decoded from the freshly read bit fields before the base callback
        /// completes the refresh.
        /// </summary>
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
        /// The choices are packed into the bit-field parameters before the base apply runs, so the
        /// values it applies already carry them. Running the base call first would apply the old
        /// bit fields.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            SaveLocalParameters();
            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// When the write reports an error, decoding is skipped, so the user's local choices stay
        /// as they were instead of being overwritten from the bit fields.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            if (!HasStatusErrorWrite)
                RefreshPage();

            base.ApplyChangesCallback();
        }

        /// <summary>
        /// The base discard runs first, so RefreshPage decodes the restored bit fields and the
        /// local choices return to match them.
        /// </summary>
        protected override void DiscardChangesSync()
        {
            base.DiscardChangesSync();
            RefreshPage();
        }

        /// <summary>
        /// A validation error in any local choice counts as a page validation error.
        /// </summary>
        protected override bool CheckValidationError()
        {
            return this.localParameters.HasValidationError ||
                base.CheckValidationError();
        }

        /// <summary>
        /// An edit to a local choice alone counts as an update, even though the packed parameters
        /// change only when SaveLocalParameters runs during apply.
        /// </summary>
        protected override bool CheckValuesUpdated()
        {
            return this.localParameters.HasValuesUpdated ||
                base.CheckValuesUpdated();
        }

        /// <summary>
        /// Same rule as CheckValuesUpdated: a pending local edit counts as an unsaved change.
        /// </summary>
        protected override bool CheckUnsavedChanges()
        {
            return this.localParameters.HasValuesUpdated ||
                base.CheckUnsavedChanges();
        }
        #endregion

        #region IDisposable Methods
        /// <summary>
        /// After the first call, later calls return at once. When disposing, the handlers are
        /// unsubscribed before the cache is disposed. The disposed flag is set on both paths before
        /// base.Dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing)
            {
                this.localParameters["SurfaceEchoTrackingLocal"].PropertyChanged -= this.OnParameterChanged;
                this.localParameters["DoubleSurfaceHandlingLocal"].PropertyChanged -= this.OnParameterChanged;
                this.localParameters["DoubleBounceHandlingLocal"].PropertyChanged -= this.OnParameterChanged;
                this.localParameters["OverfillPreventionLocal"].PropertyChanged -= this.OnParameterChanged;

                this.localParameters.Dispose();
            }
            this.disposed = true;
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Decodes the bit fields into the choices through SetDeviceValue. If autoConfig fails to
        /// parse, nothing changes. If only echoConfig fails, only SurfaceEchoTracking is updated.
        /// For the other three choices a set auto bit wins and gives choice 0; otherwise the echo
        /// bits decide. Example: autoConfig 8 and echoConfig 65568 (32 + 65536) give
        /// SurfaceEchoTracking 0, DoubleSurfaceHandling 2, DoubleBounceHandling 2 and
        /// OverfillPrevention 2.
        /// </summary>
        private void RefreshPage()
        {
            // autoConfig is parsed as an unsigned number here, while echoConfig below is parsed as
            // an int.
            bool autoConfigValue = uint.TryParse(this.AutoConfigFunctionParameter.DisplayValue, out uint autoConfig);

            // SurfaceEchoTracking
            if (autoConfigValue)
                this.localParameters["SurfaceEchoTrackingLocal"].DeviceParameter.Value.SetDeviceValue((autoConfig & 0x08) == 0x08 ? 0 : 1);

            // DoubleSurfaceHandling
            if (autoConfigValue &&
                int.TryParse(this.EchoConfigParameter.DisplayValue, out int echoConfig))
            {
                // Auto bit 128 takes precedence over echo bits 32 and 65536. Echo bit 65536
                // matters only when bit 32 is set, which picks choice 2 over choice 1. With
                // neither bit set the result is choice 3.
                if ((autoConfig & 128) == 128)
                    this.localParameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(0);
                else if ((echoConfig & 32) == 32)
                {
                    if ((echoConfig & 65536) == 65536)
                        this.localParameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(2);
                    else
                        this.localParameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(1);
                }
                else
                    this.localParameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(3);

                // DoubleBounceHandling
                if ((autoConfig & 256) == 256)
                    this.localParameters["DoubleBounceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(0);
                else if ((echoConfig & 8) == 8)
                    this.localParameters["DoubleBounceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(1);
                else
                    this.localParameters["DoubleBounceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(2);

                // OverfillPrevention
                if ((autoConfig & 64) == 64)
                    this.localParameters["OverfillPreventionLocal"].DeviceParameter.Value.SetDeviceValue(0);
                else if ((echoConfig & 2048) == 2048)
                    this.localParameters["OverfillPreventionLocal"].DeviceParameter.Value.SetDeviceValue(1);
                else
                    this.localParameters["OverfillPreventionLocal"].DeviceParameter.Value.SetDeviceValue(2);
            }
        }

        /// <summary>
        /// Reverses RefreshPage. It starts from the current bit-field values, sets or clears only
        /// the bits each choice owns, keeps every other bit, and updates the matching flag. Both
        /// values must parse as uint, or nothing is written and no flag changes. Example: from 0
        /// and 0, the choices 1, 2, 1, 0 give autoConfig 64 and echoConfig 65576 (32 + 65536 + 8).
        /// </summary>
        private void SaveLocalParameters()
        {
            bool autoConfigValue = uint.TryParse(this.AutoConfigFunctionParameter.DisplayValue, out uint autoConfig);

            bool echoConfigValue = uint.TryParse(this.EchoConfigParameter.DisplayValue, out uint echoConfig);

            if (autoConfigValue &&
                echoConfigValue)
            {
                // SurfaceEchoTracking
                if (this.localParameters["SurfaceEchoTrackingLocal"].DisplayValue == "0")
                {
                    // Choice "0" sets auto bit 0x08. Every other value, including an unknown one,
                    // takes the else branch and clears the bit.
                    autoConfig |= 0x08;
                    IsSetUserDefined = false;
                }
                else
                {
                    autoConfig &= ~0x08u;
                    IsSetUserDefined = true;
                }

                // DoubleSurfaceHandlingLocal
                switch (this.localParameters["DoubleSurfaceHandlingLocal"].DisplayValue)
                {
                    // Choice 0 sets auto bit 128 and clears both echo bits. Choices 1, 2 and 3
                    // clear the auto bit and encode the combination of echo bits 32 and 65536 that
                    // RefreshPage maps back to the same choice.
                    case "0":
                        autoConfig |= 128;
                        echoConfig &= ~32u;
                        echoConfig &= ~65536u;
                        IsTrackLowerSurface = false;
                        break;
                    case "1":
                        autoConfig &= ~128u;
                        echoConfig |= 32;
                        echoConfig &= ~65536u;
                        IsTrackLowerSurface = false;
                        break;
                    case "2":
                        autoConfig &= ~128u;
                        echoConfig |= 32;
                        echoConfig |= 65536;
                        IsTrackLowerSurface = true;
                        break;
                    case "3":
                        autoConfig &= ~128u;
                        echoConfig &= ~32u;
                        echoConfig &= ~65536u;
                        IsTrackLowerSurface = false;
                        break;
                    // An unrecognised value leaves both bit fields and IsTrackLowerSurface
                    // unchanged.
                    default:
                        break;
                }

                // DoubleBounceHandlingLocal
                switch (this.localParameters["DoubleBounceHandlingLocal"].DisplayValue)
                {
                    // Choice 0 sets auto bit 256, choice 1 sets echo bit 8, and choice 2 clears
                    // both. Decoding the result gives the same choice back.
                    case "0":
                        autoConfig |= 256;
                        echoConfig &= ~8u;
                        IsDbhEnabled = false;
                        break;
                    case "1":
                        autoConfig &= ~256u;
                        echoConfig |= 8;
                        IsDbhEnabled = true;
                        break;
                    case "2":
                        autoConfig &= ~256u;
                        echoConfig &= ~8u;
                        IsDbhEnabled = false;
                        break;
                    default:
                        break;
                }

                // OverfillPreventionLocal
                switch (this.localParameters["OverfillPreventionLocal"].DisplayValue)
                {
                    // Choice 0 sets auto bit 64, choice 1 sets echo bit 2048, and choice 2 clears
                    // both. This matches the order RefreshPage checks them in.
                    case "0":
                        autoConfig |= 64;
                        echoConfig &= ~2048u;
                        IsOpUserDefinedEnabled = false;
                        break;
                    case "1":
                        autoConfig &= ~64u;
                        echoConfig |= 2048;
                        IsOpUserDefinedEnabled = true;
                        break;
                    case "2":
                        autoConfig &= ~64u;
                        echoConfig &= ~2048u;
                        IsOpUserDefinedEnabled = false;
                        break;
                    default:
                        break;
                }

                // The packed values are written back as decimal strings, the same form RefreshPage
                // and this method parse.
                AutoConfigFunctionParameter.DisplayValue = autoConfig.ToString();
                EchoConfigParameter.DisplayValue = echoConfig.ToString();
            }
        }

        /// <summary>
        /// Whenever any local choice raises a DisplayValue change, all four flags are recomputed
        /// from the current values, whichever choice sent the event. Other property names are
        /// ignored. The mappings match those in SaveLocalParameters.
        /// </summary>
        private void OnParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            if (disposed) return;
            if (e.PropertyName == "DisplayValue")
            {
                IsSetUserDefined = this.localParameters["SurfaceEchoTrackingLocal"].DisplayValue != "0";
                
                switch (this.localParameters["DoubleSurfaceHandlingLocal"].DisplayValue)
                {
                    case "0":
                        IsTrackLowerSurface = false;
                        break;
                    case "1":
                        IsTrackLowerSurface = false;
                        break;
                    case "2":
                        IsTrackLowerSurface = true;
                        break;
                    case "3":
                        IsTrackLowerSurface = false;
                        break;
                    default:
                        break;
                }

                switch (this.localParameters["DoubleBounceHandlingLocal"].DisplayValue)
                {
                    case "0":
                        IsDbhEnabled = false;
                        break;
                    case "1":
                        IsDbhEnabled = true;
                        break;
                    case "2":
                        IsDbhEnabled = false;
                        break;
                    default:
                        break;
                }

                switch (this.localParameters["OverfillPreventionLocal"].DisplayValue)
                {
                    case "0":
                        IsOpUserDefinedEnabled = false;
                        break;
                    case "1":
                        IsOpUserDefinedEnabled = true;
                        break;
                    case "2":
                        IsOpUserDefinedEnabled = false;
                        break;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Creates the view model in its constructor. Each chainable Set method registers named device
    /// parameters in the product's Parameters, assigns them to its properties and marks its step in
    /// Parts.
    /// </summary>
    public class EchoTrackingViewModelBuilder : PageBuilder<EchoTrackingViewModel>
    {
        #region Constructors
        public EchoTrackingViewModelBuilder(
            UipUiTools uipTools,
            IPage parentPage)
        {
            // Every step starts as false, and the matching Set method sets it to true.
            Parts["SetConfigParameters"] = false;
            Parts["SetEchoParameters"] = false;
            Parts["SetPreventionRangeParameters"] = false;
            Parts["SetDoubleOffsetParameter"] = false;

            Product = new EchoTrackingViewModel(uipTools, parentPage);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Registers the two packed bit-field parameters that RefreshPage and SaveLocalParameters
        /// need. The info parameter is added as display-only.
        /// </summary>
        public EchoTrackingViewModelBuilder SetConfigParameters(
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
        /// Registers the echo product and close-distance parameters, adding the close-distance info
        /// parameter as display-only. This class only stores them.
        /// </summary>
        public EchoTrackingViewModelBuilder SetEchoParameters(
            string echoProductParameter,
            string echoCloseDistanceParameter,
            string echoCloseDistanceInfoParameter)
        {
            this.Product.Parameters.AddParameter(echoProductParameter);
            this.Product.EchoProductParameter = this.Product.Parameters[echoProductParameter];
            this.Product.Parameters.AddParameter(echoCloseDistanceParameter);
            this.Product.EchoCloseDistanceParameter = this.Product.Parameters[echoCloseDistanceParameter];
            this.Product.Parameters.AddParameter(echoCloseDistanceInfoParameter, ParameterHandling.OnlyDisplayable);
            this.Product.EchoCloseDistanceInfoParameter = this.Product.Parameters[echoCloseDistanceInfoParameter];

            Parts["SetEchoParameters"] = true;

            return this;
        }

        /// <summary>
        /// Registers the prevention range parameter and adds its info parameter as display-only.
        /// </summary>
        public EchoTrackingViewModelBuilder SetPreventionRangeParameters(
            string preventionRangeParameter,
            string preventionRangeInfoParameter)
        {
            this.Product.Parameters.AddParameter(preventionRangeParameter);
            this.Product.PreventionRangeParameter = this.Product.Parameters[preventionRangeParameter];
            this.Product.Parameters.AddParameter(preventionRangeInfoParameter, ParameterHandling.OnlyDisplayable);
            this.Product.PreventionRangeInfoParameter = this.Product.Parameters[preventionRangeInfoParameter];

            Parts["SetPreventionRangeParameters"] = true;

            return this;
        }

        /// <summary>
        /// Registers a single parameter and stores it in DoubleOffsetParameter.
        /// </summary>
        public EchoTrackingViewModelBuilder SetDoubleOffsetParameter(string doubleOffsetParameterName)
        {
            this.Product.Parameters.AddParameter(doubleOffsetParameterName);
            this.Product.DoubleOffsetParameter = this.Product.Parameters[doubleOffsetParameterName];

            Parts["SetDoubleOffsetParameter"] = true;

            return this;
        }
        #endregion
    }
}
