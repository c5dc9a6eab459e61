// <summary>
// Implementation specific to the Set measurement range wizard page.
// </summary>
namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Threading;
    using System.Windows;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;

    /// <summary>
    /// Implementation specific to the Set measurement range wizard page.
    /// </summary>
    public class GsMeasurementRangeViewModel : WizardPageBase
    {
        /// <summary>
        /// The change that must occur for the upper range value to be considered a default value.
        /// </summary>
        private const double DefaultUpperRangeValueDelta = 0.00011;

        /// <summary>
        /// Backup of the primary variable constant unit.
        /// </summary>
        private string savedPvConstantUnit;

        /// <summary>
        /// Backup of the primary variable device unit.
        /// </summary>
        private IParameter savedPvDeviceUnit;

        /// <summary>
        /// Indicated whether this view model has been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Indicates if the upper range value is a default value.
        /// </summary>
        private bool isDefaultUpperRangeValue;

        /// <summary>
        /// The text to display as header.
        /// </summary>
        private string headerText;

        /// <summary>
        /// The primary variable assignment.
        /// </summary>
        private uint pvAssignment;

        /// <summary>
        /// The upper range value label.
        /// </summary>
        private string upperRangeValueLabel;

        /// <summary>
        /// The lower range value label.
        /// </summary>
        private string lowerRangeValueLabel;

        /// <summary>
        /// The lower sensor limit.
        /// </summary>
        private IParameterViewModel lowerSensorLimit;

        /// <summary>
        /// The upper sensor limit.
        /// </summary>
        private IParameterViewModel upperSensorLimit;

        /// <summary>
        /// The lower range value parameter.
        /// </summary>
        private IParameterViewModel lowerRangeValueParameter;

        /// <summary>
        /// The primary variable parameter.
        /// </summary>
        private IParameterViewModel primaryVariableParameter;

        /// <summary>
        /// The upper range value parameter.
        /// </summary>
        private IParameterViewModel upperRangeValueParameter;

        /// <summary>
        /// The presentation length unit parameter.
        /// </summary>
        private IParameterViewModel presentationLengthUnitParameter;

        /// <summary>
        /// The presentation volume unit parameter.
        /// </summary>
        private IParameterViewModel presentationVolumeUnitParameter;

        /// <summary>
        /// The lower level sensor limit parameter.
        /// </summary>
        private IParameterViewModel lowerLevelSensorLimitParameter;

        /// <summary>
        /// The upper level sensor limit parameter.
        /// </summary>
        private IParameterViewModel upperLevelSensorLimitParameter;

        /// <summary>
        /// The lower ullage sensor limit parameter.
        /// </summary>
        private IParameterViewModel lowerUllageSensorLimitParameter;

        /// <summary>
        /// The upper ullage sensor limit parameter.
        /// </summary>
        private IParameterViewModel upperUllageSensorLimitParameter;

        /// <summary>
        /// The lower volume sensor limit parameter.
        /// </summary>
        private IParameterViewModel lowerVolumeSensorLimitParameter;

        /// <summary>
        /// The upper volume sensor limit parameter.
        /// </summary>
        private IParameterViewModel upperVolumeSensorLimitParameter;

        /// <summary>
        /// The lower scaled variable sensor limit parameter.
        /// </summary>
        private IParameterViewModel lowerScaledVariableSensorLimitParameter;

        /// <summary>
        /// The upper scaled variable sensor limit parameter.
        /// </summary>
        private IParameterViewModel upperScaledVariableSensorLimitParameter;

        /// <summary>
        /// The lower user defined variable sensor limit parameter.
        /// </summary>
        private IParameterViewModel lowerUserDefinedVariableSensorLimitParameter;

        /// <summary>
        /// The upper user defined variable sensor limit parameter.
        /// </summary>
        private IParameterViewModel upperUserDefinedVariableSensorLimitParameter;

        /// <summary>
        /// The antenna type parameter.
        /// </summary>
        private IParameterViewModel antennaTypeParameter;

        /// <summary>
        /// The antenna extension length parameter.
        /// </summary>
        private IParameterViewModel antennaExtensionLengthParameter;

        /// <summary>
        /// The type of antenna.
        /// </summary>
        private DeviceControlAntennaType antennaType;

        /// <summary>
        /// Type for the seal.
        /// </summary>
        private DeviceControlSealType sealType;

        /// <summary>
        /// Initializes a new instance of the <see cref="GsMeasurementRangeViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The page from which this page is called.</param>
        /// <param name="isOptional">Whether the page is an optional.</param>
        public GsMeasurementRangeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            // This is the resource key for the page title. Name supplies the separate resource
            // name used by the resource manager.
            this.Label.Reference = "STR_MeasurementRange";
        }

        /// <summary>
        /// Gets or sets the type of the tank antenna.
        /// </summary>
        /// <value>
        /// The type of the tank antenna.
        /// </value>
        public DeviceControlAntennaType AntennaType
        {
            get
            {
                return this.antennaType;
            }

            set
            {
                this.Set("AntennaType", ref this.antennaType, value);
            }
        }

        /// <summary>
        /// Gets or sets the type of seal.
        /// </summary>
        /// <value>
        /// The type of seal.
        /// </value>
        public DeviceControlSealType SealType
        {
            get
            {
                return this.sealType;
            }

            set
            {
                this.Set("SealType", ref this.sealType, value);
            }
        }

        /// <summary>
        /// Gets or sets the transmitter head type.
        /// </summary>
        /// <value>
        /// The type of the tank head.
        /// </value>
        public DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        /// <summary>
        /// Gets or sets the device control information provider.
        /// </summary>
        /// <value>
        /// The device control information provider.
        /// </value>
        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }

        /// <summary>
        /// Gets or sets the primary variable parameter.
        /// </summary>
        /// <value>
        /// The primary variable parameter.
        /// </value>
        public IParameterViewModel PrimaryVariableParameter
        {
            get
            {
                return this.primaryVariableParameter;
            }

            internal set
            {
                // The handler is attached only when Set reports a change, so assigning the same
                // instance again does not subscribe twice.
                if (this.Set("PrimaryVariableParameter", ref this.primaryVariableParameter, value))
                {
                    this.PrimaryVariableParameter.PropertyChanged += this.VariableAssignmentChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the lower range value parameter.
        /// </summary>
        /// <value>
        /// The lower range value parameter.
        /// </value>
        public IParameterViewModel LowerRangeValueParameter
        {
            get
            {
                return this.lowerRangeValueParameter;
            }

            internal set
            {
                if (this.Set("LowerRangeValueParameter", ref this.lowerRangeValueParameter, value))
                {
                    // The original units are captured from the lower range parameter before
                    // UpdateSensorLimitsAndUnits rebinds them. Dispose restores both range
                    // parameters from this one saved pair.
                    this.savedPvConstantUnit = this.LowerRangeValueParameter.DeviceParameter.Unit.ConstantUnit;
                    this.savedPvDeviceUnit = this.LowerRangeValueParameter.DeviceParameter.Unit.DeviceUnit;
                    this.LowerRangeValueParameter.PropertyChanged += this.RangeValueChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the upper range value parameter.
        /// </summary>
        /// <value>
        /// The upper range value parameter.
        /// </value>
        public IParameterViewModel UpperRangeValueParameter
        {
            get
            {
                return this.upperRangeValueParameter;
            }

            internal set
            {
                if (this.Set("UpperRangeValueParameter", ref this.upperRangeValueParameter, value))
                {
                    // The default check runs on a thread-pool thread after this setter returns, so
                    // the flag is not set synchronously. ReferenceHeightParameter must already be
                    // assigned when the work item runs, because CheckForDefaultRange dereferences
                    // it.
                    ThreadPool.QueueUserWorkItem(obj => this.CheckForDefaultRange());
                    this.UpperRangeValueParameter.PropertyChanged += this.RangeValueChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference height parameter.
        /// </summary>
        /// <value>
        /// The reference height parameter.
        /// </value>
        public IParameterViewModel ReferenceHeightParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the reference offset parameter.
        /// </summary>
        /// <value>
        /// The reference offset parameter.
        /// </value>
        public IParameterViewModel ReferenceOffsetParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the tank bottom offset parameter.
        /// </summary>
        /// <value>
        /// The tank bottom offset parameter.
        /// </value>
        public IParameterViewModel TankBottomOffsetParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the antenna type parameter.
        /// </summary>
        /// <value>
        /// The antenna type parameter.
        /// </value>
        public IParameterViewModel AntennaTypeParameter
        {
            get
            {
                return this.antennaTypeParameter;
            }

            // Unlike the range setters, this one does not go through Set. It accepts null and
            // subscribes only when a parameter is present.
            internal set
            {
                this.antennaTypeParameter = value;
                if (this.antennaTypeParameter != null)
                {
                    this.antennaTypeParameter.PropertyChanged += this.AntennaTypeChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the tank shape parameter.
        /// </summary>
        /// <value>
        /// The tank shape parameter.
        /// </value>
        public IParameterViewModel TankShapeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the tank bottom shape parameter.
        /// </summary>
        /// <value>
        /// The tank bottom shape parameter.
        /// </value>
        public IParameterViewModel TankBottomShapeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the tank top shape parameter.
        /// </summary>
        /// <value>
        /// The tank top shape parameter.
        /// </value>
        public IParameterViewModel TankTopShapeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the tank end shape parameter.
        /// </summary>
        /// <value>
        /// The tank end shape parameter.
        /// </value>
        public IParameterViewModel TankEndShapeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the mounting type parameter.
        /// </summary>
        /// <value>
        /// The mounting type parameter.
        /// </value>
        public IParameterViewModel MountingTypeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the product type parameter.
        /// </summary>
        /// <value>
        /// The product type parameter.
        /// </value>
        public IParameterViewModel ProductTypeParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the tank height parameter.
        /// </summary>
        /// <value>
        /// The tank height parameter.
        /// </value>
        public IParameterViewModel TankHeightParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the width of the tank shape.
        /// </summary>
        /// <value>
        /// The width of the tank shape.
        /// </value>
        public IParameterViewModel TankShapeWidthParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the top shape height parameter.
        /// </summary>
        /// <value>
        /// The top shape height parameter.
        /// </value>
        public IParameterViewModel TopHeightParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the bottom shape height parameter.
        /// </summary>
        /// <value>
        /// The bottom shape height parameter.
        /// </value>
        public IParameterViewModel BottomShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the end length parameter.
        /// </summary>
        /// <value>
        /// The end length parameter.
        /// </value>
        public IParameterViewModel EndLengthParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the antenna extension length parameter.
        /// </summary>
        /// <value>
        /// The antenna extension length parameter.
        /// </value>
        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get
            {
                return this.antennaExtensionLengthParameter;
            }

            internal set
            {
                this.antennaExtensionLengthParameter = value;
                if (this.antennaExtensionLengthParameter != null)
                {
                    this.antennaExtensionLengthParameter.PropertyChanged += this.AntennaExtensionChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the lower level sensor limit parameter.
        /// </summary>
        /// <value>
        /// The lower level sensor limit parameter.
        /// </value>
        public IParameterViewModel LowerLevelSensorLimitParameter
        {
            get
            {
                return this.lowerLevelSensorLimitParameter;
            }

            internal set
            {
                if (this.Set("LowerLevelSensorLimitParameter", ref this.lowerLevelSensorLimitParameter, value))
                {
                    // The value is invalidated when the parameter is assigned, so the first
                    // refresh reads the limit from the device instead of using a cached value.
                    this.LowerLevelSensorLimitParameter.DeviceParameter.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the upper level sensor limit parameter.
        /// </summary>
        /// <value>
        /// The upper level sensor limit parameter.
        /// </value>
        public IParameterViewModel UpperLevelSensorLimitParameter
        {
            get
            {
                return this.upperLevelSensorLimitParameter;
            }

            internal set
            {
                if (this.Set("UpperLevelSensorLimitParameter", ref this.upperLevelSensorLimitParameter, value))
                {
                    this.UpperLevelSensorLimitParameter.DeviceParameter.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the lower ullage sensor limit parameter.
        /// </summary>
        /// <value>
        /// The lower ullage sensor limit parameter.
        /// </value>
        public IParameterViewModel LowerUllageSensorLimitParameter
        {
            get
            {
                return this.lowerUllageSensorLimitParameter;
            }

            internal set
            {
                if (this.Set("LowerUllageSensorLimitParameter", ref this.lowerUllageSensorLimitParameter, value))
                {
                    this.LowerUllageSensorLimitParameter.DeviceParameter.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the upper ullage sensor limit parameter.
        /// </summary>
        /// <value>
        /// The upper ullage sensor limit parameter.
        /// </value>
        public IParameterViewModel UpperUllageSensorLimitParameter
        {
            get
            {
                return this.upperUllageSensorLimitParameter;
            }

            internal set
            {
                if (this.Set("UpperUllageSensorLimitParameter", ref this.upperUllageSensorLimitParameter, value))
                {
                    this.UpperUllageSensorLimitParameter.DeviceParameter.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the lower volume sensor limit parameter.
        /// </summary>
        /// <value>
        /// The lower volume sensor limit parameter.
        /// </value>
        public IParameterViewModel LowerVolumeSensorLimitParameter
        {
            get
            {
                return this.lowerVolumeSensorLimitParameter;
            }

            internal set
            {
                if (this.Set("LowerVolumeSensorLimitParameter", ref this.lowerVolumeSensorLimitParameter, value))
                {
                    this.LowerVolumeSensorLimitParameter.DeviceParameter.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the upper volume sensor limit parameter.
        /// </summary>
        /// <value>
        /// The upper volume sensor limit parameter.
        /// </value>
        public IParameterViewModel UpperVolumeSensorLimitParameter
        {
            get
            {
                return this.upperVolumeSensorLimitParameter;
            }

            internal set
            {
                if (this.Set("UpperVolumeSensorLimitParameter", ref this.upperVolumeSensorLimitParameter, value))
                {
                    this.UpperVolumeSensorLimitParameter.DeviceParameter.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the lower scaled variable sensor limit parameter.
        /// </summary>
        /// <value>
        /// The lower scaled variable sensor limit parameter.
        /// </value>
        public IParameterViewModel LowerScaledVariableSensorLimitParameter
        {
            get
            {
                return this.lowerScaledVariableSensorLimitParameter;
            }

            internal set
            {
                if (this.Set("LowerScaledVariableSensorLimitParameter", ref this.lowerScaledVariableSensorLimitParameter, value))
                {
                    this.LowerScaledVariableSensorLimitParameter.DeviceParameter.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the upper scaled variable sensor limit parameter.
        /// </summary>
        /// <value>
        /// The upper scaled variable sensor limit parameter.
        /// </value>
        public IParameterViewModel UpperScaledVariableSensorLimitParameter
        {
            get
            {
                return this.upperScaledVariableSensorLimitParameter;
            }

            internal set
            {
                if (this.Set("UpperScaledVariableSensorLimitParameter", ref this.upperScaledVariableSensorLimitParameter, value))
                {
                    this.UpperScaledVariableSensorLimitParameter.DeviceParameter.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the lower user defined variable sensor limit parameter.
        /// </summary>
        /// <value>
        /// The lower user defined variable sensor limit parameter.
        /// </value>
        public IParameterViewModel LowerUserDefinedVariableSensorLimitParameter
        {
            get
            {
                return this.lowerUserDefinedVariableSensorLimitParameter;
            }

            internal set
            {
                if (this.Set("LowerUserDefinedVariableSensorLimitParameter", ref this.lowerUserDefinedVariableSensorLimitParameter, value))
                {
                    this.LowerUserDefinedVariableSensorLimitParameter.DeviceParameter.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the upper user defined variable sensor limit parameter.
        /// </summary>
        /// <value>
        /// The upper user defined variable sensor limit parameter.
        /// </value>
        public IParameterViewModel UpperUserDefinedVariableSensorLimitParameter
        {
            get
            {
                return this.upperUserDefinedVariableSensorLimitParameter;
            }

            internal set
            {
                if (this.Set("UpperUserDefinedVariableSensorLimitParameter", ref this.upperUserDefinedVariableSensorLimitParameter, value))
                {
                    this.UpperUserDefinedVariableSensorLimitParameter.DeviceParameter.Value.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the scaled variable unit parameter.
        /// </summary>
        /// <value>
        /// The scaled variable unit parameter.
        /// </value>
        public IParameterViewModel ScaledVariableUnitParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the user defined variable unit parameter.
        /// </summary>
        /// <value>
        /// The user defined variable unit parameter.
        /// </value>
        public IParameterViewModel UserDefinedVariableUnitParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the length unit parameter.
        /// </summary>
        /// <value>
        /// The length unit parameter.
        /// </value>
        public IParameterViewModel LengthUnitParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the presentation length unit parameter.
        /// </summary>
        /// <value>
        /// The presentation length unit parameter.
        /// </value>
        public IParameterViewModel PresentationLengthUnitParameter
        {
            get
            {
                return this.presentationLengthUnitParameter;
            }

            internal set
            {
                if (this.Set("PresentationLengthUnitParameter", ref this.presentationLengthUnitParameter, value))
                {
                    this.PresentationLengthUnitParameter.PropertyChanged += this.PresentationUnitsChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the volume unit parameter.
        /// </summary>
        /// <value>
        /// The volume unit parameter.
        /// </value>
        public IParameterViewModel VolumeUnitParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the presentation volume unit parameter.
        /// </summary>
        /// <value>
        /// The presentation volume unit parameter.
        /// </value>
        public IParameterViewModel PresentationVolumeUnitParameter
        {
            get
            {
                return this.presentationVolumeUnitParameter;
            }

            internal set
            {
                if (this.Set("PresentationVolumeUnitParameter", ref this.presentationVolumeUnitParameter, value))
                {
                    this.PresentationVolumeUnitParameter.PropertyChanged += this.PresentationUnitsChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the device primary variable range unit parameter.
        /// </summary>
        /// <value>
        /// The device primary variable range unit parameter.
        /// </value>
        public IParameterViewModel DevicePrimaryVariableRangeUnitParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the presentation primary variable range unit parameter.
        /// </summary>
        /// <value>
        /// The presentation primary variable range unit parameter.
        /// </value>
        public IParameterViewModel PresentationPrimaryVariableRangeUnitParameter { get; internal set; }

        /// <summary>
        /// Gets the name used by the resource manager to find resources.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public override string Name
        {
            get { return "MeasurementRange"; }
        }

        /// <summary>
        /// Gets the text to display as header.
        /// </summary>
        /// <value>
        /// The text to display as header.
        /// </value>
        public string HeaderText
        {
            get
            {
                return this.headerText;
            }

            private set
            {
                this.Set("HeaderText", ref this.headerText, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the assigned variable to the pv is the tank reference point.
        /// </summary>
        /// <value>
        /// <c>true</c> if the assigned variable to the pv is the tank reference point; otherwise, <c>false</c>.
        /// </value>
        public bool IsPvDistance
        {
            get
            {
                // pvAssignment stays 0 until UpdateSensorLimitsAndUnits first runs. Until then the
                // result depends only on whether IndexDistance is 0.
                return this.pvAssignment == this.IndexDistance;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the tankControl is visible.
        /// </summary>
        /// <value>
        /// The value indicate if the component should be visible.
        /// </value>
        public Visibility TankControlVisibility
        {
            get
            {
                // The tank graphic is shown only for level and distance. SimpleRangeVisibility is
                // always the exact opposite.
                if (this.pvAssignment == this.IndexDistance || this.pvAssignment == this.IndexLevel)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the range fields are visible.
        /// </summary>
        /// <value>
        /// The value indicate if the component should be visible.
        /// </value>
        public Visibility SimpleRangeVisibility
        {
            get
            {
                if (this.pvAssignment == this.IndexDistance || this.pvAssignment == this.IndexLevel)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the upper range value label.
        /// </summary>
        /// <value>
        /// The upper range value label.
        /// </value>
        public string UpperRangeValueLabel
        {
            get
            {
                return this.upperRangeValueLabel;
            }

            private set
            {
                this.Set("UpperRangeValueLabel", ref this.upperRangeValueLabel, value);
            }
        }

        /// <summary>
        /// Gets the lower range value label.
        /// </summary>
        /// <value>
        /// The lower range value label.
        /// </value>
        public string LowerRangeValueLabel
        {
            get
            {
                return this.lowerRangeValueLabel;
            }

            private set
            {
                this.Set("LowerRangeValueLabel", ref this.lowerRangeValueLabel, value);
            }
        }

        /// <summary>
        /// Gets the lower sensor limit.
        /// </summary>
        /// <value>
        /// The lower sensor limit.
        /// </value>
        public IParameterViewModel LowerSensorLimit
        {
            get
            {
                return this.lowerSensorLimit;
            }

            private set
            {
                this.Set("LowerSensorLimit", ref this.lowerSensorLimit, value);
            }
        }

        /// <summary>
        /// Gets the upper sensor limit.
        /// </summary>
        /// <value>
        /// The upper sensor limit.
        /// </value>
        public IParameterViewModel UpperSensorLimit
        {
            get
            {
                return this.upperSensorLimit;
            }

            private set
            {
                this.Set("UpperSensorLimit", ref this.upperSensorLimit, value);
            }
        }

        /// <summary>
        /// Gets or sets the index for the level PV.
        /// </summary>
        /// <value>
        /// The index for the level PV.
        /// </value>
        internal uint IndexLevel { get; set; }

        /// <summary>
        /// Gets or sets the index for the distance PV.
        /// </summary>
        /// <value>
        /// The index for the distance PV.
        /// </value>
        internal uint IndexDistance { get; set; }

        /// <summary>
        /// Gets or sets the index for the volume PV.
        /// </summary>
        /// <value>
        /// The index for the volume PV.
        /// </value>
        internal uint IndexVolume { get; set; }

        /// <summary>
        /// Gets or sets the index for the scaled variable PV.
        /// </summary>
        /// <value>
        /// The index for the scaled variable PV.
        /// </value>
        internal uint IndexScaledVariable { get; set; }

        /// <summary>
        /// Gets or sets the index for the user defined variable PV.
        /// </summary>
        /// <value>
        /// The index for the user defined variable PV.
        /// </value>
        internal uint IndexUserDefinedVariable { get; set; }

        /// <summary>
        /// Called when the page is being loaded.
        /// </summary>
        public override void Load()
        {
            base.Load();
            // The warning state is evaluated once on load, before any value changes, using
            // whatever sensor limits are already assigned.
            this.CheckRange(this.UpperRangeValueParameter);
            this.CheckRange(this.LowerRangeValueParameter);
        }

        /// <summary>
        /// Called before the page is being unloaded.
        /// </summary>
        public override void Unload()
        {
            // After Dispose the parameters are no longer tied to this page, so the clear is
            // skipped. Otherwise the out-of-range warning set here would stay on the parameters
            // after the page is left.
            if (!this.disposed)
            {
                this.UpperRangeValueParameter.ErrorStatus.Quality.ClearSecondaryInfo();
                this.LowerRangeValueParameter.ErrorStatus.Quality.ClearSecondaryInfo();
            }

            base.Unload();
        }

        /// <summary>
        /// Called when resources should be translated.
        /// </summary>
        public override void Translate()
        {
            base.Translate();
            // The range is rechecked so that any out-of-range warning is rebuilt from the strings
            // of the new language.
            this.CheckRange(this.UpperRangeValueParameter);
            this.CheckRange(this.LowerRangeValueParameter);
            this.UpdateHeaderText();
            this.UpdateRangeLabels();
        }

        /// <summary>
        /// Disposes this view model.
        /// </summary>
        /// <param name="disposing">Whether only managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Dispose dereferences all five parameters without null checks, so they must have
                // been assigned before the page is disposed. The antenna parameters are optional
                // and are checked below.
                this.PrimaryVariableParameter.PropertyChanged -= this.VariableAssignmentChanged;
                this.UpperRangeValueParameter.PropertyChanged -= this.RangeValueChanged;
                this.LowerRangeValueParameter.PropertyChanged -= this.RangeValueChanged;
                this.PresentationLengthUnitParameter.PropertyChanged -= this.PresentationUnitsChanged;
                this.PresentationVolumeUnitParameter.PropertyChanged -= this.PresentationUnitsChanged;

                // The units are restored after the handlers are removed. The restore writes
                // therefore cannot re-enter this page's handlers.
                this.LowerRangeValueParameter.DeviceParameter.Unit.ConstantUnit = this.savedPvConstantUnit;
                this.LowerRangeValueParameter.DeviceParameter.Unit.DeviceUnit = this.savedPvDeviceUnit;
                // The upper range parameter receives the units saved from the lower parameter.
                // Nothing about the upper parameter's own original units is kept.
                this.UpperRangeValueParameter.DeviceParameter.Unit.ConstantUnit = this.savedPvConstantUnit;
                this.UpperRangeValueParameter.DeviceParameter.Unit.DeviceUnit = this.savedPvDeviceUnit;
                if (this.antennaTypeParameter != null)
                {
                    this.antennaTypeParameter.PropertyChanged -= this.AntennaTypeChanged;
                }

                if (this.antennaExtensionLengthParameter != null)
                {
                    this.antennaExtensionLengthParameter.PropertyChanged -= this.AntennaExtensionChanged;
                }
            }

            // The flag is set even when disposing is false. The handlers that check it then become
            // no-ops regardless of how disposal was reached.
            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Refreshes values from device synchronously.
        /// </summary>
        /// <param name="operationCallback">Invoked when done.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // All ten limit parameters are invalidated, not just those for the current assignment.
            // A later change of assignment then finds freshly read limits. The invalidation
            // happens before the base refresh so that refresh reads them again.
            this.LowerLevelSensorLimitParameter.DeviceParameter.Value.Invalidate();
            this.UpperLevelSensorLimitParameter.DeviceParameter.Value.Invalidate();
            this.LowerUllageSensorLimitParameter.DeviceParameter.Value.Invalidate();
            this.UpperUllageSensorLimitParameter.DeviceParameter.Value.Invalidate();
            this.LowerVolumeSensorLimitParameter.DeviceParameter.Value.Invalidate();
            this.UpperVolumeSensorLimitParameter.DeviceParameter.Value.Invalidate();
            this.LowerScaledVariableSensorLimitParameter.DeviceParameter.Value.Invalidate();
            this.UpperScaledVariableSensorLimitParameter.DeviceParameter.Value.Invalidate();
            this.LowerUserDefinedVariableSensorLimitParameter.DeviceParameter.Value.Invalidate();
            this.UpperUserDefinedVariableSensorLimitParameter.DeviceParameter.Value.Invalidate();
            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Performs the page specific logic of refreshing values from device.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // CheckRange runs again inside UpdateSensorLimitsAndUnits with the new limits.
            // UpdateRange must come after that call, because it reads the upper sensor limit
            // chosen there.
            this.CheckRange(this.UpperRangeValueParameter);
            this.CheckRange(this.LowerRangeValueParameter);
            this.UpdateSensorLimitsAndUnits();
            this.UpdateRange();
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Performs the page specific logic of forcing a refresh of values from device.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.CheckRange(this.UpperRangeValueParameter);
            this.CheckRange(this.LowerRangeValueParameter);
            this.UpdateSensorLimitsAndUnits();
            this.UpdateRange();
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Handles changes on lower and upper range parameter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void RangeValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both the text and the value notifications trigger the check. Either kind of edit
            // therefore updates the warning at once.
            if (e.PropertyName == "DisplayValueText" || e.PropertyName == "DisplayValue")
            {
                IParameterViewModel param = sender as IParameterViewModel;
                if (param != null)
                {
                    this.CheckRange(param);
                }
            }
        }

        /// <summary>
        /// Handles presentation units changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void PresentationUnitsChanged(object sender, PropertyChangedEventArgs e)
        {
            // This handler stays subscribed until Dispose removes it. The guard stops a late
            // notification from writing to the device afterwards.
            if (this.disposed)
            {
                return;
            }

            if (e.PropertyName == "DisplayValueText")
            {
                if (this.pvAssignment == this.IndexLevel || this.pvAssignment == this.IndexDistance)
                {
                    // This is null-tolerant, unlike the comparisons in UpdateSensorLimitsAndUnits.
                    // The range presentation unit follows the length unit for level and distance,
                    // and the volume unit for volume.
                    if (!object.Equals(this.PresentationLengthUnitParameter.DeviceParameter.Value.DeviceValue, this.PresentationPrimaryVariableRangeUnitParameter.DeviceParameter.Value.DeviceValue))
                    {
                        this.PresentationPrimaryVariableRangeUnitParameter.DeviceParameter.Value.SetDeviceValue(this.PresentationLengthUnitParameter.DeviceParameter.Value.DeviceValue);
                    }
                }
                else if (this.pvAssignment == this.IndexVolume && !object.Equals(this.PresentationVolumeUnitParameter.DeviceParameter.Value.DeviceValue, this.PresentationPrimaryVariableRangeUnitParameter.DeviceParameter.Value.DeviceValue))
                {
                    this.PresentationPrimaryVariableRangeUnitParameter.DeviceParameter.Value.SetDeviceValue(this.PresentationVolumeUnitParameter.DeviceParameter.Value.DeviceValue);
                }
            }
        }

        /// <summary>
        /// Centralized method for checking the range, sets secondary quality.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void CheckRange(IParameterViewModel param)
        {
            // A missing limit defaults to the extreme double value. That side of the range is then
            // unbounded, and no warning can come from it.
            double upperSensorLimitValue = double.MaxValue;
            double lowerSensorLimitValue = double.MinValue;
            if (this.upperSensorLimit?.ValidatedDisplayValue != null)
            {
                // The limit is narrowed to float, the same precision as the parsed range value, so
                // both sides of the comparison carry float precision.
                upperSensorLimitValue = (float)this.upperSensorLimit.ValidatedDisplayValue;
            }

            if (this.lowerSensorLimit?.ValidatedDisplayValue != null)
            {
                lowerSensorLimitValue = (float)this.lowerSensorLimit.ValidatedDisplayValue;
            }

            float rangeValue;
            // This overload parses with the current culture. For example, "1,5" reads as 1.5 under
            // a German culture but fails under the invariant culture.
            bool success = float.TryParse(param.DisplayValue, out rangeValue);
            // Empty, null or unparsable text clears the warning instead of raising one. Only a
            // value that parses can be flagged as out of range.
            if (!success)
            {
                param.ErrorStatus.Quality.ClearSecondaryInfo();
                return;
            }

            // The limits are inclusive: a value equal to the lower or upper sensor limit is
            // accepted without a warning.
            if (rangeValue < lowerSensorLimitValue || rangeValue > upperSensorLimitValue)
            {
                string secondHeader = ResourceManager.FindString("STR_RangeOutsideLimitHeader");
                string secondContent = ResourceManager.FindString("STR_RangeOutsideLimitMessage");
                // Out-of-range values only receive secondary information in the Warning state. The
                // entered value itself is left unchanged.
                param.ErrorStatus.Quality.SetSecondaryInfo(
                    secondHeader,
                    secondContent,
                    ErrorDetailsQualityState.Warning);
                return;
            }

            param.ErrorStatus.Quality.ClearSecondaryInfo();
        }

        /// <summary>
        /// Handles changes of the primary variable assignment.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void VariableAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a committed DisplayValue change reassigns units and limits. DisplayValueText
            // notifications are ignored.
            if (this.disposed || e.PropertyName != "DisplayValue")
            {
                return;
            }

            this.UpdateSensorLimitsAndUnits();
        }

        /// <summary>
        /// Check if the upper range value is a default value.
        /// </summary>
        private void CheckForDefaultRange()
        {
            double rangeDelta = Math.Abs(Convert.ToDouble(this.UpperRangeValueParameter.DeviceParameter.Value.DeviceValue) -
                                         Convert.ToDouble(this.ReferenceHeightParameter.DeviceParameter.Value.DeviceValue));
            // The upper range value counts as a default only when it lies strictly within 0.00011
            // of the reference height, and only when it is not exactly equal to it. For example, a
            // reference height of 20.0 and an upper range value of 20.0001 give a delta of about
            // 0.0001, so the flag is set. An upper range value of 20.0 gives a delta of 0, and
            // 20.0002 gives 0.0002; neither counts as a default.
            this.isDefaultUpperRangeValue = rangeDelta < DefaultUpperRangeValueDelta && rangeDelta > 0;
        }

        /// <summary>
        /// Updates the range.
        /// </summary>
        private void UpdateRange()
        {
            var pv = this.PrimaryVariableParameter.DisplayValue;
            // Only level and distance assignments take part in the default-range replacement.
            // Volume, scaled and user-defined assignments keep whatever upper range value the
            // device holds.
            if (pv == this.IndexLevel.ToString() || pv == this.IndexDistance.ToString())
            {
                // The device's upper range is replaced with the upper sensor limit only when the
                // range was detected as a default. The replacement is skipped while the limit's
                // device value is NaN, so a sensor limit that has not been read yet is never
                // copied into the range.
                if (this.isDefaultUpperRangeValue && !double.IsNaN(Convert.ToDouble(this.UpperSensorLimit.DeviceParameter.Value.DeviceValue)))
                {
                    this.UpperRangeValueParameter.DisplayValue = this.UpperSensorLimit.DisplayValue;
                    // The flag is cleared after the single replacement. Later refreshes therefore
                    // leave any upper range value the user has entered untouched.
                    this.isDefaultUpperRangeValue = false;
                }
            }
        }

        /// <summary>
        /// Update the read-only parameter fields about sensorlimits and units.
        /// </summary>
        private void UpdateSensorLimitsAndUnits()
        {
            // The constant unit is cleared on every pass. Only the unmatched-assignment branch
            // further down sets "UOM" again, so switching away from that branch removes the
            // placeholder.
            this.LowerRangeValueParameter.DeviceParameter.Unit.ConstantUnit = string.Empty;
            this.UpperRangeValueParameter.DeviceParameter.Unit.ConstantUnit = string.Empty;
            var pv = this.PrimaryVariableParameter.DisplayValue;
            // Level, distance and volume share the range unit parameters. The branches below point
            // those parameters at the length or volume unit as the assignment requires.
            if (pv == this.IndexLevel.ToString() || pv == this.IndexDistance.ToString() || pv == this.IndexVolume.ToString())
            {
                this.LowerRangeValueParameter.DeviceParameter.Unit.DeviceUnit = this.DevicePrimaryVariableRangeUnitParameter.DeviceParameter;
                this.LowerRangeValueParameter.PresentationUnit = this.PresentationPrimaryVariableRangeUnitParameter.DeviceParameter;
                this.UpperRangeValueParameter.DeviceParameter.Unit.DeviceUnit = this.DevicePrimaryVariableRangeUnitParameter.DeviceParameter;
                this.UpperRangeValueParameter.PresentationUnit = this.PresentationPrimaryVariableRangeUnitParameter.DeviceParameter;
            }
            else if (pv == this.IndexScaledVariable.ToString(CultureInfo.InvariantCulture) || pv == this.IndexUserDefinedVariable.ToString(CultureInfo.InvariantCulture))
            {
                this.LowerRangeValueParameter.PresentationUnit = null;
                this.UpperRangeValueParameter.PresentationUnit = null;
            }
            else
            {
                this.LowerRangeValueParameter.DeviceParameter.Unit.DeviceUnit = null;
                this.LowerRangeValueParameter.PresentationUnit = null;
                this.UpperRangeValueParameter.DeviceParameter.Unit.DeviceUnit = null;
                this.UpperRangeValueParameter.PresentationUnit = null;
            }

            // The assignment is compared as text. The primary variable's display value must
            // therefore hold the plain decimal index, for example "2", and not a label.
            if (pv == this.IndexLevel.ToString())
            {
                this.pvAssignment = this.IndexLevel;

                // Instance Equals is called on the device value, so the presentation length unit
                // must hold a non-null value here. The unit is written only when it differs, which
                // avoids a redundant SetDeviceValue on every refresh.
                if (!this.PresentationLengthUnitParameter.DeviceParameter.Value.DeviceValue.Equals(this.PresentationPrimaryVariableRangeUnitParameter.DeviceParameter.Value.DeviceValue))
                {
                    this.PresentationPrimaryVariableRangeUnitParameter.DeviceParameter.Value.SetDeviceValue(this.PresentationLengthUnitParameter.DeviceParameter.Value.DeviceValue);
                }

                if (!this.LengthUnitParameter.DeviceParameter.Value.DeviceValue.Equals(this.DevicePrimaryVariableRangeUnitParameter.DeviceParameter.Value.DeviceValue))
                {
                    this.DevicePrimaryVariableRangeUnitParameter.DeviceParameter.Value.SetDeviceValue(this.LengthUnitParameter.DeviceParameter.Value.DeviceValue);
                }

                // Level uses the level sensor limits, while distance (below) uses the ullage
                // limits, even though both use length units.
                this.LowerSensorLimit = this.LowerLevelSensorLimitParameter;
                this.UpperSensorLimit = this.UpperLevelSensorLimitParameter;
            }
            else if (pv == this.IndexDistance.ToString())
            {
                this.pvAssignment = this.IndexDistance;
                if (!this.PresentationLengthUnitParameter.DeviceParameter.Value.DeviceValue.Equals(this.PresentationPrimaryVariableRangeUnitParameter.DeviceParameter.Value.DeviceValue))
                {
                    this.PresentationPrimaryVariableRangeUnitParameter.DeviceParameter.Value.SetDeviceValue(this.PresentationLengthUnitParameter.DeviceParameter.Value.DeviceValue);
                }

                if (!this.LengthUnitParameter.DeviceParameter.Value.DeviceValue.Equals(this.DevicePrimaryVariableRangeUnitParameter.DeviceParameter.Value.DeviceValue))
                {
                    this.DevicePrimaryVariableRangeUnitParameter.DeviceParameter.Value.SetDeviceValue(this.LengthUnitParameter.DeviceParameter.Value.DeviceValue);
                }

                this.LowerSensorLimit = this.LowerUllageSensorLimitParameter;
                this.UpperSensorLimit = this.UpperUllageSensorLimitParameter;
            }
            else if (pv == this.IndexVolume.ToString())
            {
                this.pvAssignment = this.IndexVolume;
                if (!this.PresentationVolumeUnitParameter.DeviceParameter.Value.DeviceValue.Equals(this.PresentationPrimaryVariableRangeUnitParameter.DeviceParameter.Value.DeviceValue))
                {
                    this.PresentationPrimaryVariableRangeUnitParameter.DeviceParameter.Value.SetDeviceValue(this.PresentationVolumeUnitParameter.DeviceParameter.Value.DeviceValue);
                }

                if (!this.VolumeUnitParameter.DeviceParameter.Value.DeviceValue.Equals(this.DevicePrimaryVariableRangeUnitParameter.DeviceParameter.Value.DeviceValue))
                {
                    this.DevicePrimaryVariableRangeUnitParameter.DeviceParameter.Value.SetDeviceValue(this.VolumeUnitParameter.DeviceParameter.Value.DeviceValue);
                }

                this.LowerSensorLimit = this.LowerVolumeSensorLimitParameter;
                this.UpperSensorLimit = this.UpperVolumeSensorLimitParameter;
            }
            else if (pv == this.IndexScaledVariable.ToString())
            {
                this.pvAssignment = this.IndexScaledVariable;

                this.LowerRangeValueParameter.DeviceParameter.Unit.DeviceUnit = this.ScaledVariableUnitParameter.DeviceParameter;
                this.LowerRangeValueParameter.PresentationUnit = null;
                this.UpperRangeValueParameter.DeviceParameter.Unit.DeviceUnit = this.ScaledVariableUnitParameter.DeviceParameter;
                this.UpperRangeValueParameter.PresentationUnit = null;

                this.LowerSensorLimit = this.LowerScaledVariableSensorLimitParameter;
                this.UpperSensorLimit = this.UpperScaledVariableSensorLimitParameter;
            }
            else if (pv == this.IndexUserDefinedVariable.ToString())
            {
                this.pvAssignment = this.IndexUserDefinedVariable;

                this.LowerRangeValueParameter.DeviceParameter.Unit.DeviceUnit = this.UserDefinedVariableUnitParameter.DeviceParameter;
                this.LowerRangeValueParameter.PresentationUnit = null;
                this.UpperRangeValueParameter.DeviceParameter.Unit.DeviceUnit = this.UserDefinedVariableUnitParameter.DeviceParameter;
                this.UpperRangeValueParameter.PresentationUnit = null;

                this.LowerSensorLimit = this.LowerUserDefinedVariableSensorLimitParameter;
                this.UpperSensorLimit = this.UpperUserDefinedVariableSensorLimitParameter;
            }
            else
            {
                this.pvAssignment = this.IndexUserDefinedVariable;
                this.LowerRangeValueParameter.DeviceParameter.Unit.ConstantUnit = "UOM";
                this.UpperRangeValueParameter.DeviceParameter.Unit.ConstantUnit = "UOM";

                this.LowerSensorLimit = null;
                this.UpperSensorLimit = null;
            }

            // The range is rechecked only after the sensor limits for the new assignment are in
            // place. Otherwise the warning would be judged against the previous assignment's
            // limits.
            this.CheckRange(this.UpperRangeValueParameter);
            this.CheckRange(this.LowerRangeValueParameter);
            this.UpdateHeaderText();
            this.UpdateRangeLabels();
            // These properties are computed from pvAssignment and have no setters of their own, so
            // the view learns of their new values only through these explicit notifications.
            this.RaisePropertyChanged("TankControlVisibility");
            this.RaisePropertyChanged("SimpleRangeVisibility");
            this.RaisePropertyChanged("IsPvDistance");
        }

        /// <summary>
        /// Updates the header text.
        /// </summary>
        private void UpdateHeaderText()
        {
            if (this.pvAssignment == this.IndexLevel)
            {
                this.HeaderText = ResourceManager.FindString("STR_EnterLevelMeasurementRange");
            }
            else if (this.pvAssignment == this.IndexDistance)
            {
                this.HeaderText = ResourceManager.FindString("STR_EnterDistanceMeasurementRange");
            }
            else if (this.pvAssignment == this.IndexVolume)
            {
                this.HeaderText = ResourceManager.FindString("STR_EnterVolumeMeasurementRange");
            }
            else if (this.pvAssignment == this.IndexScaledVariable)
            {
                this.HeaderText = ResourceManager.FindString("STR_EnterScaledVariableMeasurementRange");
            }
            else if (this.pvAssignment == this.IndexUserDefinedVariable)
            {
                this.HeaderText = ResourceManager.FindString("STR_EnterUserDefinedVariableMeasurementRange");
            }
            else
            {
                // An empty header appears only while pvAssignment matches no index. Since
                // unmatched assignments fall back to IndexUserDefinedVariable, this happens only
                // before the first update.
                this.HeaderText = string.Empty;
            }
        }

        /// <summary>
        /// Updates the range labels.
        /// </summary>
        private void UpdateRangeLabels()
        {
            // The percent prefixes are not localized. For example, a display text of "Level" gives
            // "100% Level" and "0% Level".
            this.UpperRangeValueLabel = "100% " + this.PrimaryVariableParameter.DisplayValueText;
            this.LowerRangeValueLabel = "0% " + this.PrimaryVariableParameter.DisplayValueText;
        }

        /// <summary>
        /// Handles changes in the antenna type parameter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change except DisplayValueText recomputes the antenna and seal type.
            // This includes a null or empty property name.
            if (e.PropertyName != "DisplayValueText")
            {
                this.UpdateAntennaType();
            }
        }

        /// <summary>
        /// Handles changes in the antenna extension length parameter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void AntennaExtensionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change except ValidatedDisplayValueConverted recomputes the types.
            // This includes a null or empty property name.
            if (e.PropertyName != "ValidatedDisplayValueConverted")
            {
                this.UpdateAntennaType();
            }
        }

        /// <summary>
        /// Updates the type of the antenna.
        /// </summary>
        private void UpdateAntennaType()
        {
            if (!this.disposed)
            {
                // The extension length parameter is optional, and null is passed when it is
                // absent. AntennaTypeParameter and DeviceControlInformationProvider must both be
                // set.
                this.AntennaType = this.DeviceControlInformationProvider.ProvideAntennaType(this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
                this.SealType = this.DeviceControlInformationProvider.ProvideSealType(this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            }
        }
    }
}
