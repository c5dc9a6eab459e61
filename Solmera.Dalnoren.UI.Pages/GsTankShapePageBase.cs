/*
 * Shared base for the tank shape wizard pages. Each derived page supplies a
 * SelectableButtonsGroup, a converter and one shape parameter as CurrentTankShape. The
 * SelectButton command writes the chosen button value into that parameter, and the refresh
 * callbacks convert the parameter back to reselect the button. The builder injects the other tank,
 * type and antenna parameters. When the antenna type and extension length parameters change,
 * DeviceControlInformationProvider recomputes AntennaType and SealType; Dispose detaches those
 * handlers, and the disposed flag stops late notifications from recomputing.
 */
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using System;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;

namespace Solmera.Dalnoren.UI.Pages
{
    public abstract class GsTankShapePageBase : WizardPageBase
    {
        private IParameterViewModel antennaTypeParameter;

        private IParameterViewModel antennaExtensionLengthParameter;

        private DeviceControlAntennaType antennaType;

        private DeviceControlSealType sealType;

        /// <summary>
        /// Set once Dispose has run; later Dispose calls then return early, and UpdateAntennaType
        /// does nothing.
        /// </summary>
        private bool disposed;

        protected GsTankShapePageBase(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            // The command receives the clicked button's integer value and passes it to
            // ExecuteSelectButton.
            SelectButton = new RelayCommand<int>(ExecuteSelectButton);
        }

        public DeviceControlAntennaType AntennaType
        {
            get
            {
                return antennaType;
            }

            set
            {
                Set(nameof(AntennaType), ref antennaType, value);
            }
        }

        public DeviceControlSealType SealType
        {
            get
            {
                return sealType;
            }

            set
            {
                Set(nameof(SealType), ref sealType, value);
            }
        }

        public DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }

        public ICommand SelectButton { get; }

        /// <summary>
        /// Derived pages must assign this before Translate or any refresh, because both dereference
        /// it without a null check.
        /// </summary>
        public SelectableButtonsGroup Buttons { get; protected set; }

        public LocalizedString SelectTankShapeLabel { get; protected set; }

        /// <summary>
        /// Parameter the buttons edit; each derived page points it at the shape parameter it owns
        /// when that parameter is assigned.
        /// </summary>
        public IParameterViewModel CurrentTankShape { get; protected set; }

        public IParameterViewModel ReferenceHeightParameter { get; internal set; }

        public IParameterViewModel TankShapeHeightParameter { get; internal set; }

        public IParameterViewModel TankShapeWidthParameter { get; internal set; }

        public IParameterViewModel BottomOffsetParameter { get; internal set; }

        public IParameterViewModel TopShapeHeightParameter { get; internal set; }

        public IParameterViewModel BottomShapeHeightParameter { get; internal set; }

        public IParameterViewModel EndShapeLengthParameter { get; internal set; }

        public virtual IParameterViewModel TankShapeParameter { get; internal set; }

        public virtual IParameterViewModel TankBottomShapeParameter { get; internal set; }

        public virtual IParameterViewModel TankTopShapeParameter { get; internal set; }

        public virtual IParameterViewModel TankEndShapeParameter { get; internal set; }

        public IParameterViewModel MountingTypeParameter { get; internal set; }

        public IParameterViewModel ProductTypeParameter { get; internal set; }

        public IParameterViewModel AntennaTypeParameter
        {
            get
            {
                return antennaTypeParameter;
            }

            // Assigning subscribes the page to the parameter's change notifications; Dispose
            // removes the subscription for the instance held at that time.
            internal set
            {
                antennaTypeParameter = value;

                if (antennaTypeParameter != null)
                {
                    antennaTypeParameter.PropertyChanged += AntennaTypeChanged;
                }
            }
        }

        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get
            {
                return antennaExtensionLengthParameter;
            }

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
        /// Converts CurrentTankShape.DisplayValue into the integer value of a button.
        /// </summary>
        public IValueConverter TankShapeConverter { get; protected set; }

        public override void Translate()
        {
            SelectTankShapeLabel.Translate();

            Buttons.Translate();

            base.Translate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Handlers are detached only on an explicit dispose; the flag is set either way, so
            // the base dispose runs once.
            if (disposing)
            {
                if (antennaTypeParameter != null)
                {
                    antennaTypeParameter.PropertyChanged -= AntennaTypeChanged;
                }

                if (antennaExtensionLengthParameter != null)
                {
                    antennaExtensionLengthParameter.PropertyChanged -= AntennaExtensionChanged;
                }
            }

            disposed = true;

            base.Dispose(disposing);
        }

        protected override void RefreshValuesCallback()
        {
            RefreshButtonSelection();
        }

        protected override void ForceRefreshValuesCallback()
        {
            RefreshButtonSelection();
        }

        private void RefreshButtonSelection()
        {
            // Keeps the highlighted button in step with the parameter when its value is refreshed
            // from outside the page.
            Buttons.Select((int)TankShapeConverter.Convert(CurrentTankShape.DisplayValue, null, null, null));
        }

        private void ExecuteSelectButton(int value)
        {
            // The button is highlighted first, then the value is written as text, e.g. 2 becomes
            // "2".
            Buttons.Select(value);
            CurrentTankShape.DisplayValue = value.ToString();
        }

        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every notification except DisplayValueText triggers a recompute.
            if (e.PropertyName != "DisplayValueText")
            {
                UpdateAntennaType();
            }
        }

        private void AntennaExtensionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every notification except ValidatedDisplayValueConverted triggers a recompute.
            if (e.PropertyName != "ValidatedDisplayValueConverted")
            {
                UpdateAntennaType();
            }
        }

        private void UpdateAntennaType()
        {
            // Requires DeviceControlInformationProvider and AntennaTypeParameter to be set. The
            // extension length is optional and is passed as null when absent, and both types are
            // derived from the same two inputs.
            if (!disposed)
            {
                AntennaType = DeviceControlInformationProvider.ProvideAntennaType(AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
                SealType = DeviceControlInformationProvider.ProvideSealType(AntennaTypeParameter.DisplayValue, AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            }
        }
    }
}
