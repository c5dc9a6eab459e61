namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;

    /// <summary>
    /// Builder class for the hart device type.
    /// </summary>
    public class DiagOverviewViewModelHartBuilder : DiagOverviewViewModelBuilderBase<DiagOverviewViewModelHart>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagOverviewViewModelHartBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">The Uip tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public DiagOverviewViewModelHartBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // The seven Hart-only parts are added next to the shared ones from the base
            // constructor. Product is created last, and no setter can run before that.
            this.Parts[nameof(this.SetTagParameters)] = false;
            this.Parts[nameof(this.SetVariableMappingParameters)] = false;
            this.Parts[nameof(this.SetPercentOfRangeParameters)] = false;
            this.Parts[nameof(this.SetCurrentParameters)] = false;
            this.Parts[nameof(this.SetLevelRangeParameters)] = false;
            this.Parts[nameof(this.SetDistanceRangeParameters)] = false;
            this.Parts[nameof(this.SetStatusMask)] = false;
            this.Product = new DiagOverviewViewModelHart(uipTools, parentPage);
        }

        #region Methods

        /// <summary>
        /// Sets the tag parameters.
        /// </summary>
        /// <param name="tagParameterName">Name of the tag parameter.</param>
        /// <param name="longTagParameterName">Name of the long tag parameter.</param>
        /// <returns>The builder.</returns>
        public DiagOverviewViewModelHartBuilder SetTagParameters(string tagParameterName, string longTagParameterName)
        {
            this.Product.TagParameter = this.AddParameter(tagParameterName);
            // The long tag name must not be null, because the property setter subscribes to the
            // returned parameter at once and AddParameter returns null for a null name.
            this.Product.LongTagParameter = this.AddParameter(longTagParameterName);
            this.Parts[nameof(this.SetTagParameters)] = true;

            return this;
        }

        /// <summary>
        /// Sets the variable mapping parameters.
        /// </summary>
        /// <param name="secondaryVariable">The secondary variable.</param>
        /// <param name="thirdVariable">The third variable.</param>
        /// <param name="forthVariable">The forth variable.</param>
        /// <returns>The builder.</returns>
        public DiagOverviewViewModelHartBuilder SetVariableMappingParameters(
            string secondaryVariable,
            string thirdVariable,
            string forthVariable)
        {
            // Mapping is positional: the secondary variable goes to VariableMapping1, the third to
            // VariableMapping2 and the forth to VariableMapping3.
            this.Product.VariableMapping1Parameter = this.AddParameter(secondaryVariable);
            this.Product.VariableMapping2Parameter = this.AddParameter(thirdVariable);
            this.Product.VariableMapping3Parameter = this.AddParameter(forthVariable);
            this.Parts[nameof(this.SetVariableMappingParameters)] = true;

            return this;
        }

        /// <summary>
        /// Sets the current parameters.
        /// </summary>
        /// <param name="loopCurrentParameter">The loop current parameter.</param>
        /// <param name="analogOutputStatusParameter">The analog output status parameter.</param>
        /// <returns>The builder.</returns>
        public DiagOverviewViewModelHartBuilder SetCurrentParameters(string loopCurrentParameter, string analogOutputStatusParameter)
        {
            this.Product.CurrentValueParameter = this.AddParameter(loopCurrentParameter);
            // The status name must not be null, because the property setter subscribes to the
            // returned parameter immediately. The loop current name may be null.
            this.Product.AnalogOutputStatusParameter = this.AddParameter(analogOutputStatusParameter);
            this.Parts[nameof(this.SetCurrentParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the percent of range parameters.
        /// </summary>
        /// <param name="percentOfRangeParameter">The percent of range parameter.</param>
        /// <param name="percentOfRangeStatusParameter">The percent of range status parameter.</param>
        /// <returns>The builder.</returns>
        public DiagOverviewViewModelHartBuilder SetPercentOfRangeParameters(string percentOfRangeParameter, string percentOfRangeStatusParameter)
        {
            this.Product.PercentOfRangeParameter = this.AddParameter(percentOfRangeParameter);
            // The status name must not be null, for the same reason as in SetCurrentParameters.
            this.Product.PercentOfRangeStatusParameter = this.AddParameter(percentOfRangeStatusParameter);
            this.Parts[nameof(this.SetPercentOfRangeParameters)] = true;

            return this;
        }

        /// <summary>
        /// Sets the level range parameters.
        /// </summary>
        /// <param name="lowerRangeParameter">The level lower range parameter.</param>
        /// <param name="upperRangeParameter">The level upper range parameter.</param>
        /// <returns>The builder.</returns>
        public DiagOverviewViewModelHartBuilder SetLevelRangeParameters(string lowerRangeParameter, string upperRangeParameter)
        {
            // UpdatePvRangeInfo reads this pair when the PV assignment is not 1 and the ullage
            // pair when it is. Whichever pair gets read must be set.
            this.Product.LevelLowerRangeParameter = this.AddParameter(lowerRangeParameter);
            this.Product.LevelUpperRangeParameter = this.AddParameter(upperRangeParameter);
            this.Parts[nameof(this.SetLevelRangeParameters)] = true;

            return this;
        }

        /// <summary>
        /// Sets the ullage range parameters.
        /// </summary>
        /// <param name="lowerRangeParameter">The ullage lower range parameter.</param>
        /// <param name="upperRangeParameter">The ullage upper range parameter.</param>
        /// <returns>The builder.</returns>
        public DiagOverviewViewModelHartBuilder SetDistanceRangeParameters(string lowerRangeParameter, string upperRangeParameter)
        {
            this.Product.UllageLowerRangeParameter = this.AddParameter(lowerRangeParameter);
            this.Product.UllageUpperRangeParameter = this.AddParameter(upperRangeParameter);
            this.Parts[nameof(this.SetDistanceRangeParameters)] = true;

            return this;
        }

        /// <summary>
        /// Sets the parameter status mask.
        /// </summary>
        /// <param name="statusMask">The status mask.</param>
        /// <returns>The builder.</returns>
        public DiagOverviewViewModelHartBuilder SetStatusMask(IDictionary<ParameterStatusState, uint> statusMask)
        {
            // Stored as given, not copied, so later changes to the caller's dictionary show up in
            // ConvertStatus. It must contain both the Warning and Valid keys.
            this.Product.StatusMask = statusMask;
            this.Parts[nameof(this.SetStatusMask)] = true;
            return this;
        }
        #endregion
    }
}
