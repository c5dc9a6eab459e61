using System;
using System.Collections.Generic;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
	/// ViewModelBuilder for <see cref="SmartEchoLevelTestViewModel"/>
	/// </summary>
	public class SmartEchoLevelTestViewModelBuilder : PageBuilder<SmartEchoLevelTestViewModel>
    {
        #region Constructors

        /// <summary>
        /// Instantiates an <see cref="SmartEchoLevelTestViewModelBuilder"/>
        /// </summary>
        /// <param name="uipTools">UI Tools</param>
        /// <param name="parentPage">Parent Page</param>
        public SmartEchoLevelTestViewModelBuilder(UipUiTools uipTools, IPage parentPage)
            : base()
        {
            // The product is created first because every setter below writes straight into it and
            // into its Parameters cache.
            this.Product = new SmartEchoLevelTestViewModel(uipTools, parentPage);

            // Every part starts unset. Each setter sets its own key to true, so the key strings
            // here and in the setter must match exactly. A mismatch would leave this entry false
            // and add a second key.
            this.Parts["SetLevelParameters"] = false;
            this.Parts["SetMappingParameters"] = false;
            this.Parts["SetScaledVariableParameters"] = false;
            this.Parts["SetUserVariableParameters"] = false;
            this.Parts["SetCurrentParameters"] = false;
            this.Parts["SetPvPercentOfRangeParameters"] = false;
            this.Parts["SetDistanceParameters"] = false;
            this.Parts["SetLevelRateParameters"] = false;
            this.Parts["SetSignalStrengthParameters"] = false;
            this.Parts["SetVolumeParameters"] = false;
            this.Parts["SetSignalQualityParameters"] = false;
            this.Parts["SetAuxParameters"] = false;
            this.Parts["SetTemperatureParameters"] = false;
            this.Parts["SetLevelRangeParameters"] = false;
            this.Parts["SetDistanceRangeParameters"] = false;
            this.Parts["SetHlaInfoParameters"] = false;
            this.Parts["SetSimulationBitValues"] = false;
            this.Parts["SetEchoStatuses"] = false;
            this.Parts["SetTooStatuses"] = false;
            this.Parts["SetHlaStartStopStates"] = false;
            this.Parts["SetHlaActiveStatuses"] = false;
            this.Parts["SetAntennaParameters"] = false;
            this.Parts["SetBottomParameters"] = false;
            this.Parts["SetTypeParameters"] = false;
            this.Parts["SetHeightParameters"] = false;
            this.Parts["SetTopEndParameters"] = false;
            this.Parts["SetShapeAndWidthParameters"] = false;
            this.Parts["SetDeviceControlInformation"] = false;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Sets the <see cref="IParameterViewModel"/> for the following properties:
        /// <see cref="SmartEchoLevelTestViewModel.SmartEchoLevelParameter"/>,
        /// <see cref="SmartEchoLevelTestViewModel.LevelValueParameter"/>, and
        /// <see cref="SmartEchoLevelTestViewModel.LevelStatusParameter"/>
        /// </summary>
        /// <param name="smartEchoLevelParameter">Display, Write, Default Value and Status Parameter Name</param>
        /// <param name="levelValueParameter">Level Value Parameter Name</param>
        /// <param name="levelStatusParameter">Level Status Parameter Name</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetLevelParameters(
            string smartEchoLevelParameter,
            string levelValueParameter,
            string levelStatusParameter)
        {
            // Any of these names may be null. AddParameter then returns null, so the matching
            // property stays null and nothing is added to the cache for it.
            this.Product.SmartEchoLevelParameter = this.AddParameter(smartEchoLevelParameter);
            this.Product.LevelValueParameter = this.AddParameter(levelValueParameter);
            this.Product.LevelStatusParameter = this.AddParameter(levelStatusParameter);
            // The part is marked only after all three assignments, so an exception from
            // AddParameter leaves it unset.
            this.Parts["SetLevelParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets the <see cref="VariableMappingProvider"/> and
        /// <see cref="IDictionary{T,K}"/> provider for the <see cref="SmartEchoLevelTestViewModel"/> properties
        /// </summary>
        /// <param name="mappingProvider">
        /// Value mapping provider contains the variable values(PV, SV, TV, QV, SQ)
        /// and the status mapping that are listed in the PV Assignment combo box
        /// </param>
        /// <param name="statusMap">
        /// Status mapping provides the mapping between the PV, SV, TV and the QV to their respective
        /// statuses and the format of the value
        /// </param>
        /// <param name="variableMapping">
        /// The variable parameters which are contained in the provider for both statuses and values<br/>
        /// variableMapping[0] = Variable Id Parameter<br/>
        /// variableMapping[1] = Primary Variable Parameter<br/>
        /// variableMapping[2] = Secondary Variable Parameter<br/>
        /// variableMapping[3] = Tertiary Variable Parameter<br/>
        /// variableMapping[4] = Quaternary Variable Parameter<br/>
        /// </param>
        /// <returns>Returns a <see cref="SmartEchoLevelTestViewModelBuilder"/></returns>
        public SmartEchoLevelTestViewModelBuilder SetMappingParameters(
            VariableMappingProvider mappingProvider,
            IDictionary<uint, string> statusMap,
            IList<string> variableMapping)
        {
            // The provider and status map are stored by reference as given, without null checks.
            this.Product.MappingProvider = mappingProvider;
            this.Product.VariableMappingStatusMap = statusMap;
            // Only index 0 is kept on the product, as the PV assignment parameter. Indices 1 to 3
            // are only registered for monitoring. The list must hold at least four entries, and
            // nothing past index 3 is read.
            this.Product.PVAssignmentParameter = this.AddParameter(variableMapping[0]);
            this.AddParameter(variableMapping[1]);
            this.AddParameter(variableMapping[2]);
            this.AddParameter(variableMapping[3]);
            this.Parts["SetMappingParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the parameter specific to IPs&#169; Scaled Variable
        /// </summary>
        /// <param name="variableNameParameter">Scaled Variable Name Parameter Name</param>
        /// <param name="variableValueParameter">Scaled Variable Value Parameter Name</param>
        /// <param name="variableStatusParameter">Scaled Variable Status Parameter Name</param>
        public SmartEchoLevelTestViewModelBuilder SetScaledVariableParameters(
            string variableNameParameter,
            string variableValueParameter,
            string variableStatusParameter)
        {
            // Name, value and status are registered as a set. A null name skips only that one
            // parameter and leaves its property null.
            this.Product.ScaledVarNameParameter = this.AddParameter(variableNameParameter);
            this.Product.ScaledVariableValueParameter = this.AddParameter(variableValueParameter);
            this.Product.ScaledVariableStatusParameter = this.AddParameter(variableStatusParameter);
            this.Parts["SetScaledVariableParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the parameter specific to IPs&#169; User Variable
        /// </summary>
        /// <param name="variableNameParameter">User Variable Name Parameter Name</param>
        /// <param name="variableValueParameter">User Variable Value Parameter Name</param>
        /// <param name="variableStatusParameter">User Variable Status Parameter Name</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/></returns>
        public SmartEchoLevelTestViewModelBuilder SetUserVariableParameters(
            string variableNameParameter,
            string variableValueParameter,
            string variableStatusParameter)
        {
            // Same pattern as the scaled variable: three monitored parameters, each stored on its
            // own product property.
            this.Product.UserVarNameParameter = this.AddParameter(variableNameParameter);
            this.Product.UserDefVariableValueParameter = this.AddParameter(variableValueParameter);
            this.Product.UserDefVariableStatusParameter = this.AddParameter(variableStatusParameter);
            this.Parts["SetUserVariableParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the following <see cref="IParameterViewModel"/> properties:
        /// <see cref="SmartEchoLevelTestViewModel.CurrentValueParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.CurrentStatusParameter"/>
        /// </summary>
        /// <param name="currentValueParameter">Current Value Parameter Name</param>
        /// <param name="currentStatusParameter">Current Status Parameter Name</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetCurrentParameters(
            string currentValueParameter,
            string currentStatusParameter)
        {
            // Value and status are independent. Either may be null without affecting the other.
            this.Product.CurrentValueParameter = this.AddParameter(currentValueParameter);
            this.Product.CurrentStatusParameter = this.AddParameter(currentStatusParameter);
            this.Parts["SetCurrentParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets the following <see cref="IParameterViewModel"/> properties:
        /// <see cref="SmartEchoLevelTestViewModel.PvPercOfRangeValueParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.PvPercOfRangeStatusParameter"/>
        /// </summary>
        /// <param name="valueParameter">Value Parameter Name</param>
        /// <param name="statusParameter">Status Parameter Name</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/></returns>
        public SmartEchoLevelTestViewModelBuilder SetPvPercentOfRangeParameters(
            string valueParameter,
            string statusParameter)
        {
            // Both names go through AddParameter, so each is monitored and a null name leaves its
            // property null.
            this.Product.PvPercOfRangeValueParameter = this.AddParameter(valueParameter);
            this.Product.PvPercOfRangeStatusParameter = this.AddParameter(statusParameter);
            this.Parts["SetPvPercentOfRangeParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets the following <see cref="IParameterViewModel"/> properties:
        /// <see cref="SmartEchoLevelTestViewModel.UllageValueParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.UllageStatusParameter"/>
        /// </summary>
        /// <param name="valueParameter">Value Parameter Name</param>
        /// <param name="statusParameter">Status Parameter Name</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetDistanceParameters(
            string valueParameter,
            string statusParameter)
        {
            // The distance value and status are stored in the Ullage properties. The pairing is
            // one to one despite the different names.
            this.Product.UllageValueParameter = this.AddParameter(valueParameter);
            this.Product.UllageStatusParameter = this.AddParameter(statusParameter);
            this.Parts["SetDistanceParameters"] = true;

            return this;
        }

        /// <summary>
        /// IPs&#169; Level Rate Value and Status Parameter
        /// </summary>
        /// <param name="valueParameter">Level Rate Value Parameter</param>
        /// <param name="statusParameter">Level Rate Status Parameter</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetLevelRateParameters(
            string valueParameter,
            string statusParameter)
        {
            // No product property receives these two. They are registered only so the product's
            // cache monitors them.
            this.AddParameter(valueParameter);
            this.AddParameter(statusParameter);
            this.Parts["SetLevelRateParameters"] = true;

            return this;
        }

        /// <summary>
        /// IPs&#169; Signal Strength Value and Status Parameter
        /// </summary>
        /// <param name="valueParameter">Signal Strength Value Parameter</param>
        /// <param name="statusParameter">Signal Strength Status Parameter</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetSignalStrengthParameters(
            string valueParameter,
            string statusParameter)
        {
            // Registered for monitoring only, like the level rate pair; the product keeps no
            // property for them.
            this.AddParameter(valueParameter);
            this.AddParameter(statusParameter);
            this.Parts["SetSignalStrengthParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the following <see cref="IParameterViewModel"/> properties:
        /// <see cref="SmartEchoLevelTestViewModel.VolumeValueParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.VolumeStatusParameter"/>
        /// </summary>
        /// <param name="valueParameter">Volume Value Parameter Name</param>
        /// <param name="statusParameter">Volume Status Parameter Name</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetVolumeParameters(
            string valueParameter,
            string statusParameter)
        {
            this.Product.VolumeValueParameter = this.AddParameter(valueParameter);
            this.Product.VolumeStatusParameter = this.AddParameter(statusParameter);
            this.Parts["SetVolumeParameters"] = true;

            return this;
        }

        /// <summary>
        /// IPs&#169; Signal Quality Value and Status Parameter
        /// </summary>
        /// <param name="valueParameter">Signal Quality Value Parameter</param>
        /// <param name="statusParameter">Signal Quality Status Parameter</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetSignalQualityParameters(
            string valueParameter,
            string statusParameter)
        {
            // Monitoring-only registration. A null name is skipped without error.
            this.AddParameter(valueParameter);
            this.AddParameter(statusParameter);
            this.Parts["SetSignalQualityParameters"] = true;

            return this;
        }

        /// <summary>
        /// IPs&#169; Aux Parameters
        /// </summary>
        /// <param name="percentOfRangeValueParameter">IPs&#169; Percent of Range Value Parameter</param>
        /// <param name="percentOfRangeStatusParameter">IPs&#169; Percent of Range Status Parameter</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetAuxParameters(
            string percentOfRangeValueParameter,
            string percentOfRangeStatusParameter)
        {
            // These are percent-of-range parameters, registered for monitoring only and not stored
            // on any product property.
            this.AddParameter(percentOfRangeValueParameter);
            this.AddParameter(percentOfRangeStatusParameter);
            this.Parts["SetAuxParameters"] = true;

            return this;
        }

        /// <summary>
        /// IPs&#169; Temperature Value and Status Parameter
        /// </summary>
        /// <param name="valueParameter">Temperature Value Parameter</param>
        /// <param name="statusParameter">Temperature Status Parameter</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetTemperatureParameters(
            string valueParameter,
            string statusParameter)
        {
            // Monitoring-only registration, as for the other value and status pairs without a
            // product property.
            this.AddParameter(valueParameter);
            this.AddParameter(statusParameter);
            this.Parts["SetTemperatureParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the IPs&#169; Level Range Parameters,
        /// <see cref="SmartEchoLevelTestViewModel.LevelLrvParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.LevelUrvParameter"/>
        /// <param name="lowerRangeParameter">Tank Level Scale LRV parameter name</param>
        /// <param name="upperRangeParameter">Tank Level Scale URV parameter name</param>
        /// <returns>Returns the Builder</returns>
        /// </summary>
        public SmartEchoLevelTestViewModelBuilder SetLevelRangeParameters(
            string lowerRangeParameter,
            string upperRangeParameter)
        {
            // Lower and upper range are registered separately. Nothing here checks that the lower
            // value is below the upper one.
            this.Product.LevelLrvParameter = this.AddParameter(lowerRangeParameter);
            this.Product.LevelUrvParameter = this.AddParameter(upperRangeParameter);
            this.Parts["SetLevelRangeParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the IPs&#169; Distance Range Parameters,
        /// <see cref="SmartEchoLevelTestViewModel.UllageLrvParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.UllageUrvParameter"/>
        /// <param name="lowerRangeParameter">Tank Distance Scale LRV parameter name</param>
        /// <param name="upperRangeParameter">Tank Distance Scale URV parameter name</param>
        /// <returns>Returns the Builder</returns>
        /// </summary>
        public SmartEchoLevelTestViewModelBuilder SetDistanceRangeParameters(
            string lowerRangeParameter,
            string upperRangeParameter)
        {
            // Same as the level range, but stored in the Ullage range properties.
            this.Product.UllageLrvParameter = this.AddParameter(lowerRangeParameter);
            this.Product.UllageUrvParameter = this.AddParameter(upperRangeParameter);
            this.Parts["SetDistanceRangeParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the IPs&#169; HLA State and Status parameters
        /// <see cref="SmartEchoLevelTestViewModel.HlaInfoStateParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.HlaInfoStatusParameter"/>
        /// <param name="stateParameter">IPs&#169; State Parameter</param>
        /// <param name="statusParameter">IPs&#169; Status Parameter</param>
        /// <returns>Returns the Builder</returns>
        /// </summary>
        public SmartEchoLevelTestViewModelBuilder SetHlaInfoParameters(
            string stateParameter,
            string statusParameter)
        {
            // State and status are both monitored. A null name leaves the matching Hla property
            // null.
            this.Product.HlaInfoStateParameter = this.AddParameter(stateParameter);
            this.Product.HlaInfoStatusParameter = this.AddParameter(statusParameter);
            this.Parts["SetHlaInfoParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the <see cref="SmartEchoLevelTestViewModel.SimulationSuccessValue"/> and
        /// <see cref="SmartEchoLevelTestViewModel.SimulationStatusBit"/> properties
        /// </summary>
        /// <param name="simulationSuccessValue">Value to determine if the simulation is complete</param>
        /// <param name="simulationStatusBit">The bit value used to verify the simulation status</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/></returns>
        public SmartEchoLevelTestViewModelBuilder SetSimulationBitValues(
            uint simulationSuccessValue,
            uint simulationStatusBit)
        {
            // Both values are stored unchanged. Zero is accepted like any other value.
            this.Product.SimulationSuccessValue = simulationSuccessValue;
            this.Product.SimulationStatusBit = simulationStatusBit;
            this.Parts["SetSimulationBitValues"] = true;
            return this;
        }

        /// <summary>
        /// Sets the Echo Status Properties to provided values.
        /// </summary>
        /// <param name="echoOutsideTankGeometryStatus">Echo Outside Tank Geometry Value</param>
        /// <param name="echoAmplitudeBelowThresholdStatus">Echo Amplitude Below Threshold Value</param>
        /// <param name="smartEchoNotFoundStatus">Smart Echo Not Found Value</param>
        public SmartEchoLevelTestViewModelBuilder SetEchoStatuses(
            uint echoOutsideTankGeometryStatus,
            uint echoAmplitudeBelowThresholdStatus,
            uint smartEchoNotFoundStatus)
        {
            // The three status codes are stored as given. Equal values among them are not rejected
            // here.
            this.Product.EchoOutsideTankGeometryStatus = echoOutsideTankGeometryStatus;
            this.Product.EchoAmplitudeBelowThresholdStatus = echoAmplitudeBelowThresholdStatus;
            this.Product.SmartEchoNotFoundStatus = smartEchoNotFoundStatus;
            this.Parts["SetEchoStatuses"] = true;

            return this;
        }

        /// <summary>
        /// Sets the Too Status Properties to provided values.
        /// </summary>
        /// <param name="surfaceTooCloseToSmartEchoStatus">Surface Too Close To SmartEcho Value</param>
        /// <param name="levelRateTooHighStatus">Level Rate Too High Value</param>
        /// <param name="strongInterferencePresentStatus">Strong Interference Present Value</param>
        public SmartEchoLevelTestViewModelBuilder SetTooStatuses(
            uint surfaceTooCloseToSmartEchoStatus,
            uint levelRateTooHighStatus,
            uint strongInterferencePresentStatus)
        {
            // Stored as given, with no check against the echo status codes set separately.
            this.Product.SurfaceTooCloseToSmartEchoStatus = surfaceTooCloseToSmartEchoStatus;
            this.Product.LevelRateTooHighStatus = levelRateTooHighStatus;
            this.Product.StrongInterferencePresentStatus = strongInterferencePresentStatus;
            this.Parts["SetTooStatuses"] = true;

            return this;
        }

        /// <summary>
        /// Sets the HLA Start and Stop State values to the provided values.
        /// </summary>
        /// <param name="stateHlaStarting">HLA Starting Value</param>
        /// <param name="stateHlaStopping">HLA Stopping Value</param>
        public SmartEchoLevelTestViewModelBuilder SetHlaStartStopStates(uint stateHlaStarting, uint stateHlaStopping)
        {
            // Plain value assignment. Nothing is added to the parameter cache.
            this.Product.StateHlaStarting = stateHlaStarting;
            this.Product.StateHlaStopping = stateHlaStopping;
            this.Parts["SetHlaStartStopStates"] = true;

            return this;
        }

        /// <summary>
        /// Sets the HLA Active Statuses to the provided values.
        /// </summary>
        /// <param name="stateHlaInactive">HLA Inactive Value</param>
        /// <param name="stateHlaLockedOn">HLA Locked On Value</param>
        /// <param name="stateHlaExpecting">HLA Expecting Value</param>
        public SmartEchoLevelTestViewModelBuilder SetHlaActiveStatuses(
            uint stateHlaInactive,
            uint stateHlaLockedOn,
            uint stateHlaExpecting)
        {
            // Three state codes stored unchanged. Overlap with the start and stop states is not
            // checked.
            this.Product.StateHlaInactive = stateHlaInactive;
            this.Product.StateHlaLockedOn = stateHlaLockedOn;
            this.Product.StateHlaExpecting = stateHlaExpecting;
            this.Parts["SetHlaActiveStatuses"] = true;

            return this;
        }

        /// <summary>
        /// Sets the <see cref="IParameterViewModel"/> for the following properties:
        /// <see cref="SmartEchoLevelTestViewModel.AntennaTypeParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.AntennaExtensionLengthParameter"/>
        /// </summary>
        /// <param name="antennaTypeParameter">Antenna Type Parameter Name</param>
        /// <param name="antennaExtensionLengthParameter">Antenna Extension Length Parameter Name</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetAntennaParameters(string antennaTypeParameter, string antennaExtensionLengthParameter)
        {
            // Type and extension length are registered as monitored parameters and stored on the
            // product.
            this.Product.AntennaTypeParameter = this.AddParameter(antennaTypeParameter);
            this.Product.AntennaExtensionLengthParameter = this.AddParameter(antennaExtensionLengthParameter);
            this.Parts["SetAntennaParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the <see cref="IParameterViewModel"/> for the following properties:
        /// <see cref="SmartEchoLevelTestViewModel.BottomOffsetParameter"/>,
        /// <see cref="SmartEchoLevelTestViewModel.TankBottomShapeParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.BottomShapeHeightParameter"/>
        /// </summary>
        /// <param name="bottomOffsetParameter">Bottom Heigh Parameter Name</param>
        /// <param name="bottomShapeParameter">Bottom Shape Parameter Name</param>
        /// <param name="bottomShapeHeightParameter">Bottom Shape Height Parameter Name</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetBottomParameters(
            string bottomOffsetParameter,
            string bottomShapeParameter,
            string bottomShapeHeightParameter)
        {
            // Offset, shape and shape height are added in that order. A null entry only skips
            // itself.
            this.Product.BottomOffsetParameter = this.AddParameter(bottomOffsetParameter);
            this.Product.TankBottomShapeParameter = this.AddParameter(bottomShapeParameter);
            this.Product.BottomShapeHeightParameter = this.AddParameter(bottomShapeHeightParameter);
            this.Parts["SetBottomParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the <see cref="IParameterViewModel"/> for the following properties:
        /// <see cref="SmartEchoLevelTestViewModel.MountingTypeParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.ProductTypeParameter"/>
        /// </summary>
        /// <param name="mountingTypeParameter">Mounting Type Parameter Name</param>
        /// <param name="productTypeParameter">Product Type Parameter Name</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetTypeParameters(
            string mountingTypeParameter,
            string productTypeParameter)
        {
            // Mounting type and product type are registered independently of the device control
            // information set later.
            this.Product.MountingTypeParameter = this.AddParameter(mountingTypeParameter);
            this.Product.ProductTypeParameter = this.AddParameter(productTypeParameter);
            this.Parts["SetTypeParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the <see cref="IParameterViewModel"/> for the following properties:
        /// <see cref="SmartEchoLevelTestViewModel.ReferenceHeightParameter"/>,
        /// <see cref="SmartEchoLevelTestViewModel.TankShapeHeightParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.TopShapeHeightParameter"/>
        /// </summary>
        /// <param name="referenceHeightParameter">Reference Height Parameter Name</param>
        /// <param name="tankShapeHeightParameter">Tank Shape Height Parameter Name</param>
        /// <param name="topShapeHeightParameter">Tank Top Shape Height Parameter Name</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetHeightParameters(
            string referenceHeightParameter,
            string tankShapeHeightParameter,
            string topShapeHeightParameter)
        {
            // The three heights are registered as monitored parameters. No ordering between them
            // is enforced here.
            this.Product.ReferenceHeightParameter = this.AddParameter(referenceHeightParameter);
            this.Product.TankShapeHeightParameter = this.AddParameter(tankShapeHeightParameter);
            this.Product.TopShapeHeightParameter = this.AddParameter(topShapeHeightParameter);
            this.Parts["SetHeightParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the <see cref="IParameterViewModel"/> for the following properties:
        /// <see cref="SmartEchoLevelTestViewModel.TankTopShapeParameter"/>,
        /// <see cref="SmartEchoLevelTestViewModel.TankEndShapeParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.EndShapeLengthParameter"/>
        /// </summary>
        /// <param name="tankTopShapeParameter">Tank Top Shape Parameter Name</param>
        /// <param name="tankEndShapeParameter">Tank End Shape Parameter Name</param>
        /// <param name="endShapeLengthParameter">End Shape Length Parameter Name</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetTopEndParameters(
            string tankTopShapeParameter,
            string tankEndShapeParameter,
            string endShapeLengthParameter)
        {
            // Top shape, end shape and end length are stored on their own product properties.
            this.Product.TankTopShapeParameter = this.AddParameter(tankTopShapeParameter);
            this.Product.TankEndShapeParameter = this.AddParameter(tankEndShapeParameter);
            this.Product.EndShapeLengthParameter = this.AddParameter(endShapeLengthParameter);
            this.Parts["SetTopEndParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the <see cref="IParameterViewModel"/> for the following properties:
        /// <see cref="SmartEchoLevelTestViewModel.TankShapeParameter"/> and
        /// <see cref="SmartEchoLevelTestViewModel.TankShapeWidthParameter"/>
        /// </summary>
        /// <param name="tankShapeParameter">Tank Shape Parameter Name</param>
        /// <param name="tankShapeWidthParameter">Tank Shape Width Parameter Name</param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/> object</returns>
        public SmartEchoLevelTestViewModelBuilder SetShapeAndWidthParameters(
            string tankShapeParameter,
            string tankShapeWidthParameter)
        {
            // Shape and width are registered together, and each may be left out with null.
            this.Product.TankShapeParameter = this.AddParameter(tankShapeParameter);
            this.Product.TankShapeWidthParameter = this.AddParameter(tankShapeWidthParameter);
            this.Parts["SetShapeAndWidthParameters"] = true;

            return this;
        }

        /// <summary>
        /// Sets the <see cref="SmartEchoLevelTestViewModel.TransmitterHeadType"/> and
        /// <see cref="SmartEchoLevelTestViewModel.DeviceControlInformationProvider"/>
        /// properties to the provided values.
        /// </summary>
        /// <param name="transmitterHeadType">
        /// The <see cref="DeviceControlTransmitterHeadType"/> of transmitter head connected to the
        /// SmartEcho that provides String Resource for mounting type &amp; transmitter head related
        /// values in DeviceControlModuleInformationViewModel
        /// </param>
        /// <param name="deviceControlInfarmationProvider">
        /// The device control module information object that provides information specific to the
        /// SmartEcho Calibrator
        /// </param>
        /// <returns>Returns the <see cref="SmartEchoLevelTestViewModelBuilder"/></returns>
        public SmartEchoLevelTestViewModelBuilder SetDeviceControlInformation(
            DeviceControlTransmitterHeadType transmitterHeadType,
            IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            // The head type and provider are stored as given. The provider may be null because
            // nothing here checks it.
            this.Product.TransmitterHeadType = transmitterHeadType;
            this.Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;
            this.Parts["SetDeviceControlInformation"] = true;

            return this;
        }

        /// <summary>
        /// Adds a parameter to the product's parameter list
        /// </summary>
        /// <param name="parameterName">Parameter name to add to the product</param>
        private IParameterViewModel AddParameter(string parameterName)
        {
            // A null name is how a caller leaves a parameter out. Nothing is added, and the caller
            // receives null.
            if (parameterName == null)
            {
                return null;
            }

            // Every parameter is registered as Monitored. The entry is then read back from the
            // same cache by name, so the returned object is the cached one.
            this.Product.Parameters.AddParameter(parameterName, Framework.ParameterHandling.Monitored);
            return this.Product.Parameters[parameterName];
        }
    }

    #endregion Methods
}
