namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;

    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls;

    /// <summary>
    /// Base of the Overview pages that show all measured variables of the device in the tank (AllVariables,
    /// PrimaryVariables) for HART and Fieldbus devices. The builders (VariablesHartViewModelBuilder,
    /// VariablesFieldbusViewModelBuilder) set the parameters.
    /// </summary>
    public abstract class AllVariablesViewModelBase : VariablesPageBase
    {
        #region Private Fields

        private readonly string pageName;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="AllVariablesViewModelBase"/> class.
        /// </summary>
        /// <param name="uipTools">The Uip tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="pageName">The internal name of the page (AllVariables or PrimaryVariables).</param>
        protected AllVariablesViewModelBase(UipUiTools uipTools, IPage parentPage, string pageName)
            : base(uipTools, parentPage)
        {
            this.pageName = pageName;
            // The label text key is built from the page name, e.g. "AllVariables" gives
            // "STR_AllVariables".
            this.Label.Reference = "STR_" + pageName;
            // Empty until the builder fills it; with no masks, ConvertStatus returns Good for
            // every value.
            this.StatusMask = new Dictionary<ParameterStatusState, uint>();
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
                return this.pageName;
            }
        }

        /// <summary>
        /// Gets the 'Scaled Variable Name' parameter.
        /// </summary>
        public ParameterViewModelBase ScaledVarNameParameter { get; internal set; }

        /// <summary>
        /// Gets the 'User Defined Variable Name' parameter.
        /// </summary>
        public ParameterViewModelBase UserVarNameParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Level Rate' value parameter.
        /// </summary>
        public IParameterViewModel LevelRateParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Signal Strength' value parameter.
        /// </summary>
        public IParameterViewModel SignalStrengthParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Signal Quality' value parameter.
        /// </summary>
        public IParameterViewModel SignalQualityParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Scaled Variable' value parameter.
        /// </summary>
        public IParameterViewModel ScaledVariableParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Auxiliary Percent of Range' value parameter.
        /// </summary>
        public IParameterViewModel PercentOfRangeAuxiliaryParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Auxiliary Percent of Range' status parameter.
        /// </summary>
        public IParameterViewModel PercentOfRangeAuxiliaryStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'User Defined Variable' value parameter.
        /// </summary>
        public IParameterViewModel UserDefinedVariableParameter { get; internal set; }

        /// <summary>
        /// Gets the 'User Defined Variable' status parameter.
        /// </summary>
        public IParameterViewModel UserDefinedVariableStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Electronics Temperature' value parameter.
        /// </summary>
        public IParameterViewModel TemperatureValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Electronics Temperature' status parameter.
        /// </summary>
        public IParameterViewModel TemperatureStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Primary Variable Assignment' parameter.
        /// </summary>
        public IParameterViewModel PrimaryVariableParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Bottom Offset' parameter.
        /// </summary>
        public IParameterViewModel TankBottomOffsetParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the masks of the status parameters per status state.
        /// </summary>
        internal IDictionary<ParameterStatusState, uint> StatusMask { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Translates the page; the texts of the enumerated and name parameters shown are refreshed.
        /// </summary>
        public override void Translate()
        {
            // The name parameters are refreshed before the base translation so their shown texts
            // are read again in the new language.
            this.ScaledVarNameParameter?.RaisePropertyChanged(nameof(IParameterViewModel.DisplayValueText));
            this.UserVarNameParameter?.RaisePropertyChanged(nameof(IParameterViewModel.DisplayValueText));

            base.Translate();
        }

        /// <summary>
        /// Gives the parameters the page subscribes (read periodically while it is shown).
        /// </summary>
        /// <returns>The parameters; null entries are skipped.</returns>
        protected override IEnumerable<IParameterViewModel> GetSubscribedParameters()
        {
            // Parameters the builder did not set stay null in this array.
            return new IParameterViewModel[]
                {
                    this.LevelValueParameter,
                    this.LevelStatusParameter,
                    this.UllageValueParameter,
                    this.UllageStatusParameter,
                    this.LevelRateParameter,
                    this.LevelRateStatusParameter,
                    this.SignalStrengthParameter,
                    this.SignalStrengthStatusParameter,
                    this.VolumeValueParameter,
                    this.VolumeStatusParameter,
                    this.SignalQualityParameter,
                    this.SignalQualityStatusParameter,
                    this.ScaledVariableParameter,
                    this.ScaledVariableStatusParameter,
                    this.PercentOfRangeAuxiliaryParameter,
                    this.PercentOfRangeAuxiliaryStatusParameter,
                    this.UserDefinedVariableParameter,
                    this.UserDefinedVariableStatusParameter,
                    this.TemperatureValueParameter,
                    this.TemperatureStatusParameter,
                    this.SurfaceParameter,
                    this.AlertSummaryParameter
                };
        }

        /// <summary>
        /// Converts the value of a status parameter to its state by <see cref="StatusMask"/>.
        /// </summary>
        /// <param name="statusDisplayValue">The display value of the status parameter.</param>
        /// <returns>The state.</returns>
        protected ParameterStatusState ConvertStatus(string statusDisplayValue)
        {
            // Good is also the result when no mask matches.
            ParameterStatusState status = ParameterStatusState.Good;
            // A null, empty or unparsable text (negative, non-numeric, above uint.MaxValue) is
            // treated as Good.
            if (string.IsNullOrEmpty(statusDisplayValue) || !uint.TryParse(statusDisplayValue, out uint statusValue))
            {
                return status;
            }

            // The checks run in the order Unavailable, Warning, Bad, and the first match wins.
            // Unavailable and Warning need all bits of their mask set; Bad means at least one Good
            // bit is missing. A mask of 0 always matches for Unavailable and Warning, and never
            // gives Bad. Example: Warning mask 0x30 with value 0x10 is not a warning; with Good
            // mask 0x01 it is Bad, as 0x10 & 0x01 = 0.
            if (this.StatusMask.TryGetValue(ParameterStatusState.Unavailable, out uint unavailableMask)
                && (statusValue & unavailableMask) == unavailableMask)
            {
                status = ParameterStatusState.Unavailable;
            }
            else if (this.StatusMask.TryGetValue(ParameterStatusState.Warning, out uint warningMask)
                && (statusValue & warningMask) == warningMask)
            {
                status = ParameterStatusState.Warning;
            }
            else if (this.StatusMask.TryGetValue(ParameterStatusState.Good, out uint goodMask)
                && (statusValue & goodMask) != goodMask)
            {
                status = ParameterStatusState.Bad;
            }

            return status;
        }

        #endregion
    }
}
