namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;
    using System.Windows;

    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Tank;

    /// <summary>
    /// Base of the Diagnostics Overview ViewModels (backup file and echo curve database modes): the device picture,
    /// the tank with its measured variables, the primary variable range and the alerts of the device.
    /// The builder (<see cref="DiagOverviewViewModelBuilderBase{T}"/>) sets the parameters.
    /// </summary>
    public abstract class DiagOverviewViewModelBase : VariablesPageBase
    {
        #region Private Fields

        private List<VariableMapping> variables;
        private ParameterStatusState analogOutputStatus;
        private ParameterStatusState percentOfRangeStatus;
        /// <summary>
        /// Defaults to Visibility.Visible, the enum's zero value, until a derived class sets it.
        /// </summary>
        private Visibility analogOutputVisibility;
        private bool isPvDistance;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagOverviewViewModelBase"/> class.
        /// </summary>
        /// <param name="uipTools">The Uip tools.</param>
        /// <param name="parentPage">The parent page.</param>
        protected DiagOverviewViewModelBase(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Overview";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the internal name of the page.
        /// </summary>
        public override string Name
        {
            get
            {
                // Both derived modes share this page name unless they override it.
                return "DiagOverview";
            }
        }

        /// <summary>
        /// Gets the variables the tank shows.
        /// </summary>
        public List<VariableMapping> Variables
        {
            get
            {
                return this.variables;
            }

            protected set
            {
                // The setters are protected, so only derived classes change these values. Each
                // passes its own name to Set so the change is reported under the matching
                // property.
                this.Set(nameof(this.Variables), ref this.variables, value);
            }
        }

        /// <summary>
        /// Gets the state of the analog output (loop current) status.
        /// </summary>
        public ParameterStatusState AnalogOutputStatus
        {
            get
            {
                return this.analogOutputStatus;
            }

            protected set
            {
                this.Set(nameof(this.AnalogOutputStatus), ref this.analogOutputStatus, value);
            }
        }

        /// <summary>
        /// Gets the state of the percent of range status.
        /// </summary>
        public ParameterStatusState PercentOfRangeStatus
        {
            get
            {
                return this.percentOfRangeStatus;
            }

            protected set
            {
                this.Set(nameof(this.PercentOfRangeStatus), ref this.percentOfRangeStatus, value);
            }
        }

        /// <summary>
        /// Gets the visibility of the analog output (shown for HART devices only).
        /// </summary>
        public Visibility AnalogOutputVisibility
        {
            get
            {
                return this.analogOutputVisibility;
            }

            protected set
            {
                this.Set(nameof(this.AnalogOutputVisibility), ref this.analogOutputVisibility, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the primary variable is the distance (ullage) instead of the level.
        /// </summary>
        public bool IsPvDistance
        {
            get
            {
                return this.isPvDistance;
            }

            protected set
            {
                this.Set(nameof(this.IsPvDistance), ref this.isPvDistance, value);
            }
        }

        /// <summary>
        /// Gets the 'PV Assignment' parameter.
        /// </summary>
        public IParameterViewModel PvAssignmentParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Loop Current' value parameter.
        /// </summary>
        public IParameterViewModel CurrentValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'PV Percent of Range' value parameter.
        /// </summary>
        public IParameterViewModel PercentOfRangeParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Level Rate' value parameter.
        /// </summary>
        public IParameterViewModel LevelRateValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Scaled Variable' value parameter.
        /// </summary>
        public IParameterViewModel ScaledVariableValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Electronics Temperature' value parameter.
        /// </summary>
        public IParameterViewModel ElecTemperatureValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Electronics Temperature' status parameter.
        /// </summary>
        public IParameterViewModel ElecTemperatureStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Signal Quality' value parameter.
        /// </summary>
        public IParameterViewModel SignalQualityValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Signal Strength' value parameter.
        /// </summary>
        public IParameterViewModel SignalStrengthValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Auxiliary Percent of Range' value parameter.
        /// </summary>
        public IParameterViewModel AuxPercOfRangeValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Auxiliary Percent of Range' status parameter.
        /// </summary>
        public IParameterViewModel AuxPercOfRangeStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'User Defined Variable' value parameter.
        /// </summary>
        public IParameterViewModel UserDefVariableValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'User Defined Variable' status parameter.
        /// </summary>
        public IParameterViewModel UserDefVariableStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Active Software Functions' parameter.
        /// </summary>
        public IParameterViewModel SwFuncActiveParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Bottom Offset' parameter.
        /// </summary>
        public IParameterViewModel BottomOffsetParameter { get; internal set; }

        #endregion

        #region Methods

        /// <summary>
        /// Gives the parameters the page subscribes: the measured variables and the alert summary.
        /// </summary>
        /// <returns>The parameters; null entries are skipped.</returns>
        protected override IEnumerable<IParameterViewModel> GetSubscribedParameters()
        {
            // Unset parameters stay null in this array. The level, ullage, volume, surface, alert
            // summary and several status parameters come from the base class. PV assignment,
            // active software functions and bottom offset are not part of this list.
            return new IParameterViewModel[]
            {
                this.CurrentValueParameter,
                this.PercentOfRangeParameter,
                this.LevelValueParameter,
                this.LevelStatusParameter,
                this.LevelRateValueParameter,
                this.LevelRateStatusParameter,
                this.UllageValueParameter,
                this.UllageStatusParameter,
                this.VolumeValueParameter,
                this.VolumeStatusParameter,
                this.ScaledVariableValueParameter,
                this.ScaledVariableStatusParameter,
                this.ElecTemperatureValueParameter,
                this.ElecTemperatureStatusParameter,
                this.SignalQualityValueParameter,
                this.SignalQualityStatusParameter,
                this.SignalStrengthValueParameter,
                this.SignalStrengthStatusParameter,
                this.AuxPercOfRangeValueParameter,
                this.AuxPercOfRangeStatusParameter,
                this.UserDefVariableValueParameter,
                this.UserDefVariableStatusParameter,
                this.SurfaceParameter,
                this.AlertSummaryParameter
            };
        }

        #endregion
    }
}
