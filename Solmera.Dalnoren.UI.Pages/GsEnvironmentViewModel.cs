/*
 * Builds a wizard page where the user picks a liquid or solid product type, and tracks antenna and
 * seal types derived from the antenna parameters. GsEnvironmentViewModelBuilder creates the view
 * model up front. Each of its fluent steps registers named device parameters in the product's
 * Parameters collection, stores them in the matching properties and sets its own flag in Parts.
 * The product type parameter and the selected button are kept in step both ways: loads and
 * refreshes read the parameter into the buttons, and a button press writes the choice back.
 * Antenna property changes recompute AntennaType and SealType through the injected provider, and
 * Dispose removes those subscriptions.
 */
namespace Solmera.Dalnoren.UI.Pages {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Threading;
    using System.ComponentModel;
    using Solmera.Dalnoren.Database.GARTAREX;
    using Solmera.Dalnoren.Database;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.Hart;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Pages.Converters;

    public class GsEnvironmentViewModel : WizardPageBase {

        /// <summary>
        /// Milliseconds that ApplyChangesSync blocks after writing parameters; 30000 ms is 30
        /// seconds.
        /// </summary>
        private const int MountingTypeApplyingTime = 30000;

        /// <summary>
        /// Offers two buttons whose values, 0 for liquid and 1 for solid, are what
        /// ExecuteSelectButton later writes into ProductTypeParameter as strings. SelectButton
        /// forwards the pressed button's int value to ExecuteSelectButton.
        /// </summary>
        internal GsEnvironmentViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional) : base(uipTools, parentPage, isOptional) {
            Label.Reference = "STR_ProductType";

            var productTypes = new List<SelectableButtonEntry> {
                new SelectableButtonEntry("STR_Liquid", 0, ResourceManager.FindString("IMG_IconEnvironmentLiquid")),
                new SelectableButtonEntry("STR_Solid", 1, ResourceManager.FindString("IMG_IconEnvironmentSolids"))
            };

            Buttons = new SelectableButtonsGroup(productTypes);
            SelectButton = new RelayCommand<int>(p => ExecuteSelectButton(p));
        }

        public override string Name {
            get {
                return "Environment";
            }
        }

        public IParameterViewModel ReferenceHeightParameter { get; internal set; }

        public IParameterViewModel TankHeightParameter { get; internal set; }

        public IParameterViewModel TankShapeWidthParameter { get; internal set; }

        public IParameterViewModel TopHeightParameter { get; internal set; }

        public IParameterViewModel BottomShapeHeightParameter { get; internal set; }

        public IParameterViewModel EndLengthParameter { get; internal set; }

        public IParameterViewModel TankBottomOffsetParameter { get; internal set; }

        public IParameterViewModel TankBottomShapeParameter { get; internal set; }

        public IParameterViewModel TankShapeParameter { get; internal set; }

        public IParameterViewModel TankTopShapeParameter { get; internal set; }

        public IParameterViewModel TankEndShapeParameter { get; internal set; }

        public IParameterViewModel MountingTypeParameter { get; internal set; }

        public IParameterViewModel ProductTypeParameter { get; internal set; }

        public string LiquidOptionName { get; internal set; }

        public string SolidOptionName { get; internal set; }

        /// <summary>
        /// Each non-null assignment adds a handler to the new instance, while a null assignment
        /// stores null and subscribes nothing. Dispose detaches the handler only from the instance
        /// held at that time.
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

        /// <summary>
        /// Stays null when the builder got no name for it; UpdateAntennaType then passes null to
        /// the provider through the null-conditional access.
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

        /// <summary>
        /// Written only by UpdateAntennaType in this class, through the base Set with the
        /// property's name; SealType below follows the same path.
        /// </summary>
        public DeviceControlAntennaType AntennaType {
            get { return antennaType; }
            set { Set(nameof(AntennaType), ref antennaType, value); }
        }

        public DeviceControlSealType SealType {
            get { return sealType; }
            set { Set(nameof(SealType), ref sealType, value); }
        }

