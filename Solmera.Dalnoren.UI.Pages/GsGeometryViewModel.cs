/*
 * Drives a wizard page for tank geometry: tank, top, bottom and end shapes, their sizes, reference
 * and bottom offsets, and antenna data. GsGeometryViewModelBuilder fills the view model's
 * parameter properties, passing the parent DevicePageBase's parameter object when it holds one
 * under the same name. The view model toggles between two tank view presets with a matching label.
 * It turns tank height calculation off when a forced refresh starts and back on in the refresh
 * callbacks. When antenna parameters change, it recomputes AntennaType and SealType through the
 * provider. Dispose removes the antenna subscriptions.
 */
namespace Solmera.Dalnoren.UI.Pages {
    using System;
    using System.Windows.Input;
    using System.ComponentModel;
    using Solmera.Dalnoren.Database;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.Database.GARTAREX.Converter;
    using Solmera.Dalnoren.Hart;
    using Solmera.Dalnoren.Communication.Hart;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Tank;

    public class GsGeometryViewModel : WizardPageBase {
        /// <summary>
        /// Starts on the PipeWidthDepthHeight preset, so the label offers more options;
        /// SwitchTankPresetCommand ignores its string argument.
        /// </summary>
        public GsGeometryViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional) : base(uipTools, parentPage, isOptional) {
            Label.Reference = "STR_Geometry";

            tankPreset = TankViewPresetsType.PipeWidthDepthHeight;
            tankPresetLabel = ResourceManager.FindString("STR_MoreOptions");

            SwitchTankPresetCommand = new RelayCommand<string>(p => ExecuteSwitchTankPresetCommand());
        }

        public override string Name {
            get {
                return "Geometry";
            }
        }

        public ICommand SwitchTankPresetCommand { get; }

        public string TankPresetLabel {
            get { return tankPresetLabel; }
            set { Set(nameof(TankPresetLabel), ref tankPresetLabel, value); }
        }

        public TankViewPresetsType TankPreset {
            get { return tankPreset; }
            set { Set(nameof(TankPreset), ref tankPreset, value); }
        }

        /// <summary>
        /// Set to 0 when a forced refresh begins and to 1 in either refresh callback; nothing else
        /// in this class reads it.
        /// </summary>
        public double TankHeightDisplayValueDelay {
            get { return tankHeightDisplayValueDelay; }
            set { Set(nameof(TankHeightDisplayValueDelay), ref tankHeightDisplayValueDelay, value); }
        }

        /// <summary>
        /// False from the start of a forced refresh until a refresh callback runs, then true.
        /// </summary>
        public bool CalculateTankHeight {
            get { return calculateTankHeight; }
            set { Set(nameof(CalculateTankHeight), ref calculateTankHeight, value); }
        }

        public DeviceControlAntennaType AntennaType {
            get { return antennaType; }
            set { Set(nameof(AntennaType), ref antennaType, value); }
        }

        public DeviceControlSealType SealType {
            get { return sealType; }
            set { Set(nameof(SealType), ref sealType, value); }
        }

        public IParameterViewModel ReferenceHeightParameter { get; set; }

        public IParameterViewModel ReferenceOffsetParameter { get; set; }

        public IParameterViewModel BottomOffsetParameter { get; set; }

        public IParameterViewModel PipeDiameterParameter { get; set; }

        /// <summary>
        /// Each non-null assignment adds a handler to the new instance, while null subscribes
        /// nothing. Dispose detaches the handler from the instance held at that time.
        /// </summary>
        public IParameterViewModel AntennaTypeParameter {
            get { return antennaTypeParameter; }
            internal set {
                antennaTypeParameter = value;
                if (antennaTypeParameter != null) {
                    antennaTypeParameter.PropertyChanged += AntennaTypeChanged;
                }
            }
        }

        public IParameterViewModel MountingTypeParameter { get; set; }

        public IParameterViewModel TankShapeParameter { get; set; }

        public IParameterViewModel TankTopShapeParameter { get; set; }

        public IParameterViewModel TankBottomShapeParameter { get; set; }

        public IParameterViewModel TankEndShapeParameter { get; set; }

        public IParameterViewModel TankShapeHeightParameter { get; set; }

        public IParameterViewModel TankShapeWidthParameter { get; set; }

        public IParameterViewModel TankShapeLengthParameter { get; set; }

        public IParameterViewModel TopShapeHeightParameter { get; set; }

        public IParameterViewModel BottomShapeHeightParameter { get; set; }

        public IParameterViewModel EndShapeLengthParameter { get; set; }

