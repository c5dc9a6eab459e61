/*
 * Maps two packed device bit-field parameters, PM_Sip-AutoConfMeasFunc and PM_Echo-EchoConfig,
 * onto four locally held choice parameters and back. RefreshPage decodes the device values into
 * the local cache after each refresh, after a discard and after an apply without a write error.
 * SaveLocalParameters encodes the local choices into the two device parameters just before
 * ApplyChangesSync writes them, and the three read-only auto-info parameters are then read again.
 * OnParameterChanged keeps four boolean page flags in step with the local choices as they are
 * edited, and the validation and change checks ask the local cache before the base.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Page state is split between Parameters, which are written to the device, and
    /// localParameters, which are never written directly and reach the device only by being encoded
    /// into two of Parameters; RefreshPage and SaveLocalParameters are the only places that keep
    /// the two sets consistent.
    /// </summary>
    public class EchoTrackingViewModel : DevicePageBase
    {
        #region Fields

        /// <summary>
        /// The locally saved parameters.
        /// </summary>
        private ParameterCache localParameters;

        /// <summary>
        /// The boolean value whether surface echo tracking setting is user defined.
        /// </summary>
        private bool isSetUserDefined;

        /// <summary>
        /// The boolean value whether track lower surface is enabled.
        /// </summary>
        private bool isTrackLowerSurface;

        /// <summary>
        /// The boolean value whether double bounce handling is enabled.
        /// </summary>
        private bool isDbhEnabled;

        /// <summary>
        /// The boolean value whether overfill prevention user defined is enabled.
        /// </summary>
        private bool isOpUserDefinedEnabled;

        /// <summary>
        /// Track the whether current object instance is disposed.
        /// </summary>
        private bool disposed;
        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EchoTrackingViewModel"/> class.
        /// </summary>
        /// <param name="uipTools"> The user interface page tools. </param>
        /// <param name="parentPage"> The parent page. </param>
        public EchoTrackingViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_EchoTracking";

            // EchoConfig is both decoded by RefreshPage and rewritten by SaveLocalParameters, so
            // its bit layout drives three of the four local choices.
            this.Parameters.AddParameter("PM_Echo-EchoConfig");
            this.Parameters.AddParameter("PM_Echo-UpperProductDC");
            this.Parameters.AddParameter("PM_Echo-DB_DoubleBounceOffset");
            this.Parameters.AddParameter("PM_Echo-CloseDist");
            this.Parameters.AddParameter("PM_Echo-EOVF_PreventionRange");

            // These three read-only values are exactly the ones ApplyChangesSync reads again after
            // a write, so that list has to change together with these lines.
            this.Parameters.AddParameter("PM_EchoConfAutoInfo-CloseDist", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_EchoConfAutoInfo-EchoConfig", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("PM_EchoConfAutoInfo-EOVF_PreventionRange", ParameterHandling.ReadOnly);
            // Added without ReadOnly because SaveLocalParameters writes its DisplayValue; its
            // user-defined bits take precedence over EchoConfig when the local choices are
            // decoded.
            this.Parameters.AddParameter("PM_Sip-AutoConfMeasFunc");

            // The local cache is built on the same device as Parameters, and its four entries are
            // looked up by name throughout, so a rename here must be repeated in RefreshPage,
            // SaveLocalParameters, OnParameterChanged and Dispose.
            this.localParameters = new ParameterCache(this.UipTools.Device);
            this.localParameters.AddParameter("SurfaceEchoTrackingLocal");
            this.localParameters.AddParameter("DoubleSurfaceHandlingLocal");
            this.localParameters.AddParameter("DoubleBounceHandlingLocal");
            this.localParameters.AddParameter("OverfillPreventionLocal");

            ((INotifyPropertyChanged)localParameters["SurfaceEchoTrackingLocal"]).PropertyChanged +=
                this.OnParameterChanged;
            ((INotifyPropertyChanged)localParameters["DoubleSurfaceHandlingLocal"]).PropertyChanged +=
                this.OnParameterChanged;
            ((INotifyPropertyChanged)localParameters["DoubleBounceHandlingLocal"]).PropertyChanged +=
                this.OnParameterChanged;
            ((INotifyPropertyChanged)localParameters["OverfillPreventionLocal"]).PropertyChanged +=
                this.OnParameterChanged;

            // All four flags start false; they change only in OnParameterChanged and
            // SaveLocalParameters.
            this.isDbhEnabled = false;
            this.isSetUserDefined = false;
            this.isTrackLowerSurface = false;
            this.isOpUserDefinedEnabled = false;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "EchoTracking";
            }
        }

        /// <summary>
        /// Gets the local parameters.
        /// </summary>
        public ParameterCache LocalParameters
        {
            get
            {
                return this.localParameters;
            }
        }

        /// <summary>
        /// Gets or sets whether surface echo tracking setting is user defined.
        /// </summary>
        public bool IsSetUserDefined
        {
            get
            {
                return this.isSetUserDefined;
            }

            set
            {
                // Written only by SaveLocalParameters and OnParameterChanged: false when
                // SurfaceEchoTrackingLocal shows "0", true for any other value.
                this.Set("IsSetUserDefined", ref this.isSetUserDefined, value);
            }
        }

        /// <summary>
        /// Gets or sets whether track lower surface is enabled.
        /// </summary>
        public bool IsTrackLowerSurface
        {
            get
            {
                return this.isTrackLowerSurface;
            }

            set
            {
                // True only when DoubleSurfaceHandlingLocal shows "2"; the values "0", "1" and "3"
                // set it false, and any other value leaves it as it was.
                this.Set("IsTrackLowerSurface", ref this.isTrackLowerSurface, value);
            }
        }

        /// <summary>
        /// Gets or sets whether double bounce handling is enabled.
        /// </summary>
        public bool IsDbhEnabled
        {
            get
            {
                return this.isDbhEnabled;
            }

            set
            {
                // True only when DoubleBounceHandlingLocal shows "1"; "0" and "2" set it false,
                // and any other value leaves it as it was.
                this.Set("IsDbhEnabled", ref this.isDbhEnabled, value);
            }
        }

        /// <summary>
        /// Gets or sets whether overfill prevention user defined is enabled.
        /// </summary>
        public bool IsOpUserDefinedEnabled
        {
            get
            {
                return this.isOpUserDefinedEnabled;
            }

            set
            {
                // True only when OverfillPreventionLocal shows "1"; "0" and "2" set it false, and
                // any other value leaves it as it was.
                this.Set("IsOpUserDefinedEnabled", ref this.isOpUserDefinedEnabled, value);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Translate non-localizable strings to localized ones.
        /// </summary>
        public override void Translate()
        {
            // The local cache is a separate collection from Parameters and is translated here
            // explicitly, before the base page.
            this.LocalParameters.Translate();
            base.Translate();
        }
        #endregion

        #region Non-Public Methods

        /// <summary>
        /// Callback for refreshing values.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Local values are decoded from the current device parameters before the base callback
            // runs.
            this.RefreshPage();
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Callback for forcefull refreshing values.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            // Same order as the normal refresh: decode first, then the base forced refresh.
            this.RefreshPage();
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Applies the changes synchronously.
        /// </summary>
        /// <param name="operationCallback">The operation callback.</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Encoding must come before ApplyChanges, because the local choices reach the device
            // only through the DisplayValue of the two packed parameters that ApplyChanges writes.
            this.SaveLocalParameters();
            this.Parameters.ApplyChanges(false);

            // These read-only values are read again after the write, so the page holds the
            // device's values from after the change; the list must match the ReadOnly entries
            // added in the constructor.
            var autoconfParameters = new List<string>()
            {
                "PM_EchoConfAutoInfo-CloseDist",
                "PM_EchoConfAutoInfo-EchoConfig",
                "PM_EchoConfAutoInfo-EOVF_PreventionRange"
            };
            this.UipTools.Device.ReadParameters(autoconfParameters, QueuePriority.Medium);
            // Called only after both the write and the read-back have been issued.
            this.UnlockCommunication();

            // The callback is skipped if the page was disposed while this synchronous work ran; a
            // null callback is allowed.
            if (!this.disposed && operationCallback != null)
            {
                operationCallback();
            }
        }

        /// <summary>
        /// Callback for applying changes.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            // After a failed write the local choices are not overwritten from the device, so the
            // user's selection stays as it was.
            if (!this.HasStatusErrorWrite)
            {
                this.RefreshPage();
            }

            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Discards the changes.
        /// </summary>
        protected override void DiscardChangesSync()
        {
            // The base discard runs first, so RefreshPage decodes the device parameters as they
            // stand after that discard rather than the edited values.
            base.DiscardChangesSync();
            this.RefreshPage();
        }

        /// <summary>
        /// Checks whether validation errors occured.
        /// </summary>
        /// <returns><c>true</c> if validation errors occured, otherwise, <c>false</c>.</returns>
        protected override bool CheckValidationError()
        {
            var flag = this.localParameters.HasValidationError;

            // Equivalent to local error OR base check, but the base is consulted only when the
            // local cache reports no error.
            return !flag ? base.CheckValidationError() : flag;
        }

        /// <summary>
        /// Checks whether values were updated for echo tracking.
        /// </summary>
        /// <returns> True if values were updated for echo tracking. </returns>
        protected override bool CheckValuesUpdated()
        {
            var flag = this.localParameters.HasValuesUpdated;

            // A local update is enough to report changes; the base check runs only when no local
            // value changed.
            return !flag ? base.CheckValuesUpdated() : flag;
        }

        /// <summary>
        /// Checks whether unsaved changes exsist.
        /// </summary>
        /// <returns> True if unsaved values exsist. </returns>
        protected override bool CheckUnsavedChanges()
        {
            var flag = this.localParameters.HasValuesUpdated;

            // Unsaved changes use the same local HasValuesUpdated as CheckValuesUpdated before the
            // base is asked.
            return !flag ? base.CheckUnsavedChanges() : flag;
        }

        /// <summary>
        /// Disposes all resources used by the current object.
        /// </summary>
        /// <param name="disposing">
        /// <c>True</c> if managed resources should be disposed; otherwise, <c>false</c>.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the handlers are detached and the cache
            // disposed at most once.
            if (this.disposed)
            {
                return;
            }

            // Handlers are detached before the cache is disposed, using the same four names the
            // constructor subscribed to.
            if (disposing)
            {
                ((INotifyPropertyChanged)localParameters["SurfaceEchoTrackingLocal"]).PropertyChanged -=
                    this.OnParameterChanged;
                ((INotifyPropertyChanged)localParameters["DoubleSurfaceHandlingLocal"]).PropertyChanged -=
                    this.OnParameterChanged;
                ((INotifyPropertyChanged)localParameters["DoubleBounceHandlingLocal"]).PropertyChanged -=
                    this.OnParameterChanged;
                ((INotifyPropertyChanged)localParameters["OverfillPreventionLocal"]).PropertyChanged -=
                    this.OnParameterChanged;

                this.localParameters.Dispose();
            }

            // Set even when disposing is false, so OnParameterChanged and ApplyChangesSync stop
            // acting after any Dispose call.
            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Refreshes the page.
        /// </summary>
        private void RefreshPage()
        {
            uint autoConfMeasFunc;
            // If AutoConfMeasFunc does not parse as an unsigned integer, nothing is decoded and
            // all four local values keep their previous state.
            bool isAutoConfMeasFuncParsed = uint.TryParse(
                this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out autoConfMeasFunc);
            if (isAutoConfMeasFuncParsed)
            {
                // Each flag test requires every bit of the mask to be set. StopTrackingToggled set
                // gives 0 and clear gives 1; SaveLocalParameters turns "0" back into setting the
                // bit.
                this.localParameters["SurfaceEchoTrackingLocal"].DeviceParameter.Value.SetDeviceValue(
                    (autoConfMeasFunc & (uint)MeasFunc.StopTrackingToggled) == (uint)MeasFunc.StopTrackingToggled ? 0 : 1);
            }

            int echoConfig;
            // If EchoConfig does not parse as an int, only SurfaceEchoTrackingLocal has been
            // updated and the other three local values stay as they were.
            if (isAutoConfMeasFuncParsed && int.TryParse(this.Parameters["PM_Echo-EchoConfig"].DisplayValue, out echoConfig))
            {
                // The user-defined bit in AutoConfMeasFunc wins over EchoConfig: with
                // LowerSurfaceUd set the value is 0 whatever EchoConfig holds. Otherwise ApplyMode
                // set gives 2 with TrackLowerSurface or 1 without it, and ApplyMode clear gives 3.
                if ((autoConfMeasFunc & (uint)MeasFunc.LowerSurfaceUd) == (uint)MeasFunc.LowerSurfaceUd)
                {
                    this.localParameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(0);
                }
                else if ((echoConfig & (int)EchoConfig.ApplyMode) == (int)EchoConfig.ApplyMode)
                {
                    // Example: with LowerSurfaceUd clear and both ApplyMode and TrackLowerSurface
                    // set, the value is 2. Saving 2 clears LowerSurfaceUd and sets both bits
                    // again, so decoding and then saving leaves these three bits unchanged.
                    if ((echoConfig & (int)EchoConfig.TrackLowerSurface) == (int)EchoConfig.TrackLowerSurface)
                    {
                        this.localParameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(2);
                    }
                    else
                    {
                        this.localParameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(1);
                    }
                }
                else
                {
                    // With ApplyMode clear, TrackLowerSurface is not examined; saving 3 clears it.
                    this.localParameters["DoubleSurfaceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(3);
                }

                // Same precedence for double bounce: IgnoreDoubleBounceUd set gives 0, otherwise
                // ApplyDbhMode set gives 1, otherwise 2.
                if ((autoConfMeasFunc & (uint)MeasFunc.IgnoreDoubleBounceUd) == (uint)MeasFunc.IgnoreDoubleBounceUd)
                {
                    this.localParameters["DoubleBounceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(0);
                }
                else if ((echoConfig & (int)EchoConfig.ApplyDbhMode) == (int)EchoConfig.ApplyDbhMode)
                {
                    this.localParameters["DoubleBounceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(1);
                }
                else
                {
                    this.localParameters["DoubleBounceHandlingLocal"].DeviceParameter.Value.SetDeviceValue(2);
                }

                // Overfill prevention follows the same precedence: IncreasedPreventionUd set gives
                // 0, otherwise ConfigureIopR set gives 1, otherwise 2.
                if ((autoConfMeasFunc & (uint)MeasFunc.IncreasedPreventionUd) == (uint)MeasFunc.IncreasedPreventionUd)
                {
                    this.localParameters["OverfillPreventionLocal"].DeviceParameter.Value.SetDeviceValue(0);
                }
                else if ((echoConfig & (int)EchoConfig.ConfigureIopR) == (int)EchoConfig.ConfigureIopR)
                {
                    this.localParameters["OverfillPreventionLocal"].DeviceParameter.Value.SetDeviceValue(1);
                }
                else
                {
                    this.localParameters["OverfillPreventionLocal"].DeviceParameter.Value.SetDeviceValue(2);
                }
            }
        }
        
        /// <summary>
        /// Saves the local parameters.
        /// </summary>
        private void SaveLocalParameters()
        {
            uint autoConfMeasFunc;
            uint echoConfig;
            // Both packed values must parse as unsigned integers, or nothing is written and the
            // flags stay unchanged. The current device bits are the starting point, so any bit not
            // named below keeps its value.
            if (uint.TryParse(this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue, out autoConfMeasFunc)
                && uint.TryParse(this.Parameters["PM_Echo-EchoConfig"].DisplayValue, out echoConfig))
            {
                // Only "0" sets StopTrackingToggled; any other display value, including an empty
                // one, clears it and marks the setting user defined.
                if (this.localParameters["SurfaceEchoTrackingLocal"].DisplayValue == "0")
                {
                    autoConfMeasFunc = autoConfMeasFunc | (uint)MeasFunc.StopTrackingToggled;
                    this.IsSetUserDefined = false;
                }
                else
                {
                    autoConfMeasFunc = autoConfMeasFunc & ~(uint)MeasFunc.StopTrackingToggled;
                    this.IsSetUserDefined = true;
                }

                // Each case sets or clears LowerSurfaceUd, ApplyMode and TrackLowerSurface
                // together, inverting the RefreshPage mapping; an unlisted display value leaves
                // all three bits and IsTrackLowerSurface as they were.
                switch (this.localParameters["DoubleSurfaceHandlingLocal"].DisplayValue)
                {
                    // Case 0 clears both EchoConfig bits; RefreshPage still decodes it as 0
                    // because LowerSurfaceUd is checked first.
                    case "0":
                        autoConfMeasFunc = autoConfMeasFunc | (uint)MeasFunc.LowerSurfaceUd;
                        echoConfig = echoConfig & ~(uint)EchoConfig.ApplyMode;
                        echoConfig = echoConfig & ~(uint)EchoConfig.TrackLowerSurface;
                        this.IsTrackLowerSurface = false;
                        break;
                    case "1":
                        autoConfMeasFunc = autoConfMeasFunc & ~(uint)MeasFunc.LowerSurfaceUd;
                        echoConfig = echoConfig | (uint)EchoConfig.ApplyMode;
                        echoConfig = echoConfig & ~(uint)EchoConfig.TrackLowerSurface;
                        this.IsTrackLowerSurface = false;
                        break;
                    case "2":
                        autoConfMeasFunc = autoConfMeasFunc & ~(uint)MeasFunc.LowerSurfaceUd;
                        echoConfig = echoConfig | (uint)EchoConfig.ApplyMode;
                        echoConfig = echoConfig | (uint)EchoConfig.TrackLowerSurface;
                        this.IsTrackLowerSurface = true;
                        break;
                    // Case 3 differs from case 0 only in leaving LowerSurfaceUd clear, which makes
                    // RefreshPage fall through to 3.
                    case "3":
                        autoConfMeasFunc = autoConfMeasFunc & ~(uint)MeasFunc.LowerSurfaceUd;
                        echoConfig = echoConfig & ~(uint)EchoConfig.ApplyMode;
                        echoConfig = echoConfig & ~(uint)EchoConfig.TrackLowerSurface;
                        this.IsTrackLowerSurface = false;
                        break;
                }

                // Same pattern for double bounce: only case 1 sets ApplyDbhMode, and unlisted
                // values change nothing.
                switch (this.localParameters["DoubleBounceHandlingLocal"].DisplayValue)
                {
                    case "0":
                        autoConfMeasFunc = autoConfMeasFunc | (uint)MeasFunc.IgnoreDoubleBounceUd;
                        echoConfig = echoConfig & ~(uint)EchoConfig.ApplyDbhMode;
                        this.IsDbhEnabled = false;
                        break;
                    case "1":
                        autoConfMeasFunc = autoConfMeasFunc & ~(uint)MeasFunc.IgnoreDoubleBounceUd;
                        echoConfig = echoConfig | (uint)EchoConfig.ApplyDbhMode;
                        this.IsDbhEnabled = true;
                        break;
                    case "2":
                        autoConfMeasFunc = autoConfMeasFunc & ~(uint)MeasFunc.IgnoreDoubleBounceUd;
                        echoConfig = echoConfig & ~(uint)EchoConfig.ApplyDbhMode;
                        this.IsDbhEnabled = false;
                        break;
                }

                // Overfill prevention follows the same pattern with IncreasedPreventionUd and
                // ConfigureIopR.
                switch (this.localParameters["OverfillPreventionLocal"].DisplayValue)
                {
                    case "0":
                        autoConfMeasFunc = autoConfMeasFunc | (uint)MeasFunc.IncreasedPreventionUd;
                        echoConfig = echoConfig & ~(uint)EchoConfig.ConfigureIopR;
                        this.IsOpUserDefinedEnabled = false;
                        break;
                    case "1":
                        autoConfMeasFunc = autoConfMeasFunc & ~(uint)MeasFunc.IncreasedPreventionUd;
                        echoConfig = echoConfig | (uint)EchoConfig.ConfigureIopR;
                        this.IsOpUserDefinedEnabled = true;
                        break;
                    case "2":
                        autoConfMeasFunc = autoConfMeasFunc & ~(uint)MeasFunc.IncreasedPreventionUd;
                        echoConfig = echoConfig & ~(uint)EchoConfig.ConfigureIopR;
                        this.IsOpUserDefinedEnabled = false;
                        break;
                }

                // Results go back as decimal strings in DisplayValue; ApplyChangesSync writes them
                // to the device right after this method returns.
                this.Parameters["PM_Sip-AutoConfMeasFunc"].DisplayValue = autoConfMeasFunc.ToString();
                this.Parameters["PM_Echo-EchoConfig"].DisplayValue = echoConfig.ToString();
            }
        }

        /// <summary>
        /// Updates the page flags when a local parameter display value changes.
        /// </summary>
        private void OnParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any DisplayValue change on one of the four local parameters recomputes all four
            // flags, so the handler does not need to know which parameter raised the event. Other
            // property names, and events after Dispose, are ignored.
            if (!this.disposed && e.PropertyName == "DisplayValue")
            {
                // These mappings repeat the flag assignments in SaveLocalParameters and must stay
                // identical to them.
                if (this.localParameters["SurfaceEchoTrackingLocal"].DisplayValue == "0")
                {
                    this.IsSetUserDefined = false;
                }
                else
                {
                    this.IsSetUserDefined = true;
                }

                // Unlisted values leave IsTrackLowerSurface unchanged, as in SaveLocalParameters.
                switch (this.localParameters["DoubleSurfaceHandlingLocal"].DisplayValue)
                {
                    case "0":
                        this.IsTrackLowerSurface = false;
                        break;
                    case "1":
                        this.IsTrackLowerSurface = false;
                        break;
                    case "2":
                        this.IsTrackLowerSurface = true;
                        break;
                    case "3":
                        this.IsTrackLowerSurface = false;
                        break;
                }

                // Only "1" turns the flag on; an unlisted value keeps the previous flag.
                switch (this.localParameters["DoubleBounceHandlingLocal"].DisplayValue)
                {
                    case "0":
                        this.IsDbhEnabled = false;
                        break;
                    case "1":
                        this.IsDbhEnabled = true;
                        break;
                    case "2":
                        this.IsDbhEnabled = false;
                        break;
                }

                switch (this.localParameters["OverfillPreventionLocal"].DisplayValue)
                {
                    case "0":
                        this.IsOpUserDefinedEnabled = false;
                        break;
                    case "1":
                        this.IsOpUserDefinedEnabled = true;
                        break;
                    case "2":
                        this.IsOpUserDefinedEnabled = false;
                        break;
                }
            }
        }
        #endregion
    }
}
