using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Represents a builder for the Level Verification view model.
    /// </summary>
    /// <seealso cref="Solmera.Dalnoren.UI.Pages.PageBuilder{Solmera.Dalnoren.UI.Pages.LevelVerificationViewModel}" />
    public class LevelVerificationViewModelBuilder : PageBuilder<LevelVerificationViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LevelVerificationViewModelBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">The user interface process tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public LevelVerificationViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // The product exists before any Set method runs, because every Set method assigns to
            // its properties.
            Product = new LevelVerificationViewModel(uipTools, parentPage);
            // Each entry is keyed by the name of the Set method that flips it to true, so the key
            // strings here and in the methods must match exactly.
            Parts["SetPercentOfRangeParameters"] = false;
            Parts["SetCurrentParameters"] = false;
            Parts["SetVariableAssignmentParameters"] = false;
            Parts["SetLevelParameters"] = false;
            Parts["SetDistanceParameters"] = false;
            Parts["SetLevelRateParameters"] = false;
            Parts["SetSignalStrengthParameters"] = false;
            Parts["SetVolumeParameters"] = false;
            Parts["SetAuxiliaryParameters"] = false;
            Parts["SetSignalQualityParameters"] = false;
            Parts["SetTemperatureParameters"] = false;
            Parts["SetScaledVariableParameters"] = false;
            Parts["SetUserDefinedVariableParameters"] = false;
            Parts["SetLevelRangeParameters"] = false;
            Parts["SetDistanceRangeParameters"] = false;
            Parts["SetAntennaParameters"] = false;
            Parts["SetBottomParameters"] = false;
            Parts["SetTypeParameters"] = false;
            Parts["SetHeightParameters"] = false;
            Parts["SetTopEndParameters"] = false;
            Parts["SetShapeAndWidthParameters"] = false;
            Parts["SetDeviceControlInformation"] = false;
        }

        /// <summary>
        /// Sets the percent of range parameters for both, value and status.
        /// </summary>
        /// <param name="percentOfRangeValueParameter">The percent of range value parameter.</param>
        /// <param name="percentOfRangeStatusParameter">The percent of range status parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetPercentOfRangeParameters(string percentOfRangeValueParameter, string percentOfRangeStatusParameter)
        {
            // AddParameter returns null for a null name, so a step called with null leaves that
            // property null but still counts as done.
            Product.PercOfRangeValueParameter = AddParameter(percentOfRangeValueParameter, ParameterHandling.Read);
            Product.PercOfRangeStatusParameter = AddParameter(percentOfRangeStatusParameter, ParameterHandling.Read);

            // Calling the method again overwrites the properties; the flag simply stays true.
            Parts["SetPercentOfRangeParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the current parameters for both, value and status.
        /// </summary>
        /// <param name="currentValueParameter">The current value parameter.</param>
        /// <param name="currentStatusParameter">The current status parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetCurrentParameters(string currentValueParameter, string currentStatusParameter)
        {
            Product.CurrentValueParameter = AddParameter(currentValueParameter, ParameterHandling.Read);
            Product.CurrentStatusParameter = AddParameter(currentStatusParameter, ParameterHandling.Read);

            Parts["SetCurrentParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the parameters associated with the variable assignment for the tank graphic view.
        /// </summary>
        /// <param name="variableAssignments">The assignments.</param>
        /// <param name="mappingProvider">The variable mapping provider.</param>
        /// <param name="distanceAssignmentConstant">The distance assignment constant.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetVariableAssignmentParameters(IList<string> variableAssignments, VariableMappingProvider mappingProvider, int distanceAssignmentConstant)
        {
            // Expects at least four entries, read by position: index 0 is the PV assignment and
            // indexes 1 to 3 are the three variable maps.
            Product.PVAssignmentParameter = AddParameter(variableAssignments[0], ParameterHandling.Read);
            Product.VarMap1Parameter = AddParameter(variableAssignments[1], ParameterHandling.Read);
            Product.VarMap2Parameter = AddParameter(variableAssignments[2], ParameterHandling.Read);
            Product.VarMap3Parameter = AddParameter(variableAssignments[3], ParameterHandling.Read);

            // The provider and the constant are stored as given and are not registered in
            // Parameters, since they are not device parameters.
            Product.MappingProvider = mappingProvider;
            Product.DistanceAssignmentValue = distanceAssignmentConstant;

            Parts["SetVariableAssignmentParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the level parameters for both, value and status.
        /// </summary>
        /// <param name="levelValueParameter">The level value parameter.</param>
        /// <param name="levelStatusParameter">The level status parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetLevelParameters(string levelValueParameter, string levelStatusParameter)
        {
            Product.LevelValueParameter = AddParameter(levelValueParameter, ParameterHandling.Read);
            Product.LevelStatusParameter = AddParameter(levelStatusParameter, ParameterHandling.Read);

            Parts["SetLevelParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the distance parameters for both, value and status.
        /// </summary>
        /// <param name="distanceValueParameter">The distance value parameter.</param>
        /// <param name="distanceStatusParameter">The distance status parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetDistanceParameters(string distanceValueParameter, string distanceStatusParameter)
        {
            // Distance values are stored on the Ullage properties of the view model.
            Product.UllageValueParameter = AddParameter(distanceValueParameter, ParameterHandling.Read);
            Product.UllageStatusParameter = AddParameter(distanceStatusParameter, ParameterHandling.Read);

            Parts["SetDistanceParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the level rate parameters for both, value and status.
        /// </summary>
        /// <param name="levelRateValueParameter">The level rate value parameter.</param>
        /// <param name="levelRateStatusParameter">The level rate status parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetLevelRateParameters(string levelRateValueParameter, string levelRateStatusParameter)
        {
            Product.LevelRateValueParameter = AddParameter(levelRateValueParameter, ParameterHandling.Read);
            Product.LevelRateStatusParameter = AddParameter(levelRateStatusParameter, ParameterHandling.Read);

            Parts["SetLevelRateParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the signal strength parameters for both, value and status.
        /// </summary>
        /// <param name="signalStrengthValueParameter">The signal strength value parameter.</param>
        /// <param name="signalStrengthStatusParameter">The signal strength status parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetSignalStrengthParameters(string signalStrengthValueParameter, string signalStrengthStatusParameter)
        {
            Product.SignalStrengthValueParameter = AddParameter(signalStrengthValueParameter, ParameterHandling.Read);
            Product.SignalStrengthStatusParameter = AddParameter(signalStrengthStatusParameter, ParameterHandling.Read);

            Parts["SetSignalStrengthParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the volume parameters for both, value and status.
        /// </summary>
        /// <param name="volumeValueParameter">The volume value parameter.</param>
        /// <param name="volumeStatusParameter">The volume status parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetVolumeParameters(string volumeValueParameter, string volumeStatusParameter)
        {
            Product.VolumeValueParameter = AddParameter(volumeValueParameter, ParameterHandling.Read);
            Product.VolumeStatusParameter = AddParameter(volumeStatusParameter, ParameterHandling.Read);

            Parts["SetVolumeParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the auxiliary percent of range parameters for both, value and status.
        /// </summary>
        /// <param name="auxiliaryPercentOrRangeParameter">The auxiliary percent of range value parameter.</param>
        /// <param name="auxiliaryPercentOfRangeStatusParameter">The auxiliary percent of range status parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetAuxiliaryParameters(string auxiliaryPercentOrRangeParameter, string auxiliaryPercentOfRangeStatusParameter)
        {
            Product.AuxPercOfRangeValueParameter = AddParameter(auxiliaryPercentOrRangeParameter, ParameterHandling.Read);
            Product.AuxPercOfRangeStatusParameter = AddParameter(auxiliaryPercentOfRangeStatusParameter, ParameterHandling.Read);

            Parts["SetAuxiliaryParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the signal quality parameters for both, value and status.
        /// </summary>
        /// <param name="signalQualityValueParameter">The signal quality value parameter.</param>
        /// <param name="signalQualityStatusParameter">The signal quality status parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetSignalQualityParameters(string signalQualityValueParameter, string signalQualityStatusParameter)
        {
            Product.SignalQualityValueParameter = AddParameter(signalQualityValueParameter, ParameterHandling.Read);
            Product.SignalQualityStatusParameter = AddParameter(signalQualityStatusParameter, ParameterHandling.Read);

            Parts["SetSignalQualityParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the temperature parameters for both, value and status.
        /// </summary>
        /// <param name="temperatureValueParameter">The temperature value parameter.</param>
        /// <param name="temperatureStatusParameter">The temperature status parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetTemperatureParameters(string temperatureValueParameter, string temperatureStatusParameter)
        {
            Product.TemperatureValueParameter = AddParameter(temperatureValueParameter, ParameterHandling.Read);
            Product.TemperatureStatusParameter = AddParameter(temperatureStatusParameter, ParameterHandling.Read);

            Parts["SetTemperatureParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the scaled variable parameters for the name, the value and the status.
        /// </summary>
        /// <param name="scaledVariableNameParameter">The scaled variable name parameter.</param>
        /// <param name="scaledVariableValueParameter">The scaled variable value parameter.</param>
        /// <param name="scaledVariableStatusParameter">The scaled variable status parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetScaledVariableParameters(string scaledVariableNameParameter, string scaledVariableValueParameter, string scaledVariableStatusParameter)
        {
            Product.ScaledVarNameParameter = AddParameter(scaledVariableNameParameter, ParameterHandling.Read);
            Product.ScaledVariableValueParameter = AddParameter(scaledVariableValueParameter, ParameterHandling.Read);
            Product.ScaledVariableStatusParameter = AddParameter(scaledVariableStatusParameter, ParameterHandling.Read);

            Parts["SetScaledVariableParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the user defined variable parameters for the name, value and status.
        /// </summary>
        /// <param name="userDefinedVariableNameParameter">The user defined variable name parameter.</param>
        /// <param name="userDefinedVariableValueParameter">The user defined variable value parameter.</param>
        /// <param name="userDefinedVariableStatusParameter">The user defined variable status parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetUserDefinedVariableParameters(string userDefinedVariableNameParameter, string userDefinedVariableValueParameter, string userDefinedVariableStatusParameter)
        {
            Product.UserVarNameParameter = AddParameter(userDefinedVariableNameParameter, ParameterHandling.Read);
            Product.UserDefVariableValueParameter = AddParameter(userDefinedVariableValueParameter, ParameterHandling.Read);
            Product.UserDefVariableStatusParameter = AddParameter(userDefinedVariableStatusParameter, ParameterHandling.Read);

            Parts["SetUserDefinedVariableParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the level range parameters for both, lower and upper.
        /// </summary>
        /// <param name="lowerRangeParameter">The lower range parameter.</param>
        /// <param name="upperRangeParameter">The upper range parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetLevelRangeParameters(string lowerRangeParameter, string upperRangeParameter)
        {
            // Unlike the value and status steps, the range limits are registered as ReadWrite so
            // the page can write them back to the device.
            Product.LevelLRVParameter = AddParameter(lowerRangeParameter, ParameterHandling.ReadWrite);
            Product.LevelURVParameter = AddParameter(upperRangeParameter, ParameterHandling.ReadWrite);

            Parts["SetLevelRangeParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the distance range parameters for both, lower and upper.
        /// </summary>
        /// <param name="lowerRangeParameter">The lower range parameter.</param>
        /// <param name="upperRangeParameter">The upper range parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetDistanceRangeParameters(string lowerRangeParameter, string upperRangeParameter)
        {
            // Also registered as ReadWrite, matching the level range.
            Product.UllageLRVParameter = AddParameter(lowerRangeParameter, ParameterHandling.ReadWrite);
            Product.UllageURVParameter = AddParameter(upperRangeParameter, ParameterHandling.ReadWrite);

            Parts["SetDistanceRangeParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the antenna parameters both, type and extension length.
        /// </summary>
        /// <param name="antennaTypeParameter">The antenna type parameter.</param>
        /// <param name="antennaExtensionLengthParameter">The antenna extension length parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetAntennaParameters(string antennaTypeParameter, string antennaExtensionLengthParameter)
        {
            // Antenna type and extension length are ReadWrite; the remaining tank geometry steps
            // register their parameters as Read only.
            Product.AntennaTypeParameter = AddParameter(antennaTypeParameter, ParameterHandling.ReadWrite);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtensionLengthParameter, ParameterHandling.ReadWrite);

            Parts["SetAntennaParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the bottom parameters for offset, shape, and shape height.
        /// </summary>
        /// <param name="bottomOffsetParameter">The bottom offset parameter.</param>
        /// <param name="bottomShapeParameter">The bottom shape parameter.</param>
        /// <param name="bottomShapeHeightParameter">The bottom shape height parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetBottomParameters(string bottomOffsetParameter, string bottomShapeParameter, string bottomShapeHeightParameter)
        {
            // All three bottom values are read only.
            Product.BottomOffsetParameter = AddParameter(bottomOffsetParameter, ParameterHandling.Read);
            Product.TankBottomShapeParameter = AddParameter(bottomShapeParameter, ParameterHandling.Read);
            Product.BottomShapeHeightParameter = AddParameter(bottomShapeHeightParameter, ParameterHandling.Read);

            Parts["SetBottomParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the type parameters both, mounting and product type.
        /// </summary>
        /// <param name="mountingTypeParameter">The mounting type parameter.</param>
        /// <param name="productTypeParameter">The product type parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetTypeParameters(string mountingTypeParameter, string productTypeParameter)
        {
            Product.MountingTypeParameter = AddParameter(mountingTypeParameter, ParameterHandling.Read);
            Product.ProductTypeParameter = AddParameter(productTypeParameter, ParameterHandling.Read);

            Parts["SetTypeParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the height parameters for reference, tank, and top.
        /// </summary>
        /// <param name="referenceHeightParameter">The reference height parameter.</param>
        /// <param name="tankShapeHeightParameter">The tank shape height parameter.</param>
        /// <param name="topShapeHeightParameter">The top shape height parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetHeightParameters(string referenceHeightParameter, string tankShapeHeightParameter, string topShapeHeightParameter)
        {
            Product.ReferenceHeightParameter = AddParameter(referenceHeightParameter, ParameterHandling.Read);
            Product.TankShapeHeightParameter = AddParameter(tankShapeHeightParameter, ParameterHandling.Read);
            Product.TopShapeHeightParameter = AddParameter(topShapeHeightParameter, ParameterHandling.Read);

            Parts["SetHeightParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the top and end parameters for shape, end shape and length.
        /// </summary>
        /// <param name="tankTopShapeParameter">The tank top shape parameter.</param>
        /// <param name="tankEndShapeParameter">The tank end shape parameter.</param>
        /// <param name="endShapeLengthParameter">The end shape length parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetTopEndParameters(string tankTopShapeParameter, string tankEndShapeParameter, string endShapeLengthParameter)
        {
            Product.TankTopShapeParameter = AddParameter(tankTopShapeParameter, ParameterHandling.Read);
            Product.TankEndShapeParameter = AddParameter(tankEndShapeParameter, ParameterHandling.Read);
            Product.EndShapeLengthParameter = AddParameter(endShapeLengthParameter, ParameterHandling.Read);

            Parts["SetTopEndParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the shape and width parameters for the tank shape and width.
        /// </summary>
        /// <param name="tankShapeParameter">The tank shape parameter.</param>
        /// <param name="tankShapeWidthParameter">The tank shape width parameter.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetShapeAndWidthParameters(string tankShapeParameter, string tankShapeWidthParameter)
        {
            Product.TankShapeParameter = AddParameter(tankShapeParameter, ParameterHandling.Read);
            Product.TankShapeWidthParameter = AddParameter(tankShapeWidthParameter, ParameterHandling.Read);

            Parts["SetShapeAndWidthParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the device control information for both, the transmitter head type and the device control information provider.
        /// </summary>
        /// <param name="transmitterHeadType">Type of the transmitter head.</param>
        /// <param name="deviceControlInfarmationProvider">The device control infarmation provider.</param>
        /// <returns>The builder.</returns>
        public LevelVerificationViewModelBuilder SetDeviceControlInformation(DeviceControlTransmitterHeadType transmitterHeadType, IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            // These are plain values, not device parameters, so nothing is added to Parameters for
            // this step.
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;

            Parts["SetDeviceControlInformation"] = true;

            return this;
        }

        /// <summary>
        /// Adds the parameter given as parameter to the lis of device parameters with the given handling.
        /// If no parameter name is given null is returned.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to add.</param>
        /// <param name="handling">The handling of the parameter.</param>
        /// <returns>The parameter view model added to the device parameters.</returns>
        [SuppressMessage("Maintainability", "CA1510:Use ArgumentNullException throw helper", Justification = "Not available for .NET 4.0")]
        private IParameterViewModel AddParameter(string parameterName, ParameterHandling handling = ParameterHandling.Read)
        {
            // A null name means the caller does not want this parameter: nothing is registered and
            // the property gets null. An empty string is not null and is registered like any other
            // name.
            if (parameterName == null)
            {
                return null;
            }

            // The name is used as the key, so the view model returned below is the same entry the
            // Parameters collection holds.
            Product.Parameters.AddParameter(parameterName, handling);

            return Product.Parameters[parameterName];
        }
    }
}
