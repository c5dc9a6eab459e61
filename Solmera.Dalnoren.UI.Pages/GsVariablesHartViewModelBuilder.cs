namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;

    using Solmera.Dalnoren.Framework;

    /// <summary>
    ///   The builder class for the Variables page.
    /// </summary>
    /// <seealso cref="PageBuilder{T}" />
    public class GsVariablesHartViewModelBuilder : PageBuilder<GsVariablesHartViewModel>
    {
        public GsVariablesHartViewModelBuilder(
            UipUiTools uipTools,
            IPage parentPage,
            bool isOptional)
        {
            // Each setter sets its own entry to true, so these keys must match the strings written
            // in the setters exactly. An entry stays false until its setter runs.
            this.Parts["SetVariableAssignmentParameters"] = false;
            this.Parts["SetLengthUnitParameters"] = false;
            this.Parts["SetTemperatureUnitParameters"] = false;
            this.Parts["SetSoftwareFuncActiveParameter"] = false;
            this.Parts["SetVariableMaps"] = false;
            this.Parts["SetVolumeUnitParameters"] = false;
            this.Parts["SetVelocityUnitParameters"] = false;
            this.Parts["SetUserScaledUnits"] = false;

            // All setters write through Product, so it is created here before any setter can be
            // called.
            this.Product = new GsVariablesHartViewModel(
                uipTools,
                parentPage,
                isOptional);
        }

        /// <summary>
        ///   Sets the value for the <see cref="GsVariablesHartViewModel.VariableAssignments" /> property.
        /// </summary>
        /// <param name="variableAssignments">The variable assignments.</param>
        /// <param name="pvValidationInfoItems">The PV validation info items.</param>
        /// <param name="otherVariablesValidationInfoItems">The other variables' validation info items.</param>
        /// <returns>
        ///   This <see cref="GsVariablesHartViewModelBuilder" />.
        /// </returns>
        public GsVariablesHartViewModelBuilder SetVariableAssignmentParameters(
            IList<string> variableAssignments, 
            List<ParameterValidationEntry<uint>> pvValidationInfoItems, 
            List<ParameterValidationEntry<uint>> otherVariablesValidationInfoItems)
        {
            // variableAssignments must hold at least one name, because index 0 is read
            // unconditionally below. The order of the names decides which one gets the PV
            // validation items.
            IList<IParameterViewModel> variables = new IParameterViewModel[variableAssignments.Count];
            for (int i = 0; i < variableAssignments.Count; i++)
            {
                // Each name is registered in Product.Parameters, and the same instance is kept in
                // this array.
                variables[i] = this.AddParameter(variableAssignments[i]);
            }

            // Only the first assignment gets pvValidationInfoItems. The cast throws
            // InvalidCastException unless its ValidationInfo is a
            // ValueWithItemsParameterValidation<uint>.
            this.Product.VariableAssignments = variables;
            ((ValueWithItemsParameterValidation<uint>)this.Product.VariableAssignments[0].ValidationInfo).Items = pvValidationInfoItems;

            // The loop starts at 1 because index 0 already has the PV list. Every later entry
            // receives the same list instance, not a copy.
            for (int i = 1; i < variableAssignments.Count; i++)
            {
                ((ValueWithItemsParameterValidation<uint>)this.Product.VariableAssignments[i].ValidationInfo).Items = otherVariablesValidationInfoItems;
            }

            // The flag is set only after every entry has its items; an exception above leaves it
            // false.
            this.Parts["SetVariableAssignmentParameters"] = true;

            return this;
        }

        /// <summary>
        ///   Sets the value for the <see cref="GsVariablesHartViewModel.VariableUnitsMap" /> and <see cref="GsVariablesHartViewModel.VariableUnitAvailabilityMap" /> property.
        /// </summary>
        /// <param name="variableUnitsMap">The variable units map.</param>
        /// <param name="variableUnitAvailabilityMap">The variable unit availability map.</param>
        /// <returns>
        ///   This <see cref="GsVariablesHartViewModelBuilder" />.
        /// </returns>
        public GsVariablesHartViewModelBuilder SetVariableMaps(
            IDictionary<int, object> variableUnitsMap,
            IDictionary<string, bool> variableUnitAvailabilityMap)
        {
            // The two maps are marked as one part, so both are expected together.
            this.Product.VariableUnitsMap = variableUnitsMap;
            this.Product.VariableUnitAvailabilityMap = variableUnitAvailabilityMap;

            this.Parts["SetVariableMaps"] = true;

            return this;
        }

        /// <summary>
        ///   Sets the value for the <see cref="GsVariablesHartViewModel.LengthUnitParameter" /> and <see cref="GsVariablesHartViewModel.UnitsMapping" /> properties.
        /// </summary>
        /// <param name="lengthUnit">The length unit.</param>
        /// <param name="lengthValidationItems">The length validation items.</param>
        /// <returns>
        ///   This <see cref="GsVariablesHartViewModelBuilder" />.
        /// </returns>
        public GsVariablesHartViewModelBuilder SetLengthUnitParameters(string lengthUnit, List<ParameterValidationEntry<uint>> lengthValidationItems)
        {
            // The parameter is added before its items are set; the cast below requires a
            // ValueWithItemsParameterValidation<uint> validation object.
            this.Product.LengthUnitParameter = AddParameter(lengthUnit);
            ((ValueWithItemsParameterValidation<uint>)this.Product.LengthUnitParameter.ValidationInfo).Items = lengthValidationItems;

            this.Parts["SetLengthUnitParameters"] = true;

            return this;
        }

        /// <summary>
        ///   Sets the value for the <see cref="GsVariablesHartViewModel.VolumeUnitParameter" /> and <see cref="GsVariablesHartViewModel.UnitsMapping" /> properties.
        /// </summary>
        /// <param name="volumeUnit">The volume unit.</param>
        /// <param name="volumeValidationItems">The volume validation items.</param>
        /// <returns>
        ///   This <see cref="GsVariablesHartViewModelBuilder" />.
        /// </returns>
        public GsVariablesHartViewModelBuilder SetVolumeUnitParameters(string volumeUnit, List<ParameterValidationEntry<uint>> volumeValidationItems)
        {
            // The same order and cast rule as the length unit apply here.
            this.Product.VolumeUnitParameter = AddParameter(volumeUnit);
            ((ValueWithItemsParameterValidation<uint>)this.Product.VolumeUnitParameter.ValidationInfo).Items = volumeValidationItems;

            this.Parts["SetVolumeUnitParameters"] = true;

            return this;
        }

        /// <summary>
        ///   Sets the value for the <see cref="GsVariablesHartViewModel.TemperatureUnitParameter" /> and <see cref="GsVariablesHartViewModel.UnitsMapping" /> properties.
        /// </summary>
        /// <param name="temperatureUnit">The temperature unit.</param>
        /// <param name="temperatureValidationItems">The temperature validation items.</param>
        /// <returns>
        ///   This <see cref="GsVariablesHartViewModelBuilder" />.
        /// </returns>
        public GsVariablesHartViewModelBuilder SetTemperatureUnitParameters(string temperatureUnit, List<ParameterValidationEntry<uint>> temperatureValidationItems)
        {
            // The same order and cast rule as the length unit apply here.
            this.Product.TemperatureUnitParameter = AddParameter(temperatureUnit);
            ((ValueWithItemsParameterValidation<uint>)this.Product.TemperatureUnitParameter.ValidationInfo).Items = temperatureValidationItems;

            this.Parts["SetTemperatureUnitParameters"] = true;

            return this;
        }

        /// <summary>
        ///   Sets the value for the <see cref="GsVariablesHartViewModel.VelocityUnitParameter" /> and <see cref="GsVariablesHartViewModel.UnitsMapping" /> properties.
        /// </summary>
        /// <param name="velocityUnit">The velocity unit.</param>
        /// <param name="velocityValidationItems">The velocity validation items.</param>
        /// <returns>
        ///   This <see cref="GsVariablesHartViewModelBuilder" />.
        /// </returns>
        public GsVariablesHartViewModelBuilder SetVelocityUnitParameters(string velocityUnit, List<ParameterValidationEntry<uint>> velocityValidationItems)
        {
            // The same order and cast rule as the length unit apply here.
            this.Product.VelocityUnitParameter = AddParameter(velocityUnit);
            ((ValueWithItemsParameterValidation<uint>)this.Product.VelocityUnitParameter.ValidationInfo).Items = velocityValidationItems;

            this.Parts["SetVelocityUnitParameters"] = true;

            return this;
        }

        /// <summary>
        ///   Sets the value for the <see cref="GsVariablesHartViewModel.UserVarUnitParameter" /> and <see cref="GsVariablesHartViewModel.ScaledVarUnitParameter" /> properties.
        /// </summary>
        /// <param name="userVariableUnit">The user variable unit.</param>
        /// <param name="scaledUnit">The scaled unit.</param>
        /// <returns>
        ///   This <see cref="GsVariablesHartViewModelBuilder" />.
        /// </returns>
        public GsVariablesHartViewModelBuilder SetUserScaledUnits(string userVariableUnit, string scaledUnit)
        {
            // Neither of these two parameters gets validation items, and both share one part flag.
            this.Product.UserVarUnitParameter = AddParameter(userVariableUnit);
            this.Product.ScaledVarUnitParameter = AddParameter(scaledUnit);

            this.Parts["SetUserScaledUnits"] = true;

            return this;
        }

        /// <summary>
        ///   Sets the value for the <see cref="GsVariablesHartViewModel.SoftwareFuncActiveParameter" /> property.
        /// </summary>
        /// <param name="softwareFuncActiveParameterName">Name of the software function active parameter.</param>
        /// <returns>
        ///   This <see cref="GsVariablesHartViewModelBuilder" />.
        /// </returns>
        public GsVariablesHartViewModelBuilder SetSoftwareFuncActiveParameter(string softwareFuncActiveParameterName)
        {
            // Only the parameter is registered here; no validation items are set.
            this.Product.SoftwareFuncActiveParameter = AddParameter(softwareFuncActiveParameterName);

            this.Parts["SetSoftwareFuncActiveParameter"] = true;

            return this;
        }

        /// <summary>
        /// This returns the instance held under that name in Product.Parameters, so the typed
        /// property and the collection refer to the same object.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName)
        {
            Product.Parameters.AddParameter(parameterName);
            return Product.Parameters[parameterName];
        }
    }
}
