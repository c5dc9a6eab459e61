using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// ViewModel for <see cref="LevelSetupGeometryView"/>.
    /// </summary>
    public class LevelSetupGeometryViewModel : DevicePageBase
    {
        private double tankHeightDisplayValueDelay;
        private bool calculateTankHeight;
        private bool isMountingTypeVisible;
        private IParameterViewModel antennaTypeParameter;
        private IParameterViewModel antennaExtensionLengthParameter;

        private Controls.DeviceControlAntennaType antennaType;
        private Controls.DeviceControlSealType sealType;

        private bool disposed;
        private IParameterViewModel tankShapeParameter;

        /// <summary>
        /// ViewModel for <see cref="LevelSetupGeometryView"/>.
        /// </summary>
        /// <param name="uipTools"></param>
        /// <param name="parentPage"></param>
        internal LevelSetupGeometryViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Geometry";
        }

        /// <summary>
        /// Page name
        /// </summary>
        public override string Name => "Geometry";

        /// <summary>
        /// Antenna type.
        /// </summary>
        public Controls.DeviceControlAntennaType AntennaType
        {
            get => antennaType;
            set => Set("AntennaType", ref antennaType, value);
        }

        /// <summary>
        /// Seal type.
        /// </summary>
        public Controls.DeviceControlSealType SealType
        {
            get => sealType;
            set => Set("SealType", ref sealType, value);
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
        /// Delay applied to the tank height display value.
        /// </summary>
        public double TankHeightDisplayValueDelay
        {
            get => tankHeightDisplayValueDelay;
            set => Set("TankHeightDisplayValueDelay", ref tankHeightDisplayValueDelay, value);
        }

        /// <summary>
        /// True if tank height should be calculated, false otherwise
        /// </summary>
        public bool CalculateTankHeight
        {
            get { return calculateTankHeight; }
            set { Set("CalculateTankHeight", ref calculateTankHeight, value); }
        }

        /// <summary>
        /// True if mounting type parameter is visible, false otherwise.
        /// </summary>
        public bool IsMountingTypeVisible
        {
            get { return isMountingTypeVisible; }
            set { Set("IsMountingTypeVisible", ref isMountingTypeVisible, value); }
        }

        /// <summary>
        /// Mounting type parameter instance.
        /// </summary>
        public IParameterViewModel MountingTypeParameter { get; internal set; }

        /// <summary>
        /// Pipe diameter parameter instance.
        /// </summary>
        public IParameterViewModel PipeDiameterParameter { get; internal set; }

        /// <summary>
        /// Sip configuration parameter instance.
        /// </summary>
        public IParameterViewModel SipConfigParameter { get; internal set; }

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
        /// Tank top shape height parameter instance.
        /// </summary>
        public IParameterViewModel TopShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Tank bottom shape height parameter instance.
        /// </summary>
        public IParameterViewModel BottomShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Tank end shape length parameter instance.
        /// </summary>
        public IParameterViewModel EndShapeLengthParameter { get; internal set; }

        /// <summary>
        /// Reference offset parameter instance.
        /// </summary>
        public IParameterViewModel ReferenceOffsetParameter { get; internal set; }

        /// <summary>
        /// Tank shape parameter instance.
        /// </summary>
        public IParameterViewModel TankShapeParameter
        {
            get => tankShapeParameter;
            internal set
            {
                // Only a new instance gets a handler, so assigning the same instance again adds no
                // second TankShapeChanged subscription.
                if (tankShapeParameter != value)
                {
                    tankShapeParameter = value;
                    // The setter expects a non-null value, as it subscribes without checking; from
                    // here on each DisplayValue change of the tank shape re-runs UpdateControls.
                    tankShapeParameter.PropertyChanged += TankShapeChanged;
                }
            }
        }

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
        /// Tank shape length parameter instance.
        /// </summary>
        public IParameterViewModel TankShapeLengthParameter { get; internal set; }

        /// <summary>
        /// Antenna type parameter instance.
        /// </summary>
        public IParameterViewModel AntennaTypeParameter
        {
            get => antennaTypeParameter;
            internal set
            {
                antennaTypeParameter = value;
                // Null is accepted; no handler is attached then, and this parameter never triggers
                // UpdateAntennaType.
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
            get => antennaExtensionLengthParameter;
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
        /// Triggers a force object update operation.
        /// Forces UI elements to reload their data.
        /// </summary>
        /// <param name="operationCallback">Operation callback which is called when operation is finished.</param>
        /// <returns>True if operation could be started, false otherwise.</returns>
        public override bool ForceRefreshValues(Action operationCallback)
        {
            // Tank height calculation stays off while the forced refresh runs; the refresh
            // callbacks below set the delay back to 1 and the flag back to true.
            TankHeightDisplayValueDelay = 0;
            CalculateTankHeight = false;
            return base.ForceRefreshValues(operationCallback);
        }

        /// <summary>
        /// Retranslate texts of all items.
        /// </summary>
        public override void Translate()
        {
            ((ParameterViewModelBase)MountingTypeParameter)?.RaisePropertyChanged("DisplayValue");
            // The cast requires a ParameterViewModelBase; a null parameter is skipped by the
            // null-conditional call.
            base.Translate();
        }

        /// <summary>
        /// Rebuilds the bottom shape choices for tank shape "0" or "3". Any other tank shape leaves
        /// the items unchanged and raises nothing.
        /// </summary>
        internal void UpdateControls()
        {
            var tankBottomShapeChanged = false;
            var tankTopShapeChanged = false;
            var tankEndShapeChanged = false;

            var items = new List<Framework.ParameterValidationEntry<uint>>();
            // Tank shape "0" offers bottom shapes 0 to 3.
            if (TankShapeParameter.DisplayValue == "0")
            {
                items.Add(new LocalizedEnumeratedParameterEntry(0, "Dome"));
                items.Add(new LocalizedEnumeratedParameterEntry(1, "Flat"));
                items.Add(new LocalizedEnumeratedParameterEntry(2, "Conical"));
                items.Add(new LocalizedEnumeratedParameterEntry(3, "Flat_Inclined"));
                ((Framework.ValueWithItemsParameterValidation<uint>)TankBottomShapeParameter.ValidationInfo).Items = items;

                tankBottomShapeChanged = true;
            }
            else if (TankShapeParameter.DisplayValue == "3")
            {
                // Tank shape "3" offers no value 0, and value 2 is labelled "Pyramid" instead of
                // "Conical".
                items.Add(new LocalizedEnumeratedParameterEntry(1, "Flat"));
                items.Add(new LocalizedEnumeratedParameterEntry(2, "Pyramid"));
                items.Add(new LocalizedEnumeratedParameterEntry(3, "Flat_Inclined"));
                ((Framework.ValueWithItemsParameterValidation<uint>)TankBottomShapeParameter.ValidationInfo).Items = items;

                tankBottomShapeChanged = true;

                // The top shape is forced to "1" only once the parameter holds a device value. The
                // flag then skips the explicit top shape notification below.
                if (!TankTopShapeParameter.DisplayValue.Equals("1") && TankTopShapeParameter.DeviceValue != null)
                {
                    TankTopShapeParameter.DisplayValue = "1";
                    tankTopShapeChanged = true;
                }
                // A bottom shape of "0" is not in the new list, so it is moved to "1". This sets
                // tankEndShapeChanged, which controls the bottom shape notification below.
                if (TankBottomShapeParameter.DisplayValue.Equals("0") && TankBottomShapeParameter.DeviceValue != null)
                {
                    TankBottomShapeParameter.DisplayValue = "1";
                    tankEndShapeChanged = true;
                }
            }

            // The item list changed but the value was not reassigned, so DisplayValue is raised to
            // make the view show the value against the new list.
            if (tankBottomShapeChanged && !tankTopShapeChanged)
            {
                ((ParameterViewModelBase)TankTopShapeParameter).RaisePropertyChanged(nameof(ParameterViewModelBase.DisplayValue));
            }
            if (tankBottomShapeChanged && !tankEndShapeChanged)
            {
                ((ParameterViewModelBase)TankBottomShapeParameter).RaisePropertyChanged(nameof(ParameterViewModelBase.DisplayValue));
            }
        }

        /// <summary>
        /// Enables tank height calculation before the base callback is called.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // This reverses ForceRefreshValues, so the tank height is calculated again once values
            // have arrived, with delay 1.
            TankHeightDisplayValueDelay = 1;
            CalculateTankHeight = true;
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Enables tank height calculation before the base callback is called.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            TankHeightDisplayValueDelay = 1;
            CalculateTankHeight = true;
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Dispose managed and unmanaged data in this instance.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return here, so handlers are removed only once.
            if (disposed) return;

            // The tank shape handler is removed only when disposing is true. The antenna handlers
            // are removed in both cases.
            if (disposing && TankShapeParameter != null)
            {
                TankShapeParameter.PropertyChanged -= TankShapeChanged;
            }
            if (antennaTypeParameter != null)
            {
                antennaTypeParameter.PropertyChanged -= AntennaTypeChanged;
            }
            if (antennaExtensionLengthParameter != null)
            {
                antennaExtensionLengthParameter.PropertyChanged -= AntennaExtensionChanged;
            }
            // Set before base.Dispose, so UpdateAntennaType ignores antenna events that arrive
            // from now on.
            disposed = true;

            base.Dispose(disposing);
        }

        private void TankShapeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayValue changes rebuild the lists. UpdateControls raises DisplayValue on
            // the top and bottom shapes, never on the tank shape, so it does not re-enter itself.
            if (e.PropertyName != nameof(EnumeratedParameterViewModel.DisplayValue)) return;
            UpdateControls();
        }

        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change other than DisplayValueText recomputes both antenna type and
            // seal type.
            if (e.PropertyName != "DisplayValueText")
            {
                UpdateAntennaType();
            }
        }

        private void AntennaExtensionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ValidatedDisplayValueConverted")
            {
                UpdateAntennaType();
            }
        }

        private void UpdateAntennaType()
        {
            if (!disposed)
            {
                // DeviceControlInformationProvider and AntennaTypeParameter must be set before
                // antenna events arrive. A missing extension length passes null to the provider.
                AntennaType = DeviceControlInformationProvider.ProvideAntennaType(AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
                SealType = DeviceControlInformationProvider.ProvideSealType(AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            }
        }
    }
}