        /// <summary>
        /// May be null when the builder got no name; UpdateAntennaType passes null to the provider
        /// in that case.
        /// </summary>
        public IParameterViewModel AntennaExtensionLengthParameter {
            get { return antennaExtensionLengthParameter; }
            internal set {
                antennaExtensionLengthParameter = value;
                if (antennaExtensionLengthParameter != null) {
                    antennaExtensionLengthParameter.PropertyChanged += AntennaExtensionChanged;
                }
            }
        }

        public DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }

        /// <summary>
        /// Clears the delay and the calculation flag before handing off to the base, so both stay
        /// off until a refresh callback sets them to 1 and true again.
        /// </summary>
        public override bool ForceRefreshValues(Action operationCallback) {
            TankHeightDisplayValueDelay = 0;
            CalculateTankHeight = false;
            return base.ForceRefreshValues(operationCallback);
        }

        /// <summary>
        /// Re-resolves the label for the current preset: Height shows STR_FewerOptions and any
        /// other preset STR_MoreOptions, matching what ExecuteSwitchTankPresetCommand sets.
        /// </summary>
        public override void Translate() {
            TankPresetLabel = TankPreset == TankViewPresetsType.Height
                                  ? ResourceManager.FindString("STR_FewerOptions")
                                  : ResourceManager.FindString("STR_MoreOptions");
            base.Translate();
        }

        /// <summary>
        /// A second call returns at once. Handlers are detached only when disposing is true, but
        /// the flag is set either way, so later antenna notifications do nothing.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposed) {
                return;
            }
            if (disposing) {
                if (antennaTypeParameter != null) {
                    antennaTypeParameter.PropertyChanged -= AntennaTypeChanged;
                }
                if (antennaExtensionLengthParameter != null) {
                    antennaExtensionLengthParameter.PropertyChanged -= AntennaExtensionChanged;
                }
            }
            disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both callbacks set the delay to 1 and enable height calculation before the base callback
        /// runs.
        /// </summary>
        protected override void RefreshValuesCallback() {
            TankHeightDisplayValueDelay = 1;
            CalculateTankHeight = true;
            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback() {
            TankHeightDisplayValueDelay = 1;
            CalculateTankHeight = true;
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Flips between the two presets. Any preset other than PipeWidthDepthHeight, including
        /// Height, goes back to PipeWidthDepthHeight. For example, a first press moves
        /// PipeWidthDepthHeight to Height with label STR_FewerOptions, and a second press returns
        /// it with STR_MoreOptions.
        /// </summary>
        private void ExecuteSwitchTankPresetCommand() {
            if (TankPreset == TankViewPresetsType.PipeWidthDepthHeight) {
                TankPreset = TankViewPresetsType.Height;
                TankPresetLabel = ResourceManager.FindString("STR_FewerOptions");
            } else {
                TankPreset = TankViewPresetsType.PipeWidthDepthHeight;
                TankPresetLabel = ResourceManager.FindString("STR_MoreOptions");
            }
        }

        /// <summary>
        /// Notifications named DisplayValueText are skipped; any other property name triggers a
        /// recompute.
        /// </summary>
        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName != "DisplayValueText") {
                UpdateAntennaType();
            }
        }

        /// <summary>
        /// Skips ValidatedDisplayValueConverted notifications; any other property name on the
        /// extension parameter triggers a recompute.
        /// </summary>
        private void AntennaExtensionChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName != "ValidatedDisplayValueConverted") {
                UpdateAntennaType();
            }
        }

        /// <summary>
        /// Both types come from the antenna type display value and the validated extension length,
        /// or null when no extension parameter exists. DeviceControlInformationProvider must be set
        /// through SetDeviceControlInformation before any notification arrives, because it is
        /// called without a null check.
        /// </summary>
        private void UpdateAntennaType() {
            if (disposed) {
                return;
            }
            AntennaType = DeviceControlInformationProvider.ProvideAntennaType(AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            SealType = DeviceControlInformationProvider.ProvideSealType(AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
        }

        #region Fields

        private IParameterViewModel antennaTypeParameter;
        private IParameterViewModel antennaExtensionLengthParameter;

        private string tankPresetLabel;
        private TankViewPresetsType tankPreset;

        private double tankHeightDisplayValueDelay;
        private bool calculateTankHeight;

        private DeviceControlAntennaType antennaType;
        private DeviceControlSealType sealType;

        /// <summary>
        /// Set once by Dispose and checked by UpdateAntennaType.
        /// </summary>
        private bool disposed;

        #endregion
    }

    /// <summary>
    /// Every parameter goes through the private AddParameter below, which takes no handling
    /// argument. The constructor seeds every Parts flag as false, so only the steps called end up
    /// true.
    /// </summary>
    public class GsGeometryViewModelBuilder : PageBuilder<GsGeometryViewModel> {
        public GsGeometryViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional) {
            Parts["SetReferenceParameters"] = false;
            Parts["SetEndShapeParameters"] = false;
            Parts["SetHeightParameters"] = false;
            Parts["SetSizingParameters"] = false;
            Parts["SetShapeParameters"] = false;
            Parts["SetBottomOffset"] = false;
            Parts["SetAntennaParameters"] = false;
            Parts["SetDeviceControlInformation"] = false;

            Product = new GsGeometryViewModel(uipTools, parentPage, isOptional);
        }

        public GsGeometryViewModelBuilder SetReferenceParameters(string referenceHeightParameter, string referenceOffsetParameter) {
            Product.ReferenceHeightParameter = AddParameter(referenceHeightParameter);
            Product.ReferenceOffsetParameter = AddParameter(referenceOffsetParameter);

            Parts["SetReferenceParameters"] = true;

            return this;
        }

        public GsGeometryViewModelBuilder SetEndShapeParameters(string endShapeParameter, string endShapeLengthParameter) {
            Product.TankEndShapeParameter = AddParameter(endShapeParameter);
            Product.EndShapeLengthParameter = AddParameter(endShapeLengthParameter);

            Parts["SetEndShapeParameters"] = true;

            return this;
        }

        public GsGeometryViewModelBuilder SetHeightParameters(string shapeHeightParameter, string topShapeHeightParameter, string bottomShapeHeightParameter) {
            Product.TankShapeHeightParameter = AddParameter(shapeHeightParameter);
            Product.TopShapeHeightParameter = AddParameter(topShapeHeightParameter);
            Product.BottomShapeHeightParameter = AddParameter(bottomShapeHeightParameter);

            Parts["SetHeightParameters"] = true;

            return this;
        }

        public GsGeometryViewModelBuilder SetSizingParameters(string pipeDiameterParameter, string shapeWidthParameter, string shapeLengthParameter) {
            Product.PipeDiameterParameter = AddParameter(pipeDiameterParameter);
            Product.TankShapeWidthParameter = AddParameter(shapeWidthParameter);
            Product.TankShapeLengthParameter = AddParameter(shapeLengthParameter);

            Parts["SetSizingParameters"] = true;

            return this;
        }

        public GsGeometryViewModelBuilder SetShapeParameters(string tankShapeParameter, string topShapeParameter, string bottomShapeParameter) {
            Product.TankShapeParameter = AddParameter(tankShapeParameter);
            Product.TankTopShapeParameter = AddParameter(topShapeParameter);
            Product.TankBottomShapeParameter = AddParameter(bottomShapeParameter);

            Parts["SetShapeParameters"] = true;

            return this;
        }

        public GsGeometryViewModelBuilder SetBottomOffset(string bottomOffsetParameter) {
            Product.BottomOffsetParameter = AddParameter(bottomOffsetParameter);

            Parts["SetBottomOffset"] = true;

            return this;
        }

        public GsGeometryViewModelBuilder SetAntennaParameters(string antennaTypeParameter, string antennaExtensionLengthParameter, string mountingTypeParameter) {
            Product.AntennaTypeParameter = AddParameter(antennaTypeParameter);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtensionLengthParameter);
            Product.MountingTypeParameter = AddParameter(mountingTypeParameter);

            Parts["SetAntennaParameters"] = true;

            return this;
        }

        public GsGeometryViewModelBuilder SetDeviceControlInformation(DeviceControlTransmitterHeadType transmitterHeadType, IDeviceControlInformationProvider deviceControlInfarmationProvider) {
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;

            Parts["SetDeviceControlInformation"] = true;

            return this;
        }

        /// <summary>
        /// A null name yields null. If the parent page is a DevicePageBase whose collection has a
        /// non-null entry under this name, that parent's parameter object is passed to this page's
        /// AddParameter. Otherwise the parameter is added by name alone. For example, a name
        /// present in the parent with a null entry falls through to the by-name add. Either way,
        /// the result is read back from this page's collection by name.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName) {
            if (parameterName == null) {
                return null;
            }
            var found = false;

            if (Product.ParentPage != null) {
                var pageBase = Product.ParentPage as DevicePageBase;
                if (pageBase != null && pageBase.Parameters.Parameters.ContainsKey(parameterName)) {
                    var parameter = pageBase.Parameters.Parameters[parameterName];
                    if (parameter != null) {
                        Product.Parameters.AddParameter(parameter);
                        found = true;
                    }
                }
            }

            if (found == false) {
                Product.Parameters.AddParameter(parameterName);
            }
            return Product.Parameters[parameterName];
        }
    }
}
