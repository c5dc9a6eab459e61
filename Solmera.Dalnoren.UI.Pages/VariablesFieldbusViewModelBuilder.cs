/*
 * Builds a fieldbus variables page view model step by step. The constructor creates the product
 * and marks a fixed set of named parts as not yet supplied. Each chained setter registers device
 * parameters by name on the product's parameter collection, stores the returned view models on the
 * product, sets its part flag to true and returns the builder. All registration goes through
 * AddParameter, which skips null names, so an omitted parameter leaves the matching product
 * property null. Geometry, antenna, alert and reference height parameters use OnChange handling;
 * the rest use the default OnRequest handling.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using System.Collections.Generic;
using System.Windows.Data;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// The generic argument decides which concrete view model is built, and the constraint lets
    /// every setter reach the AllVariablesFieldbusViewModel members through Product.
    /// </summary>
    public class VariablesFieldbusViewModelBuilder<T> : PageBuilder<T> where T : AllVariablesFieldbusViewModel
    {
        #region Constructors
        /// <summary>
        /// Every part flag starts as false, so the base builder's Parts map shows which setters
        /// have been called. SetTagParameter and SetScaledVariableCalcMethodParameter are not set
        /// to false here, so their keys are only written when those setters run.
        /// </summary>
        public VariablesFieldbusViewModelBuilder(UipUiTools uipTools, IPage parentPage, string pageName) : base()
        {
            Parts["SetLabelReference"] = false;

            Parts["SetLevelParameters"] = false;
            Parts["SetDistanceParameters"] = false;
            Parts["SetLevelRateParameters"] = false;
            Parts["SetSignalStrengthParameters"] = false;
            Parts["SetVolumeParameters"] = false;
            Parts["SetSignalQualityParameters"] = false;
            Parts["SetScaledVariableParameters"] = false;
            Parts["SetAuxiliaryParameters"] = false;
            Parts["SetAuxiliaryPercentConverter"] = false;
            Parts["SetUserDefinedVariableParameters"] = false;
            Parts["SetTemperatureParameters"] = false;
            Parts["SetAlertParameters"] = false;
            Parts["SetBlockModeParameters"] = false;
            Parts["SetSurfaceNoiseParameter"] = false;
            Parts["SetVariableAssignmentParameters"] = false;

            Parts["SetAntennaParameters"] = false;
            Parts["SetTankBottomParameters"] = false;
            Parts["SetTypeParameters"] = false;
            Parts["SetTankTopParameters"] = false;
            Parts["SetTankShapeParameters"] = false;
            Parts["SetTankShapeSizeParameters"] = false;

            Parts["SetReferenceHeightParameter"] = false;
            Parts["SetStatusMask"] = false;

			Parts["SetDeviceControlInformation"] = false;

			// Because of the exact type test, T must be either PrimaryVariablesFieldbusViewModel
			// or AllVariablesFieldbusViewModel itself. For any other subclass, the else branch
			// creates a plain AllVariablesFieldbusViewModel, and the cast to T fails at run time
			// with InvalidCastException.
			if (typeof(T) == typeof(PrimaryVariablesFieldbusViewModel))
            {
                // Holding the instance in a base-typed variable first lets the compiler accept the
                // cast to T. C# allows an explicit conversion to a type parameter from its
                // constraint class or that class's bases, but not from a derived class. pageName
                // is not passed to this constructor.
                AllVariablesFieldbusViewModel model = new PrimaryVariablesFieldbusViewModel(uipTools, parentPage);
                Product = (T)model;
            }
            else
            {
                // Only this branch uses pageName.
                Product = (T)new AllVariablesFieldbusViewModel(uipTools, parentPage, pageName);
            }
        }
        #endregion

        #region Property
        #region Variable Label
        /// <summary>
        /// Writes straight into the product's existing Label object; no parameter is registered.
        /// </summary>
        public VariablesFieldbusViewModelBuilder<T> SetLabelReference(string labelReference)
        {
            Product.Label.Reference = labelReference;
            Parts["SetLabelReference"] = true;
            return this;
        }
        #endregion

        #region Variable Value
        /// <summary>
        /// Value and status are registered as two separate parameters. Passing null for either
        /// leaves only that property null, while the other is still registered and the part is
        /// still marked as set.
        /// </summary>
        public VariablesFieldbusViewModelBuilder<T> SetLevelParameters(string levelParameter, string levelStatusParameter)
        {
            Product.LevelValueParameter = AddParameter(levelParameter);
            Product.LevelStatusParameter = AddParameter(levelStatusParameter);
            Parts["SetLevelParameters"] = true;
            return this;
        }

        /// <summary>
        /// The distance arguments are stored on the product's Ullage properties.
        /// </summary>
        public VariablesFieldbusViewModelBuilder<T> SetDistanceParameters(string distanceParameter, string distanceStatusParameter)
        {
            Product.UllageValueParameter = AddParameter(distanceParameter);
            Product.UllageStatusParameter = AddParameter(distanceStatusParameter);
            Parts["SetDistanceParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetLevelRateParameters(string levelRateParameter, string levelRateStatusParameter)
        {
            Product.LevelRateParameter = AddParameter(levelRateParameter);
            Product.LevelRateStatusParameter = AddParameter(levelRateStatusParameter);
            Parts["SetLevelRateParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetSignalStrengthParameters(string signalStrengthParameter, string signalStrengthStatusParameter)
        {
            Product.SignalStrengthParameter = AddParameter(signalStrengthParameter);
            Product.SignalStrengthStatusParameter = AddParameter(signalStrengthStatusParameter);
            Parts["SetSignalStrengthParameters"] = true;
            return this;
        }

        /// <summary>
        /// Registers three parameters in argument order (value, status, then calculation method),
        /// each with OnRequest handling.
        /// </summary>
        public VariablesFieldbusViewModelBuilder<T> SetVolumeParameters(string volumeParameter, string volumeStatusParameter, string volumeCalculationMethod)
        {
            Product.VolumeValueParameter = AddParameter(volumeParameter);
            Product.VolumeStatusParameter = AddParameter(volumeStatusParameter);
            Product.VolumeCalculationMethodParameter = AddParameter(volumeCalculationMethod);
            Parts["SetVolumeParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetSignalQualityParameters(string signalQualityParameter, string signalQualityStatusParameter)
        {
            Product.SignalQualityParameter = AddParameter(signalQualityParameter);
            Product.SignalQualityStatusParameter = AddParameter(signalQualityStatusParameter);
            Parts["SetSignalQualityParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetScaledVariableParameters(string scaledVariableNameParameter, string scaledVariableValueParameter, string scaledVariableStatusParameter)
        {
            // The name property has the concrete ParameterViewModelBase type, so the interface
            // result is cast. A null name gives null, which passes the cast, but a registered view
            // model of another type would throw InvalidCastException.
            Product.ScaledVarNameParameter = (ParameterViewModelBase)AddParameter(scaledVariableNameParameter);
            Product.ScaledVariableParameter = AddParameter(scaledVariableValueParameter);
            Product.ScaledVariableStatusParameter = AddParameter(scaledVariableStatusParameter);
            Parts["SetScaledVariableParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetAuxiliaryParameters(string auxiliaryParameter, string percentOfRangeParameter, string percentOfRangeStatusParameter)
        {
            // Same cast as for the scaled variable name, because the auxiliary property also needs
            // a ParameterViewModelBase.
            Product.AuxiliaryParameter = (ParameterViewModelBase)AddParameter(auxiliaryParameter);
            Product.PercentOfRangeAuxiliaryParameter = AddParameter(percentOfRangeParameter);
            Product.PercentOfRangeAuxiliaryStatusParameter = AddParameter(percentOfRangeStatusParameter);
            Parts["SetAuxiliaryParameters"] = true;
            return this;
        }

        /// <summary>
        /// Stores a WPF binding converter for the auxiliary percent label. Nothing is registered,
        /// so this can be called before or after SetAuxiliaryParameters.
        /// </summary>
        public VariablesFieldbusViewModelBuilder<T> SetAuxiliaryPercentConverter(IValueConverter converter)
        {
            Product.LabelPercentAuxiliaryConverter = converter;
            Parts["SetAuxiliaryPercentConverter"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetUserDefinedVariableParameters(string userDefinedVariableNameParameter, string userDefinedVariableValueParameter, string userDefinedVariableStatusParameter)
        {
            // Same cast and null behaviour as for the scaled and auxiliary name parameters.
            Product.UserVarNameParameter = (ParameterViewModelBase)AddParameter(userDefinedVariableNameParameter);
            Product.UserDefinedVariableParameter = AddParameter(userDefinedVariableValueParameter);
            Product.UserDefinedVariableStatusParameter = AddParameter(userDefinedVariableStatusParameter);
            Parts["SetUserDefinedVariableParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetTemperatureParameters(string temperatureValueParameter, string temperatureStatusParameter)
        {
            Product.TemperatureValueParameter = AddParameter(temperatureValueParameter);
            Product.TemperatureStatusParameter = AddParameter(temperatureStatusParameter);
            Parts["SetTemperatureParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetAlertParameters(IDictionary<int, uint> alertStatusMask, uint alertsCountMask, string alertSummaryParameter)
        {
            // Entries are added one by one through the ICollection interface instead of assigning
            // the dictionary, so they join whatever AlertStatusMask already holds. A null
            // alertStatusMask throws NullReferenceException in the foreach before the count mask
            // or summary parameter is set.
            foreach (var item in alertStatusMask)
            {
                ((ICollection<KeyValuePair<int, uint>>)Product.AlertStatusMask).Add(item);
            }
            Product.AlertsCountMask = alertsCountMask;
            // The alert summary is registered with OnChange handling instead of the default
            // OnRequest.
            Product.AlertSummaryParameter = AddParameter(alertSummaryParameter, ParameterHandling.OnChange);
            Parts["SetAlertParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetBlockModeParameters(string rbBlockModeParameter, string mtbBlockModeParameter, string rtbBlockModeParameter)
        {
            // Each of the three block mode parameters is registered independently, so any of them
            // may be null without affecting the others.
            Product.RbBlockModeParameter = AddParameter(rbBlockModeParameter);
            Product.MtbBlockModeParameter = AddParameter(mtbBlockModeParameter);
            Product.RtbBlockModeParameter = AddParameter(rtbBlockModeParameter);
            Parts["SetBlockModeParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetSurfaceNoiseParameter(string surfaceNoiseRatioParameter)
        {
            Product.SurfaceParameter = AddParameter(surfaceNoiseRatioParameter);
            Parts["SetSurfaceNoiseParameter"] = true;
            return this;
        }

        /// <summary>
        /// Only the assignment name goes through AddParameter; the mapping provider is stored on
        /// the product as given.
        /// </summary>
        public VariablesFieldbusViewModelBuilder<T> SetVariableAssignmentParameters(string variableAssignmentParameter, VariableMappingProvider variableMapping)
        {
            Product.PrimaryVariableParameter = AddParameter(variableAssignmentParameter);
            Product.MappingProvider = variableMapping;
            Parts["SetVariableAssignmentParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetTagParameter(string tagParameterName)
        {
            Product.TagParameter = AddParameter(tagParameterName);
            Parts["SetTagParameter"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetScaledVariableCalcMethodParameter(string parameterName)
        {
            Product.ScaledVariableCalcMethodParameter = AddParameter(parameterName);
            Parts["SetScaledVariableCalcMethodParameter"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetStatusMask(IDictionary<ParameterStatusState, uint> mask)
        {
            // The product keeps the caller's dictionary reference itself, unlike
            // SetAlertParameters, which adds entries into the product's own mask. Later changes
            // the caller makes to mask are therefore seen through the product.
            Product.StatusMask = mask;
            Parts["SetStatusMask"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetAntennaParameters(string antennaTypeParameter, string antennaExtensionLengthParameter)
        {
            // This setter and all of the tank geometry setters below register their parameters
            // with OnChange handling.
            Product.AntennaTypeParameter = AddParameter(antennaTypeParameter, ParameterHandling.OnChange);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtensionLengthParameter, ParameterHandling.OnChange);
            Parts["SetAntennaParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetTankBottomParameters(string bottomOffsetParameter, string bottomShapeParameter, string bottomShapeHeightParameter)
        {
            // Registration order is offset, shape height, then shape, which differs from the
            // argument order.
            Product.TankBottomOffsetParameter = AddParameter(bottomOffsetParameter, ParameterHandling.OnChange);
            Product.BottomShapeHeightParameter = AddParameter(bottomShapeHeightParameter, ParameterHandling.OnChange);
            Product.TankBottomShapeParameter = AddParameter(bottomShapeParameter, ParameterHandling.OnChange);
            Parts["SetTankBottomParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetTypeParameters(string mountingTypeParameter, string productTypeParameter)
        {
            Product.MountingTypeParameter = AddParameter(mountingTypeParameter, ParameterHandling.OnChange);
            Product.ProductTypeParameter = AddParameter(productTypeParameter, ParameterHandling.OnChange);
            Parts["SetTypeParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetTankTopParameters(string topShapeParameter, string topShapeHeightParameter)
        {
            Product.TankTopShapeParameter = AddParameter(topShapeParameter, ParameterHandling.OnChange);
            Product.TopShapeHeightParameter = AddParameter(topShapeHeightParameter, ParameterHandling.OnChange);
            Parts["SetTankTopParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetTankShapeParameters(string shapeParameter, string endShapeParameter)
        {
            Product.TankShapeParameter = AddParameter(shapeParameter, ParameterHandling.OnChange);
            Product.TankEndShapeParameter = AddParameter(endShapeParameter, ParameterHandling.OnChange);
            Parts["SetTankShapeParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetTankShapeSizeParameters(string shapeHeightParameter, string shapeWidthParameter, string endShapeLengthParameter)
        {
            // Height, width and end length are registered separately, so a null name leaves only
            // that one dimension unset.
            Product.TankShapeHeightParameter = AddParameter(shapeHeightParameter, ParameterHandling.OnChange);
            Product.TankShapeWidthParameter = AddParameter(shapeWidthParameter, ParameterHandling.OnChange);
            Product.EndShapeLengthParameter = AddParameter(endShapeLengthParameter, ParameterHandling.OnChange);
            Parts["SetTankShapeSizeParameters"] = true;
            return this;
        }

        public VariablesFieldbusViewModelBuilder<T> SetReferenceHeightParameter(string referenceHeightParameter)
        {
            // Reference height is registered on its own with OnChange handling, like the geometry
            // parameters.
            Product.ReferenceHeightParameter = AddParameter(referenceHeightParameter, ParameterHandling.OnChange);
            Parts["SetReferenceHeightParameter"] = true;
            return this;
        }

		/// <summary>
		/// Stores the head type and provider on the product without registering any parameter, so
		/// setting the part flag is the only other effect.
		/// </summary>
		public VariablesFieldbusViewModelBuilder<T> SetDeviceControlInformation(DeviceControlTransmitterHeadType transmitterHeadType, IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;
            Parts["SetDeviceControlInformation"] = true;
            return this;
        }
        #endregion
        #endregion Property

        #region Helper methods
        /// <summary>
        /// Defaults to OnRequest handling when a setter passes no handling mode.
        /// </summary>
        IParameterViewModel AddParameter(string parameterName, ParameterHandling parameterHandling = ParameterHandling.OnRequest)
        {
            // Returning null without touching the collection is how every setter leaves an
            // optional parameter unset.
            if (parameterName == null) return null;
            Product.Parameters.AddParameter(parameterName, parameterHandling);
            // The view model is read back from the collection by the same name, so the setter
            // receives whatever the collection holds under that key after the add.
            return Product.Parameters[parameterName];
        }
        #endregion
    }
}
