namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;

    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Tank;

    /// <summary>
    /// Builder base class for the overview page.
    /// </summary>
    /// <typeparam name="T">Type of the diagnostics overview view model.</typeparam>
    public abstract class DiagOverviewViewModelBuilderBase<T> : PageBuilder<T> where T : DiagOverviewViewModelBase
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagOverviewViewModelBuilderBase{T}"/> class.
        /// </summary>
        protected DiagOverviewViewModelBuilderBase()
        {
            // Each setter below sets its own entry to true, so every setter needs a matching entry
            // registered here as false. An entry that is still false marks a setter that has not
            // been called. Keys come from nameof, so renaming a setter keeps the key and the
            // method in step.
            Parts[nameof(SetAntennaParameters)] = false;
            Parts[nameof(SetDeviceControlInformation)] = false;
            Parts[nameof(SetMappingParameters)] = false;

            Parts[nameof(SetLevelParameters)] = false;
            Parts[nameof(SetLevelRateParameters)] = false;

            Parts[nameof(SetUllageParameters)] = false;

            Parts[nameof(SetVolumeParameters)] = false;
            Parts[nameof(SetScaledVariableParameters)] = false;
            Parts[nameof(SetTemperatureParameters)] = false;

            Parts[nameof(SetSignalQualityParameters)] = false;
            Parts[nameof(SetSignalStrengthParameters)] = false;

            Parts[nameof(SetAuxiliaryParameters)] = false;
            Parts[nameof(SetUserDefiniteVariableParameters)] = false;

            Parts[nameof(SetAlertParameters)] = false;

            Parts[nameof(SetSurfaceParameter)] = false;
            Parts[nameof(SetPercentAuxiliaryConverter)] = false;
            Parts[nameof(SetSoftwareOptionsParameter)] = false;

            Parts[nameof(SetTypeParameters)] = false;

            // This constructor never creates Product. Derived builders assign it in their own
            // constructors, which run after this one, so no setter may be reached from here.
            Parts[nameof(SetTankEndParameters)] = false;
            Parts[nameof(SetTankTopParameters)] = false;
            Parts[nameof(SetTankBottomParameters)] = false;
            Parts[nameof(SetTankShapeParameters)] = false;

            Parts[nameof(SetReferenceHeightParameter)] = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the <c>Antenna Type</c> and <c>Antenna Extension Length</c> parameters.
        /// </summary>
        /// <param name="antennaTypeParameter">Name of the antenna type parameter.</param>
        /// <param name="antennaExtensionLengthParameter">Name of the antenna extension length parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetAntennaParameters(
            string antennaTypeParameter, string antennaExtensionLengthParameter)
        {
            // A null name leaves the property null and adds nothing to the parameter collection
            // (see AddParameter). The part is still marked as set.
            Product.AntennaTypeParameter = AddParameter(antennaTypeParameter);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtensionLengthParameter);

            // The flag is set only after every lookup above has returned, so an exception from
            // AddParameter leaves this part false. The other setters follow the same order.
            Parts[nameof(SetAntennaParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the device control information.
        /// </summary>
        /// <param name="transmitterHeadType">Type of the device control transmitter head.</param>
        /// <param name="deviceControlInfarmationProvider">The device control infarmation provider.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetDeviceControlInformation(
            DeviceControlTransmitterHeadType transmitterHeadType,
            IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            // No parameter is registered here. Both values are stored as given, and null is
            // accepted without a check.
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;

            Parts[nameof(SetDeviceControlInformation)] = true;
            return this;
        }

        /// <summary>
        /// Sets the variable mapping parameters.
        /// </summary>
        /// <param name="pvAssignmentParameter">Name of the PvAssignment mapping parameter.</param>
        /// <param name="mappingProvider">The mapping provider.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetMappingParameters(
            string pvAssignmentParameter, VariableMappingProvider mappingProvider)
        {
            // Only the assignment parameter is registered; the provider is stored as given. The
            // view model overrides decide what happens next: the Hart setter reads value.Variables
            // and pads the list to seven entries, while the fieldbus setter accepts null and then
            // clears Variables.
            Product.PvAssignmentParameter = AddParameter(pvAssignmentParameter);
            Product.MappingProvider = mappingProvider;

            Parts[nameof(SetMappingParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the level parameters.
        /// </summary>
        /// <param name="levelValueParameter">Name of the level value parameter.</param>
        /// <param name="levelStatusParameter">Name of the level status parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetLevelParameters(
            string levelValueParameter,
            string levelStatusParameter)
        {
            Product.LevelValueParameter = AddParameter(levelValueParameter);
            Product.LevelStatusParameter = AddParameter(levelStatusParameter);

            Parts[nameof(SetLevelParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the RateOfChange parameters.
        /// </summary>
        /// <param name="levelRateValueParameter">Name of the level rate value parameter.</param>
        /// <param name="levelRateStatusParameter">Name of the level rate status parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetLevelRateParameters(
            string levelRateValueParameter,
            string levelRateStatusParameter)
        {
            Product.LevelRateValueParameter = AddParameter(levelRateValueParameter);
            Product.LevelRateStatusParameter = AddParameter(levelRateStatusParameter);

            Parts[nameof(SetLevelRateParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the ullage parameters.
        /// </summary>
        /// <param name="ullageValueParameter">Name of the ullage value parameter.</param>
        /// <param name="ullageStatusParameter">Name of the ullage status parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetUllageParameters(
            string ullageValueParameter,
            string ullageStatusParameter)
        {
            Product.UllageValueParameter = AddParameter(ullageValueParameter);
            Product.UllageStatusParameter = AddParameter(ullageStatusParameter);

            Parts[nameof(SetUllageParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the volume parameters.
        /// </summary>
        /// <param name="volumeValueParameter">Name of the volume value parameter.</param>
        /// <param name="volumeStatusParameter">Name of the volume status parameter.</param>
        /// <param name="volumeCalculationMethodParameter">Name of the volume calculation method parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetVolumeParameters(
            string volumeValueParameter,
            string volumeStatusParameter,
            string volumeCalculationMethodParameter)
        {
            Product.VolumeValueParameter = AddParameter(volumeValueParameter);
            Product.VolumeStatusParameter = AddParameter(volumeStatusParameter);
            Product.VolumeCalculationMethodParameter = AddParameter(volumeCalculationMethodParameter);

            Parts[nameof(SetVolumeParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the scaled variable measurement parameters.
        /// </summary>
        /// <param name="scaledVariableValueParameter">Name of the scaled variable value parameter.</param>
        /// <param name="scaledVariableStatusParameter">Name of the scaled variable status parameter.</param>
        /// <param name="scaledVariableCalcMethodParameter">Name of the scaled variable calc method parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetScaledVariableParameters(
            string scaledVariableValueParameter,
            string scaledVariableStatusParameter,
            string scaledVariableCalcMethodParameter)
        {
            Product.ScaledVariableValueParameter = AddParameter(scaledVariableValueParameter);
            Product.ScaledVariableStatusParameter = AddParameter(scaledVariableStatusParameter);
            Product.ScaledVariableCalcMethodParameter = AddParameter(scaledVariableCalcMethodParameter);

            Parts[nameof(SetScaledVariableParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the temperature measurement parameters.
        /// </summary>
        /// <param name="temperatureValueParameter">Name of the Temperature value parameter.</param>
        /// <param name="temperatureStatusParameter">Name of the Temperature status parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetTemperatureParameters(
            string temperatureValueParameter, string temperatureStatusParameter)
        {
            // The temperature names end up in the Elec-prefixed properties of the product.
            Product.ElecTemperatureValueParameter = AddParameter(temperatureValueParameter);
            Product.ElecTemperatureStatusParameter = AddParameter(temperatureStatusParameter);

            Parts[nameof(SetTemperatureParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the signal quality parameters.
        /// </summary>
        /// <param name="signalQualityValueParameter">Name of the Signal Quality value parameter.</param>
        /// <param name="signalQualityStatusParameter">Name of the Signal Quality status parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetSignalQualityParameters(
            string signalQualityValueParameter, string signalQualityStatusParameter)
        {
            Product.SignalQualityValueParameter = AddParameter(signalQualityValueParameter);
            Product.SignalQualityStatusParameter = AddParameter(signalQualityStatusParameter);

            Parts[nameof(SetSignalQualityParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the signal strength parameters.
        /// </summary>
        /// <param name="signalStrengthValueParameter">Name of the signal strength value parameter.</param>
        /// <param name="signalStrengthStatusParameter">Name of the signal strength status parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetSignalStrengthParameters(
            string signalStrengthValueParameter, string signalStrengthStatusParameter)
        {
            Product.SignalStrengthValueParameter = AddParameter(signalStrengthValueParameter);
            Product.SignalStrengthStatusParameter = AddParameter(signalStrengthStatusParameter);

            Parts[nameof(SetSignalStrengthParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the auxiliary parameters.
        /// </summary>
        /// <param name="auxiliaryParameter">Name of the Auxiliary parameter.</param>
        /// <param name="percentValueParameter">Name of the aux percentage value parameter.</param>
        /// <param name="percentStatusParameter">Name of the aux percentage status parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetAuxiliaryParameters(
            string auxiliaryParameter, string percentValueParameter, string percentStatusParameter)
        {
            // The cast needs the concrete base type. A null result (from a null name) casts to
            // null, but a parameter view model of any other type throws InvalidCastException here.
            Product.AuxiliaryParameter = (ParameterViewModelBase)AddParameter(auxiliaryParameter);
            Product.AuxPercOfRangeValueParameter = AddParameter(percentValueParameter);
            Product.AuxPercOfRangeStatusParameter = AddParameter(percentStatusParameter);

            Parts[nameof(SetAuxiliaryParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the user defined parameters.
        /// </summary>
        /// <param name="userDefiniteVariableValueParameter">Name of the user defined variable value parameter.</param>
        /// <param name="userDefiniteVariableStatusParameter">Name of the user defined variable status parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetUserDefiniteVariableParameters(
            string userDefiniteVariableValueParameter, string userDefiniteVariableStatusParameter)
        {
            Product.UserDefVariableValueParameter = AddParameter(userDefiniteVariableValueParameter);
            Product.UserDefVariableStatusParameter = AddParameter(userDefiniteVariableStatusParameter);

            Parts[nameof(SetUserDefiniteVariableParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the alert parameters.
        /// </summary>
        /// <param name="alertSummaryParameter">Name of the alert summary parameter.</param>
        /// <param name="alertStatusMask">The alert status mask.</param>
        /// <param name="alertsCountMask">The alert count mask.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetAlertParameters(
            string alertSummaryParameter, IDictionary<int, uint> alertStatusMask, uint alertsCountMask)
        {
            Product.AlertSummaryParameter = AddParameter(alertSummaryParameter);
            Product.AlertsCountMask = alertsCountMask;

            // Entries are merged by key into the product's existing AlertStatusMask. Keys present
            // in both dictionaries are overwritten, and keys only in the product's dictionary
            // stay. A null dictionary throws here, after the summary parameter and count mask are
            // already set, and the part stays false.
            foreach (KeyValuePair<int, uint> keyValue in alertStatusMask)
            {
                Product.AlertStatusMask[keyValue.Key] = keyValue.Value;
            }

            Parts[nameof(SetAlertParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the surface parameter.
        /// </summary>
        /// <param name="surfaceParameterName">Name of the surface parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetSurfaceParameter(string surfaceParameterName)
        {
            Product.SurfaceParameter = AddParameter(surfaceParameterName);

            Parts[nameof(SetSurfaceParameter)] = true;
            return this;
        }

        /// <summary>
        /// Sets the percent auxiliary converter.
        /// </summary>
        /// <param name="percentAuxiliaryConverter">The percent auxiliary converter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetPercentAuxiliaryConverter(System.Windows.Data.IValueConverter percentAuxiliaryConverter)
        {
            // Stored without registering a parameter; null is accepted.
            Product.LabelPercentAuxiliaryConverter = percentAuxiliaryConverter;

            Parts[nameof(SetPercentAuxiliaryConverter)] = true;
            return this;
        }

        /// <summary>
        /// Sets the software options parameter.
        /// </summary>
        /// <param name="softwareOptionsParameterName">Name of the software options parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetSoftwareOptionsParameter(string softwareOptionsParameterName)
        {
            // The software options name is stored in SwFuncActiveParameter.
            Product.SwFuncActiveParameter = AddParameter(softwareOptionsParameterName);

            Parts[nameof(SetSoftwareOptionsParameter)] = true;
            return this;
        }

        /// <summary>
        /// Sets the <c>Product Type</c> and <c>Mounting Type</c> parameters.
        /// </summary>
        /// <param name="productTypeParameter">Name of the product type parameter.</param>
        /// <param name="mountingTypeParameter">Name of the mounting type parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetTypeParameters(
            string productTypeParameter, string mountingTypeParameter)
        {
            Product.ProductTypeParameter = AddParameter(productTypeParameter);
            Product.MountingTypeParameter = AddParameter(mountingTypeParameter);

            Parts[nameof(SetTypeParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the tank end parameters.
        /// </summary>
        /// <param name="tankEndShapeParameter">Name of the tank end shape parameter.</param>
        /// <param name="endShapeLengthParameter">Name of the end shape length parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetTankEndParameters(
            string tankEndShapeParameter, string endShapeLengthParameter)
        {
            Product.TankEndShapeParameter = AddParameter(tankEndShapeParameter);
            Product.EndShapeLengthParameter = AddParameter(endShapeLengthParameter);

            Parts[nameof(SetTankEndParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the tank top parameters.
        /// </summary>
        /// <param name="tankTopShapeParameter">Name of the tank top shape parameter.</param>
        /// <param name="topShapeHeightParameter">Name of the top shape height parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetTankTopParameters(
            string tankTopShapeParameter, string topShapeHeightParameter)
        {
            Product.TankTopShapeParameter = AddParameter(tankTopShapeParameter);
            Product.TopShapeHeightParameter = AddParameter(topShapeHeightParameter);

            Parts[nameof(SetTankTopParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the tank bottom parameters.
        /// </summary>
        /// <param name="tankBottomShapeParameter">Name of the tank bottom shape parameter.</param>
        /// <param name="bottomOffsetParameter">Name of the bottom offset parameter.</param>
        /// <param name="bottomShapeHeightParameter">Name of the bottom shape height parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetTankBottomParameters(
            string tankBottomShapeParameter, string bottomOffsetParameter, string bottomShapeHeightParameter)
        {
            Product.TankBottomShapeParameter = AddParameter(tankBottomShapeParameter);
            Product.BottomOffsetParameter = AddParameter(bottomOffsetParameter);
            Product.BottomShapeHeightParameter = AddParameter(bottomShapeHeightParameter);

            Parts[nameof(SetTankBottomParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the tank shape parameters.
        /// </summary>
        /// <param name="tankShapeParameter">Name of the tank shape parameter.</param>
        /// <param name="tankShapeHeightParameter">Name of the tank shape height parameter.</param>
        /// <param name="tankShapeWidthParameter">Name of the tank shape width parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetTankShapeParameters(
            string tankShapeParameter,
            string tankShapeHeightParameter,
            string tankShapeWidthParameter)
        {
            Product.TankShapeParameter = AddParameter(tankShapeParameter);
            Product.TankShapeHeightParameter = AddParameter(tankShapeHeightParameter);
            Product.TankShapeWidthParameter = AddParameter(tankShapeWidthParameter);

            Parts[nameof(SetTankShapeParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets the reference height parameter.
        /// </summary>
        /// <param name="referenceHeightParameterName">Name of the reference height parameter.</param>
        /// <returns>The Builder.</returns>
        public DiagOverviewViewModelBuilderBase<T> SetReferenceHeightParameter(string referenceHeightParameterName)
        {
            // DiagOverviewViewModelFieldbus reads this parameter without a null check and takes
            // the top of its PV range from it. For example, 12.5f gives a range of 0 to 12.5.
            Product.ReferenceHeightParameter = AddParameter(referenceHeightParameterName);

            Parts[nameof(SetReferenceHeightParameter)] = true;
            return this;
        }

        /// <summary>
        /// Adds the parameter.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterHandling">The parameter handling.</param>
        /// <returns>The added parameter, or <c>null</c> if no name is given.</returns>
        protected IParameterViewModel AddParameter(
            string parameterName, ParameterHandling parameterHandling = ParameterHandling.ReadNotInProcess)
        {
            // Null is the only name that is skipped. An empty string is passed on to the
            // collection like any other name. The null return lets callers leave optional
            // parameters unset.
            if (parameterName == null)
            {
                return null;
            }

            // Registration and lookup are separate steps. The returned view model is whatever the
            // collection holds under that name after the call. The setters in this class never
            // pass a handling, so they always use ReadNotInProcess.
            Product.Parameters.AddParameter(parameterName, parameterHandling);
            return Product.Parameters[parameterName];
        }
        #endregion
    }
}