        public DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }

        public SelectableButtonsGroup Buttons { get; }

        public ICommand SelectButton { get; }

        /// <summary>
        /// Button captions are translated before the base page translates the rest.
        /// </summary>
        public override void Translate() {
            Buttons.Translate();
            base.Translate();
        }

        /// <summary>
        /// Runs after base.Load, so the button selection is taken from the product type value that
        /// is present once loading has finished.
        /// </summary>
        public override void Load() {
            base.Load();
            RefreshButtonSelection();
        }

        /// <summary>
        /// The page is valid only when the device options named by LiquidOptionName and
        /// SolidOptionName are both true; if either is false, the check fails. Both names come from
        /// SetProductTypeOptions.
        /// </summary>
        protected override bool CheckValidity() {
            return ((Solmera.Dalnoren.Framework.UipTools) UipTools).Device.Options.GetBoolOption(LiquidOptionName) && ((Solmera.Dalnoren.Framework.UipTools) UipTools).Device.Options.GetBoolOption(SolidOptionName);
        }

        /// <summary>
        /// Re-syncs the buttons from the parameter before the base refresh handling continues; the
        /// forced variant below does the same.
        /// </summary>
        protected override void RefreshValuesCallback() {
            RefreshButtonSelection();
            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback() {
            RefreshButtonSelection();
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Applies parameter changes with false, then holds the calling thread for
        /// MountingTypeApplyingTime before unlocking communication. The disposed check comes after
        /// that wait, so a Dispose during those 30 seconds suppresses the callback. A null callback
        /// is skipped as well.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback) {
            Parameters.ApplyChanges(false);
            Thread.Sleep(MountingTypeApplyingTime);
            UnlockCommunication();
            if (!disposed && operationCallback != null) {
                operationCallback();
            }
        }

        /// <summary>
        /// A second call returns at once. Handlers are detached only when disposing is true, but
        /// the flag is set either way, so UpdateAntennaType and ApplyChangesSync stop acting after
        /// any dispose.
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
        /// Maps the parameter's current display value through TankProductTypeConverter and routes
        /// the result through ExecuteSelectButton, which both highlights the button and writes the
        /// value back. The cast requires the converter to return a boxed int. For example, a result
        /// of 1 selects the solid button and sets DisplayValue to "1".
        /// </summary>
        private void RefreshButtonSelection() {
            var converter = new TankProductTypeConverter();
            ExecuteSelectButton((int) converter.Convert(ProductTypeParameter.DisplayValue, null, null, null));
        }

        /// <summary>
        /// Shared by button presses and refreshes. The int is stored as its decimal string, so 0
        /// becomes "0".
        /// </summary>
        private void ExecuteSelectButton(int value) {
            Buttons.Select(value);
            ProductTypeParameter.DisplayValue = value.ToString();
        }

        /// <summary>
        /// Notifications named DisplayValueText are skipped; any other property name on the antenna
        /// type parameter triggers a recompute.
        /// </summary>
        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName != "DisplayValueText") {
                UpdateAntennaType();
            }
        }

        /// <summary>
        /// Skips ValidatedDisplayValueConverted notifications; any other property name on the
        /// extension length parameter triggers a recompute.
        /// </summary>
        private void AntennaExtensionChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName != "ValidatedDisplayValueConverted") {
                UpdateAntennaType();
            }
        }

        /// <summary>
        /// Both types are asked of the provider from the same pair of inputs: the antenna type
        /// display value, and the validated extension length or null when no extension parameter
        /// exists. DeviceControlInformationProvider must already be set through
        /// SetDeviceControlInformation when an antenna notification arrives, because it is called
        /// without a null check.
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

        private DeviceControlAntennaType antennaType;
        private DeviceControlSealType sealType;

        /// <summary>
        /// Set once by Dispose and checked by UpdateAntennaType and ApplyChangesSync.
        /// </summary>
        private bool disposed;

        #endregion
    }

    /// <summary>
    /// Each step returns this so calls chain. The constructor seeds every Parts flag as false, so
    /// only the steps actually called end up true.
    /// </summary>
    public class GsEnvironmentViewModelBuilder : PageBuilder<GsEnvironmentViewModel> {
        public GsEnvironmentViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional) {
            Parts["ReferencePosition"] = false;
            Parts["SetHeightParameters"] = false;
            Parts["SetTankShapeSizeParameters"] = false;
            Parts["SetBottomParameters"] = false;
            Parts["TankShape"] = false;
            Parts["SetTypeParameters"] = false;
            Parts["Antenna"] = false;
            Parts["SetDeviceControlInformation"] = false;
            Parts["SetProductTypeOptions"] = false;

            // The product exists from the start, so the steps can fill it in any order.
            Product = new GsEnvironmentViewModel(uipTools, parentPage, isOptional);
        }

        public GsEnvironmentViewModelBuilder ReferencePosition(string referenceHeight) {
            Product.ReferenceHeightParameter = AddParameter(referenceHeight, ParameterHandling.Static);

            Parts["ReferencePosition"] = true;

            return this;
        }

        public GsEnvironmentViewModelBuilder SetHeightParameters(string tankShapeHeightParameter, string topShapeHeightParameter) {
            Product.TankHeightParameter = AddParameter(tankShapeHeightParameter, ParameterHandling.Static);
            Product.TopHeightParameter = AddParameter(topShapeHeightParameter, ParameterHandling.Static);

            Parts["SetHeightParameters"] = true;

            return this;
        }

        public GsEnvironmentViewModelBuilder SetTankShapeSizeParameters(string shapeWidthParameter, string endShapeLengthParameter) {
            Product.TankShapeWidthParameter = AddParameter(shapeWidthParameter, ParameterHandling.Static);
            Product.EndLengthParameter = AddParameter(endShapeLengthParameter, ParameterHandling.Static);

            Parts["SetTankShapeSizeParameters"] = true;

            return this;
        }

        public GsEnvironmentViewModelBuilder SetBottomParameters(string bottomOffsetParameter, string bottomShapeParameter, string bottomShapeHeightParameter) {
            Product.TankBottomOffsetParameter = AddParameter(bottomOffsetParameter, ParameterHandling.Static);
            Product.TankBottomShapeParameter = AddParameter(bottomShapeParameter, ParameterHandling.Static);
            Product.BottomShapeHeightParameter = AddParameter(bottomShapeHeightParameter, ParameterHandling.Static);

            Parts["SetBottomParameters"] = true;

            return this;
        }

        public GsEnvironmentViewModelBuilder TankShape(string tankShape, string topShape, string endShape) {
            Product.TankShapeParameter = AddParameter(tankShape, ParameterHandling.Static);
            Product.TankTopShapeParameter = AddParameter(topShape, ParameterHandling.Static);
            Product.TankEndShapeParameter = AddParameter(endShape, ParameterHandling.Static);

            Parts["TankShape"] = true;

            return this;
        }

        /// <summary>
        /// Only the product type uses StaticAndWriteObserver; every other parameter in this builder
        /// is added as Static.
        /// </summary>
        public GsEnvironmentViewModelBuilder SetTypeParameters(string mountingTypeParameter, string productTypeParameter) {
            Product.MountingTypeParameter = AddParameter(mountingTypeParameter, ParameterHandling.Static);
            Product.ProductTypeParameter = AddParameter(productTypeParameter, ParameterHandling.StaticAndWriteObserver);

            Parts["SetTypeParameters"] = true;

            return this;
        }

        public GsEnvironmentViewModelBuilder Antenna(string antennaType, string antennaExtensionLength) {
            Product.AntennaTypeParameter = AddParameter(antennaType, ParameterHandling.Static);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtensionLength, ParameterHandling.Static);

            Parts["Antenna"] = true;

            return this;
        }

        public GsEnvironmentViewModelBuilder SetDeviceControlInformation(DeviceControlTransmitterHeadType transmitterHeadType, IDeviceControlInformationProvider deviceControlInfarmationProvider) {
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;

            Parts["SetDeviceControlInformation"] = true;

            return this;
        }

        /// <summary>
        /// Stores the option names that CheckValidity reads from the device.
        /// </summary>
        public GsEnvironmentViewModelBuilder SetProductTypeOptions(string liquidOptionName, string solidOptionName) {
            Product.LiquidOptionName = liquidOptionName;
            Product.SolidOptionName = solidOptionName;

            Parts["SetProductTypeOptions"] = true;

            return this;
        }

        /// <summary>
        /// A null name skips registration and returns null, which leaves the target property null.
        /// Otherwise the parameter is registered with the given handling and fetched back by name
        /// from the product's collection.
        /// </summary>
        protected IParameterViewModel AddParameter(string name, ParameterHandling handling = ParameterHandling.StaticAndWriteObserver) {
            if (name == null) {
                return null;
            }
            Product.Parameters.AddParameter(name, handling);
            return Product.Parameters[name];
        }
    }
}
