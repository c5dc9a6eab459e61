using System;
using System.Linq;
using System.ComponentModel;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// ViewModel for <see cref="LevelSetupEnvironmentView"/>.
    /// </summary>
    public class LevelSetupEnvironmentViewModel : DevicePageBase
    {
        private bool isUnsupportedMessageShown;
        private bool isProcessConditionsVisible;
        private bool disposed;
        private bool isCleaningVisible;
        private bool isProductTypeVisible;

        private IParameterViewModel productTypeParameter;
        private IParameterViewModel productRangeParameter;

        /// <summary>
        /// ViewModel for <see cref="LevelSetupEnvironmentView"/>.
        /// </summary>
        /// <param name="uipTools"></param>
        /// <param name="parentPage"></param>
        internal LevelSetupEnvironmentViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Resource key for the page label; Name below is a fixed identifier and is not
            // localized.
            Label.Reference = "STR_Environment";
        }

        #region IPage implementation

        /// <summary>
        /// Page name
        /// </summary>
        public override string Name
        {
            get { return "Environment"; }
        }
        #endregion

        private IParameterViewModel antennaTypeParameter;
        private IParameterViewModel antennaExtensionLengthParameter;

        private Controls.DeviceControlAntennaType antennaType;
        private Controls.DeviceControlSealType sealType;

        /// <summary>
        /// Antenna type.
        /// </summary>
        public Controls.DeviceControlAntennaType AntennaType
        {
            get { return antennaType; }
            // The literal must match the property name, so renaming the property means renaming
            // this string too.
            set { Set("AntennaType", ref antennaType, value); }
        }

        /// <summary>
        /// Seal type.
        /// </summary>
        public Controls.DeviceControlSealType SealType
        {
            get { return sealType; }
            set { Set("SealType", ref sealType, value); }
        }

        /// <summary>
        /// Transmitter head type.
        /// </summary>
        public Controls.DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        /// <summary>
        /// Device control information provider.
        /// </summary>
        public Controls.IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }

        /// <summary>
        /// True if unsupported message is visible, false otherwise.
        /// </summary>
        public bool IsUnsupportedMessageShown
        {
            get { return isUnsupportedMessageShown; }
            // Only ProductTypeChanged writes this; it is true only while product type is visible
            // and the matching option is off.
            private set { Set("IsUnsupportedMessageShown", ref isUnsupportedMessageShown, value); }
        }

        /// <summary>
        /// True if process conditions are visible, false otherwise.
        /// </summary>
        public bool IsProcessConditionsVisible
        {
            get { return isProcessConditionsVisible; }
            set { Set("IsProcessConditionsVisible", ref isProcessConditionsVisible, value); }
        }

        /// <summary>
        ///  True if cleaning parameter is visible, false otherwise.
        /// </summary>
        public bool IsCleaningVisible
        {
            get { return isCleaningVisible; }
            set { Set("IsCleaningVisible", ref isCleaningVisible, value); }
        }

        /// <summary>
        /// True if product type parameter is visible, false otherwise.
        /// </summary>
        public bool IsProductTypeVisible
        {
            get { return isProductTypeVisible; }
            set { Set("IsProductTypeVisible", ref isProductTypeVisible, value); }
        }

        /// <summary>
        /// Product type parameter instance.
        /// </summary>
        public IParameterViewModel ProductTypeParameter
        {
            get { return productTypeParameter; }
            // Subscribes only when the instance changes, so assigning the same parameter twice
            // does not add a second handler.
            internal set
            {
                if (productTypeParameter != value)
                {
                    productTypeParameter = value;
                    ProductTypeParameter.PropertyChanged += ProductTypeChanged;
                }
            }
        }

        /// <summary>
        /// Tank environment parameter instance.
        /// </summary>
        public IParameterViewModel TankEnvironmentParameter { get; internal set; }

        /// <summary>
        /// Max level rate parameter instance.
        /// </summary>
        public IParameterViewModel MaxLevelRateParameter { get; internal set; }

        /// <summary>
        /// Product range parameter instance.
        /// </summary>
        public IParameterViewModel ProductRangeParameter
        {
            get { return productRangeParameter; }
            internal set
            {
                productRangeParameter = value;
                // Requires ValidationInfo to be a ValueWithItemsParameterValidation of uint; any
                // other type makes this cast throw InvalidCastException.
                var numericValidationInfo = (Framework.ValueWithItemsParameterValidation<uint>)value.ValidationInfo;
                if (numericValidationInfo.Items.Any())
                {
                    // Relabels the first entry as "STR_Default" but keeps its value; an empty item
                    // list is left unchanged.
                    numericValidationInfo.Items[0] = new LocalizedEnumeratedParameterEntry(numericValidationInfo.Items[0].Value, "STR_Default");
                }
            }
        }

        /// <summary>
        /// Reference height parameter instance.
        /// </summary>
        public IParameterViewModel ReferenceHeightParameter { get; internal set; }

        /// <summary>
        /// Shape height parameter instance.
        /// </summary>
        public IParameterViewModel ShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Shape width parameter instance.
        /// </summary>
        public IParameterViewModel ShapeWidthParameter { get; internal set; }

        /// <summary>
        /// Bottom offset parameter instance.
        /// </summary>
        public IParameterViewModel BottomOffsetParameter { get; internal set; }

        /// <summary>
        /// Top shape height parameter instance.
        /// </summary>
        public IParameterViewModel TopShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Bottom shape height parameter instance.
        /// </summary>
        public IParameterViewModel BottomShapeHeightParameter { get; internal set; }

        /// <summary>
        /// End shape length parameter instance.
        /// </summary>
        public IParameterViewModel EndShapeLengthParameter { get; internal set; }

        /// <summary>
        /// Tank shape parameter instance.
        /// </summary>
        public IParameterViewModel TankShapeParameter { get; internal set; }

        /// <summary>
        /// Tank bottom shape parameter instance.
        /// </summary>
        public IParameterViewModel TankBottomShapeParameter { get; internal set; }

        /// <summary>
        /// Tank top shape parameter instance.
        /// </summary>
        public IParameterViewModel TankTopShapeParameter { get; internal set; }

        /// <summary>
        /// Tank end shape parameter instance.
        /// </summary>
        public IParameterViewModel TankEndShapeParameter { get; internal set; }

        /// <summary>
        /// Mounting type parameter instance.
        /// </summary>
        public IParameterViewModel MountingTypeParameter { get; internal set; }

        /// <summary>
        /// Antenna type parameter instance.
        /// </summary>
        public IParameterViewModel AntennaTypeParameter
        {
            get { return antennaTypeParameter; }
            internal set
            {
                antennaTypeParameter = value;
                // Null is allowed here because the builder returns null for an omitted parameter
                // name.
                if (antennaTypeParameter != null)
                {
                    antennaTypeParameter.PropertyChanged += AntennaTypeChanged;
                }
            }
        }

        /// <summary>
        /// Antenna extension length parameter instance.
        /// </summary>
        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get { return antennaExtensionLengthParameter; }
            internal set
            {
                antennaExtensionLengthParameter = value;
                if (antennaExtensionLengthParameter != null)
                {
                    antennaExtensionLengthParameter.PropertyChanged += AntennaExtensionChanged;
                }
            }
        }

        /// <summary>
        /// Dispose managed and unmanaged data in this instance.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first.
            if (disposed) return;

            if (disposing && ProductTypeParameter != null)
            {
                ProductTypeParameter.PropertyChanged -= ProductTypeChanged;
            }
            // Antenna handlers are detached whether or not disposing is true.
            if (antennaTypeParameter != null)
            {
                antennaTypeParameter.PropertyChanged -= AntennaTypeChanged;
            }
            if (antennaExtensionLengthParameter != null)
            {
                antennaExtensionLengthParameter.PropertyChanged -= AntennaExtensionChanged;
            }
            // Set before base.Dispose so that UpdateAntennaType ignores events that still arrive
            // during or after disposal.
            disposed = true;

            base.Dispose(disposing);
        }

        private void ProductTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to DisplayValue changes; senders that are not
            // EnumeratedParameterViewModel are ignored.
            if (e.PropertyName != nameof(ParameterViewModelBase.DisplayValue)) return;
            var parameter = sender as EnumeratedParameterViewModel;

            if (parameter != null)
            {
                // Any value other than "0" or "1" leaves both flags as they were.
                switch (parameter.DisplayValue)
                {
                    case "0": //Liquid
                        // IsProductTypeVisible is read at event time, so changing visibility later
                        // does not recompute this flag.
                        IsUnsupportedMessageShown = !UipTools.Device.Options.GetBoolOption("IsOptionLiquidEnabled") && IsProductTypeVisible;
                        IsProcessConditionsVisible = true;
                        break;
                    case "1": //Solid
                        IsUnsupportedMessageShown = !UipTools.Device.Options.GetBoolOption("IsOptionSolidEnabled") && IsProductTypeVisible;
                        IsProcessConditionsVisible = false;
                        break;
                }
            }
        }

        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change except DisplayValueText triggers an update.
            if (e.PropertyName != "DisplayValueText")
            {
                UpdateAntennaType();
            }
        }

        private void AntennaExtensionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change except ValidatedDisplayValueConverted triggers an update.
            if (e.PropertyName != "ValidatedDisplayValueConverted")
            {
                UpdateAntennaType();
            }
        }

        private void UpdateAntennaType()
        {
            if (!disposed)
            {
                // Needs DeviceControlInformationProvider and AntennaTypeParameter to be set; the
                // extension length may be null and is then passed on as null.
                AntennaType = DeviceControlInformationProvider.ProvideAntennaType(AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
                // Both types come from the same two inputs, so they stay consistent after each
                // update.
                SealType = DeviceControlInformationProvider.ProvideSealType(AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            }
        }
    }
}
