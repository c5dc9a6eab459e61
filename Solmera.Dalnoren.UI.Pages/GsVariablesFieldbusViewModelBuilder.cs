/*
 * Builds the fieldbus variables page. The constructor creates the view model and registers eight
 * step flags in Parts, all set to false. Each fluent setter fills its part of the product and sets
 * its flag. Each unit setter pairs a fieldbus unit parameter with the name of a device unit
 * parameter; the fieldbus parameter's allowed items are replaced by the supplied list. The page
 * invalidates those device parameters after changes are applied. Mask setters store their strings
 * unchanged, and the scratch parameter setter connects the page's selection handling.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsVariablesFieldbusViewModelBuilder : PageBuilder<GsVariablesFieldbusViewModel>
    {
        //===========================constructor==========================
        //================================public======================
        public GsVariablesFieldbusViewModelBuilder(
            UipUiTools uipTools,
            IPage parentPage,
            bool isOptional)
        {
            // Each flag starts false and is set true only by its matching setter, so Parts records
            // which steps were not run.
            Parts["SetHostDataScratchParameter"] = false;
            Parts["SetLengthUnits"] = false;
            Parts["SetVolumeUnits"] = false;
            Parts["SetTemperatureUnits"] = false;
            Parts["SetVelocityUnits"] = false;
            Parts["SetLevelDistanceVolumeMasks"] = false;
            Parts["SetScaledSignalRangeMasks"] = false;
            Parts["SetUserDefinedVariableMask"] = false;

            // The view model's constructor has already set up the unsupported-variable
            // placeholder, so it is ready before any setter runs.
            Product = new GsVariablesFieldbusViewModel(uipTools, parentPage, isOptional);
        }
        //============================functions===========================
        //==================================public=====================
        public GsVariablesFieldbusViewModelBuilder SetHostDataScratchParameter(string hostDataScratchParameterName)
        {
            // Assigning through the property also subscribes the page's selection handler to this
            // parameter.
            Product.HostDataScratchParameter = AddParameter(hostDataScratchParameterName);

            Parts["SetHostDataScratchParameter"] = true;
            return this;
        }
        public GsVariablesFieldbusViewModelBuilder SetLengthUnits(
            string fieldbusLengthUnitsParameter,
            string lengthUnitsParameter,
            List<ParameterValidationEntry<uint>> lengthValidationItems)
        {
            // Registered with default handling, unlike the read and write split used by the
            // user-defined-variable builders.
            Product.FieldbusLengthUnitsParameter = AddParameter(fieldbusLengthUnitsParameter);
            ((ValueWithItemsParameterValidation<uint>)Product.FieldbusLengthUnitsParameter.ValidationInfo).Items = lengthValidationItems;
            // The validation info must be a ValueWithItemsParameterValidation<uint>, or the cast
            // above throws InvalidCastException. The supplied list replaces its Items rather than
            // adding to them. The device parameter name stored here is later used by
            // ApplyChangesCallback.
            Product.LengthUnitsParameterName = lengthUnitsParameter;
            
            Parts["SetLengthUnits"] = true;
            return this;
        }
        public GsVariablesFieldbusViewModelBuilder SetVolumeUnits(
            string fieldbusVolumeUnitsParameter,
            string volumeUnitsParameter,
            List<ParameterValidationEntry<uint>> volumeValidationItems)
        {
            // Works the same way as SetLengthUnits, this time for the volume unit pair.
            Product.FieldbusVolumeUnitsParameter = AddParameter(fieldbusVolumeUnitsParameter);
            ((ValueWithItemsParameterValidation<uint>)Product.FieldbusVolumeUnitsParameter.ValidationInfo).Items = volumeValidationItems;
            Product.VolumeUnitsParameterName = volumeUnitsParameter;
            
            Parts["SetVolumeUnits"] = true;
            return this;
        }
        public GsVariablesFieldbusViewModelBuilder SetTemperatureUnits(
            string fieldbusTemperatureUnitsParameter,
            string temperatureUnitsParameter,
            List<ParameterValidationEntry<uint>> temperatureValidationItems)
        {
            // Works the same way as SetLengthUnits, this time for the temperature unit pair.
            Product.FieldbusTemperatureUnitsParameter = AddParameter(fieldbusTemperatureUnitsParameter);
            ((ValueWithItemsParameterValidation<uint>)Product.FieldbusTemperatureUnitsParameter.ValidationInfo).Items = temperatureValidationItems;
            Product.TemperatureUnitsParameterName = temperatureUnitsParameter;
            
            Parts["SetTemperatureUnits"] = true;
            return this;
        }
        public GsVariablesFieldbusViewModelBuilder SetVelocityUnits(
            string fieldbusVelocityUnitsParameter,
            string velocityUnitsParameter,
            List<ParameterValidationEntry<uint>> velocityValidationItems)
        {
            // Works the same way as SetLengthUnits, this time for the velocity unit pair.
            Product.FieldbusVelocityUnitsParameter = AddParameter(fieldbusVelocityUnitsParameter);
            ((ValueWithItemsParameterValidation<uint>)Product.FieldbusVelocityUnitsParameter.ValidationInfo).Items = velocityValidationItems;
            Product.VelocityUnitsParameterName = velocityUnitsParameter;
            
            Parts["SetVelocityUnits"] = true;
            return this;
        }

        public GsVariablesFieldbusViewModelBuilder SetLevelDistanceVolumeMasks(
            string maskLevel,
            string maskDistance,
            string maskVolume)
        {
            // Mask strings are stored exactly as given, without parsing or checks.
            Product.MapLevelString = maskLevel;
            Product.MapDistanceString = maskDistance;
            Product.MapVolumeString = maskVolume;

            Parts["SetLevelDistanceVolumeMasks"] = true;
            return this;
        }
        public GsVariablesFieldbusViewModelBuilder SetScaledSignalRangeMasks(
            string maskScaledVariable,
            string maskSignalQuality,
            string maskPercentRangeAuxiliary)
        {
            Product.MapScaledVariableString = maskScaledVariable;
            Product.MapSignalQualityString = maskSignalQuality;
            Product.MapPercentRangeAuxiliaryString = maskPercentRangeAuxiliary;

            Parts["SetScaledSignalRangeMasks"] = true;
            return this;
        }
        public GsVariablesFieldbusViewModelBuilder SetUserDefinedVariableMask(
            string maskUserDefinedVariable)
        {
            // Like the other masks, this string is stored without any parsing or checks.
            Product.MapUserDefinedVariableString = maskUserDefinedVariable;

            Parts["SetUserDefinedVariableMask"] = true;
            return this;
        }
        //=========================private internal=======================

        private IParameterViewModel AddParameter(string parameterName)
        {
            // Registers the name with the collection's default handling and returns the entry
            // stored under that name. This builder derives from PageBuilder directly, so it has
            // its own AddParameter instead of the user-defined-variable base's version.
            Product.Parameters.AddParameter(parameterName);
            return Product.Parameters[parameterName];
        }
    }
}
