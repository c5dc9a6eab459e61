/*
 * Fluent builder that assembles a HART variables view model. The constructor creates the product
 * and marks a fixed set of named parts as not yet supplied in Parts. Each Set method passes
 * parameter names to AddParameter, which registers them in the product's Parameters collection and
 * returns the matching view model. The method stores that view model in the product property,
 * usually flags its part as done, and returns the builder so calls can be chained. Parameters are
 * polled by default, but the alert, antenna, tank geometry, reference height and range groups are
 * registered for event listening instead. A null name registers nothing and leaves the property
 * null.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using System.Collections.Generic;
using System.Windows.Data;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Only two product types are created: PrimaryVariablesHartViewModel and
    /// AllVariablesHartViewModel. For any other subclass used as T, the cast of a plain
    /// AllVariablesHartViewModel in the constructor throws InvalidCastException.
    /// </summary>
    public class VariablesHartViewModelBuilder<T> : PageBuilder<T>
        where T : AllVariablesHartViewModel
            
    {
        /// <summary>
        /// Initializes a new instance of the builder for the page of its own name ("PrimaryVariables" or "AllVariables").
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public VariablesHartViewModelBuilder(UipUiTools uipTools, IPage parentPage)
            : this(uipTools, parentPage, typeof(T) == typeof(PrimaryVariablesHartViewModel) ? "PrimaryVariables" : "AllVariables")
        {
        }

        /// <summary>
        /// pageName reaches only the AllVariablesHartViewModel constructor. A
        /// PrimaryVariablesHartViewModel product never receives it.
        /// </summary>
        public VariablesHartViewModelBuilder(UipUiTools uipTools, IPage parentPage, string pageName)
            : base()
        {
            // Every part listed here starts as false, and the matching Set method turns it true.
            // SetScaledVariableCalcMethodParameter has no entry here, so its key appears in Parts
            // only once it is called. The two Bluetooth setters record nothing in Parts.
            Parts["SetAnalogOutputParameters"] = false;
            Parts["SetLevelParameters"] = false;
            Parts["SetDistanceParameters"] = false;
            Parts["SetLevelRateParameters"] = false;
            Parts["SetSignalStrengthParameters"] = false;
            Parts["SetVolumeParameters"] = false;
            Parts["SetSignalQualityParameters"] = false;
            Parts["SetScaledVariableParameters"] = false;
            Parts["SetPvRangeParameters"] = false;
            Parts["SetVariablesParameters"] = false;
            Parts["SetAuxiliaryParameters"] = false;
            Parts["SetAuxiliaryPercentConverter"] = false;
            Parts["SetUserDefinedVariableParameters"] = false;
            Parts["SetTemperatureParameters"] = false;
            Parts["SetAlertParameters"] = false;
            Parts["SetSurfaceNoiseParameter"] = false;
            Parts["SetVariableMappingParameters"] = false;
            Parts["SetTagParameters"] = false;
            Parts["SetAntennaParameters"] = false;
            Parts["SetTankBottomParameters"] = false;
            Parts["SetTypeParameters"] = false;
            Parts["SetTankTopParameters"] = false;
            Parts["SetTankShapeParameters"] = false;
            Parts["SetTankShapeSizeParameters"] = false;
            Parts["SetReferenceHeightParameter"] = false;
            Parts["SetStatusMask"] = false;
            Parts["SetLevelRangeParameters"] = false;
            Parts["SetUllageRangeParameters"] = false;
            Parts["SetDeviceControlInformation"] = false;

            // This is an exact type comparison, so a class derived from
            // PrimaryVariablesHartViewModel takes the else branch.
            if (typeof(T) == typeof(PrimaryVariablesHartViewModel))
            {
                AllVariablesHartViewModel allVariables = new PrimaryVariablesHartViewModel(uipTools, parentPage); 
                // The cast goes through object because C# does not convert a concrete type
                // directly to the type parameter T.
                Product = (T)((object)allVariables);
            }
            else
                Product = (T)((object)new AllVariablesHartViewModel(uipTools, parentPage, pageName));
        }

        public VariablesHartViewModelBuilder<T> SetAnalogOutputParameters(
            string analogOutputValueParameter,
            string analogOutputStatusParameter)
        {
            // Each AddParameter call registers the name in Product.Parameters right away, so
            // parameters are registered in the order these methods are called.
            Product.AnalogOutputValueParameter = AddParameter(analogOutputValueParameter);
            Product.AnalogOutputStatusParameter = AddParameter(analogOutputStatusParameter);
            Parts["SetAnalogOutputParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetLevelParameters(
            string levelParameter,
            string levelStatusParameter)
        {
            Product.LevelValueParameter = AddParameter(levelParameter);
            Product.LevelStatusParameter = AddParameter(levelStatusParameter);
            Parts["SetLevelParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetDistanceParameters(
            string distanceParameter,
            string distanceStatusParameter)
        {
            // The distance names are stored in the product's Ullage properties. There are no
            // separate distance properties.
            Product.UllageValueParameter = AddParameter(distanceParameter);
            Product.UllageStatusParameter = AddParameter(distanceStatusParameter);
            Parts["SetDistanceParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetLevelRateParameters(
            string levelRateParameter,
            string levelRateStatusParameter)
        {
            Product.LevelRateParameter = AddParameter(levelRateParameter);
            Product.LevelRateStatusParameter = AddParameter(levelRateStatusParameter);
            Parts["SetLevelRateParameters"] = true;
            return this;
        }


        public VariablesHartViewModelBuilder<T> SetSignalStrengthParameters(
            string signalStrengthParameter,
            string signalStrengthStatusParameter)
        {
            Product.SignalStrengthParameter = AddParameter(signalStrengthParameter);
            Product.SignalStrengthStatusParameter = AddParameter(signalStrengthStatusParameter);
            Parts["SetSignalStrengthParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetVolumeParameters(
            string volumeParameter,
            string volumeStatusParameter,
            string volumeCalculationMethod)
        {
            Product.VolumeValueParameter = AddParameter(volumeParameter);
            Product.VolumeStatusParameter = AddParameter(volumeStatusParameter);
            Product.VolumeCalculationMethodParameter = AddParameter(volumeCalculationMethod);
            Parts["SetVolumeParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetSignalQualityParameters(
            string signalQualityParameter,
            string signalQualityStatusParameter)
        {
            Product.SignalQualityParameter = AddParameter(signalQualityParameter);
            Product.SignalQualityStatusParameter = AddParameter(signalQualityStatusParameter);
            Parts["SetSignalQualityParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetScaledVariableParameters(
            string scaledVariableNameParameter,
            string scaledVariableValueParameter,
            string scaledVariableStatusParameter)
        {
            // The returned IParameterViewModel must be a ParameterViewModelBase, or this cast
            // throws. A null name yields null, and the cast lets null through.
            Product.ScaledVarNameParameter = (ParameterViewModelBase)AddParameter(scaledVariableNameParameter);
            Product.ScaledVariableParameter = AddParameter(scaledVariableValueParameter);
            Product.ScaledVariableStatusParameter = AddParameter(scaledVariableStatusParameter);
            Parts["SetScaledVariableParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetPvRangeParameters(
            string percentOfRangeValueParameter,
            string percentOfRangeStatusParameter)
        {
            Product.PercentOfRangeParameter = AddParameter(percentOfRangeValueParameter);
            Product.PercentOfRangeStatusParameter = AddParameter(percentOfRangeStatusParameter);
            Parts["SetPvRangeParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetVariablesParameters(
            string secondaryVariable,
            string tertiaryVariable,
            string quaternaryVariable)
        {
            // These three names are registered but assigned to no product property. They are
            // reachable only by name through Product.Parameters.
            AddParameter(secondaryVariable);
            AddParameter(tertiaryVariable);
            AddParameter(quaternaryVariable);
            Parts["SetVariablesParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetAuxiliaryParameters(
            string auxiliaryParameter,
            string percentOfRangeParameter,
            string percentOfRangeStatusParameter)
        {
            // The same cast rule as for the scaled variable name applies to the auxiliary
            // parameter.
            Product.AuxiliaryParameter = (ParameterViewModelBase)AddParameter(auxiliaryParameter);
            Product.PercentOfRangeAuxiliaryParameter = AddParameter(percentOfRangeParameter);
            Product.PercentOfRangeAuxiliaryStatusParameter = AddParameter(percentOfRangeStatusParameter);
            Parts["SetAuxiliaryParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetAuxiliaryPercentConverter(IValueConverter converter)
        {
            // Only the converter is stored. No parameter is registered for this part.
            Product.LabelPercentAuxiliaryConverter = converter;
            Parts["SetAuxiliaryPercentConverter"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetUserDefinedVariableParameters(
            string userDefinedVariableNameParameter,
            string userDefinedVariableValueParameter,
            string userDefinedVariableStatusParameter)
        {
            Product.UserVarNameParameter = (ParameterViewModelBase)AddParameter(userDefinedVariableNameParameter);
            Product.UserDefinedVariableParameter = AddParameter(userDefinedVariableValueParameter);
            Product.UserDefinedVariableStatusParameter = AddParameter(userDefinedVariableStatusParameter);
            Parts["SetUserDefinedVariableParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetTemperatureParameters(
            string temperatureValueParameter,
            string temperatureStatusParameter)
        {
            Product.TemperatureValueParameter = AddParameter(temperatureValueParameter);
            Product.TemperatureStatusParameter = AddParameter(temperatureStatusParameter);
            Parts["SetTemperatureParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetAlertParameters(
            IDictionary<int, uint> alertStatusMask,
            uint alertsCountMask,
            string alertSummaryParameter)
        {
            // The entries are added one by one to the product's existing AlertStatusMask instead
            // of replacing it. A null alertStatusMask throws when the loop starts.
            foreach (KeyValuePair<int, uint> kvp in alertStatusMask)
            {
                Product.AlertStatusMask.Add(kvp);
            }
            Product.AlertsCountMask = alertsCountMask;
            // The alert summary is registered for event listening. The other parameters in this
            // method are not device parameters.
            Product.AlertSummaryParameter = AddParameter( 
                    alertSummaryParameter, 
                    ParameterHandling.EventListening);
            Parts["SetAlertParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetSurfaceNoiseParameter(
            string surfaceNoiseRatioParameter)
        {
            Product.SurfaceParameter = AddParameter(surfaceNoiseRatioParameter);
            Parts["SetSurfaceNoiseParameter"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetVariableMappingParameters(
            string primaryVariableParameter, 
            VariableMappingProvider variableMapping)
        {
            // The primary variable parameter is polled. The mapping provider is stored beside it
            // unchanged.
            Product.PrimaryVariableParameter = AddParameter(primaryVariableParameter);
            Product.MappingProvider = variableMapping;
            Parts["SetVariableMappingParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetTagParameters(
            string tagParameterName, 
            string longTagParameter)
        {
            // Both tag names use the default polling handling.
            Product.TagParameter = AddParameter(
               tagParameterName);

            Product.LongTagParameter = AddParameter(
               longTagParameter);

            Parts["SetTagParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetScaledVariableCalcMethodParameter(string parameterName)
        {
            // The part key written here was not seeded by the constructor, so it enters Parts only
            // through this call.
            Product.ScaledVariableCalcMethodParameter = AddParameter(parameterName);
            Parts["SetScaledVariableCalcMethodParameter"] = true;
            return this;            
        }

        public VariablesHartViewModelBuilder<T> SetStatusMask(IDictionary<ParameterStatusState, uint> mask)
        {
            // The mask maps each ParameterStatusState to a uint value and is handed to the product
            // as is. No parameters are registered.
            Product.StatusMask = mask;
            Parts["SetStatusMask"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetAntennaParameters(
            string antennaTypeParameter,
            string antennaExtensionLengthParameter)
        {
            // Both antenna parameters are registered for event listening instead of polling.
            Product.AntennaTypeParameter = AddParameter(
                antennaTypeParameter, 
                ParameterHandling.EventListening);

            Product.AntennaExtensionLengthParameter = AddParameter(
                antennaExtensionLengthParameter, 
                ParameterHandling.EventListening);
            
            Parts["SetAntennaParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetTankBottomParameters(
            string bottomOffsetParameter,
            string bottomShapeParameter,
            string bottomShapeHeightParameter)
        {
            // Registration order differs from argument order: offset first, then shape height,
            // then shape. All three use event listening.
            Product.TankBottomOffsetParameter = AddParameter(
                bottomOffsetParameter, 
                ParameterHandling.EventListening);

            Product.BottomShapeHeightParameter = AddParameter(
                bottomShapeHeightParameter, 
                ParameterHandling.EventListening);

            Product.TankBottomShapeParameter = AddParameter(
                bottomShapeParameter, 
                ParameterHandling.EventListening);

            Parts["SetTankBottomParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetTypeParameters(
            string mountingTypeParameter,
            string productTypeParameter)
        {
            // Mounting and product type are both registered for event listening.
            Product.MountingTypeParameter = AddParameter(
                mountingTypeParameter, 
                ParameterHandling.EventListening);

            Product.ProductTypeParameter = AddParameter(
                productTypeParameter, 
                ParameterHandling.EventListening);

            Parts["SetTypeParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetTankTopParameters(
            string topShapeParameter,
            string topShapeHeightParameter)
        {
            // Top shape and top shape height are registered in argument order, both for event
            // listening.
            Product.TankTopShapeParameter = AddParameter(
                topShapeParameter,
                ParameterHandling.EventListening);

            Product.TopShapeHeightParameter = AddParameter(
                topShapeHeightParameter,
                ParameterHandling.EventListening);

            Parts["SetTankTopParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetTankShapeParameters(
            string shapeParameter,
            string endShapeParameter)
        {
            // Shape and end shape are both registered for event listening.
            Product.TankShapeParameter = AddParameter(
                shapeParameter,
                ParameterHandling.EventListening);

            Product.TankEndShapeParameter = AddParameter(
                endShapeParameter,
                ParameterHandling.EventListening);

            Parts["SetTankShapeParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetTankShapeSizeParameters(
            string shapeHeightParameter,
            string shapeWidthParameter,
            string endShapeLengthParameter)
        {
            // Height, width and end shape length are registered in that order, all for event
            // listening.
            Product.TankShapeHeightParameter = AddParameter(
                shapeHeightParameter,
                ParameterHandling.EventListening);

            Product.TankShapeWidthParameter = AddParameter(
                shapeWidthParameter,
                ParameterHandling.EventListening);

            Product.EndShapeLengthParameter = AddParameter(
                endShapeLengthParameter,
                ParameterHandling.EventListening);

            Parts["SetTankShapeSizeParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetReferenceHeightParameter(string referenceHeightParameter)
        {
            // The reference height is a single parameter registered for event listening.
            Product.ReferenceHeightParameter = AddParameter(
                referenceHeightParameter,
                ParameterHandling.EventListening);

            Parts["SetReferenceHeightParameter"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetLevelRangeParameters(
            string lowerRangeParameter,
            string upperRangeParameter)
        {
            // The lower level range bound is registered before the upper one, both for event
            // listening.
            Product.LevelLowerRangeParameter = AddParameter(
                lowerRangeParameter,
                ParameterHandling.EventListening);

            Product.LevelUpperRangeParameter = AddParameter(
                upperRangeParameter,
                ParameterHandling.EventListening);

            Parts["SetLevelRangeParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetUllageRangeParameters(
            string lowerRangeParameter,
            string upperRangeParameter)
        {
            // The ullage range bounds mirror the level range: lower first, then upper, both for
            // event listening.
            Product.UllageLowerRangeParameter = AddParameter(
                lowerRangeParameter,
                ParameterHandling.EventListening);

            Product.UllageUpperRangeParameter = AddParameter(
                upperRangeParameter,
                ParameterHandling.EventListening);

            Parts["SetUllageRangeParameters"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetDeviceControlInformation(
            DeviceControlTransmitterHeadType transmitterHeadType, 
            IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            // This stores the head type and the information provider only. No parameter is
            // registered.
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;
            Parts["SetDeviceControlInformation"] = true;
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetBluetoothParameters(
            string bluetoothRadioStatusParameter,
            string bluetoothConnectionStatusParameter)
        {
            // Both Bluetooth status parameters are polled. This method does not mark anything in
            // Parts.
            Product.BluetoothRadioStatusParameter = AddParameter(bluetoothRadioStatusParameter);
            Product.BluetoothConnectionStatusParameter = AddParameter(bluetoothConnectionStatusParameter);
            return this;
        }

        public VariablesHartViewModelBuilder<T> SetBluetoothConfigParameter(
            string configurationParameter,
            uint bluetoothMask)
        {
            // The configuration parameter is polled and stored together with the Bluetooth mask.
            // Like SetBluetoothParameters, this method leaves Parts unchanged.
            Product.DeviceConfigParameter = AddParameter(configurationParameter);
            Product.BluetoothMask = bluetoothMask;
            return this;
        }

        /// <summary>
        /// Returns null without touching Parameters when the name is null, which lets callers skip
        /// an optional parameter. An empty string is not null, so it is passed on for registration.
        /// </summary>
        private IParameterViewModel AddParameter(
            string parameterName,
            ParameterHandling parameterHandling = ParameterHandling.Polling)
        {
            if (parameterName == null)
                return null;

            // The handling mode is fixed when the parameter is added. Polling applies unless the
            // caller passes EventListening.
            Product.Parameters.AddParameter(
                               parameterName,
                               parameterHandling);

            // The result is read back from the collection by name, so the caller gets whatever
            // view model Parameters holds for that name.
            return Product.Parameters[parameterName];
        }
    }
}
