using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Builder class, which constructs instances of the PtStepsViewModel class.
    /// Implements legacy builder pattern - constructs, configures and
    /// returns PtStepsViewModel instances (default product), but could also
    /// build other types (therefore Product property contains a PtStepsViewModel
    /// instance which is configured; but this property could also be used
    /// to build other types if required).
    /// </summary>
    public class PtStepsViewModelBuilder : PageBuilder<PtStepsViewModel>
    {
        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the PtStepsViewModelBuilder class.
        /// </summary>
        /// <param name="uipTools">Instance of UipUiTools class which provides access
        ///     to common functionalities of UIP.</param>
        /// <param name="parentPage">The page owns the wizard, proof test report wizard page.</param>
        public PtStepsViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // Initialize attributes, individual attributes set new by the SetXYZ methods of the builder.
            Parts[nameof(SetLevelParameters)] = false;
            Parts[nameof(SetMappingParameters)] = false;
            Parts[nameof(SetCurrentParameters)] = false;
            Parts[nameof(SetUllageRangeParameters)] = false;
            Parts[nameof(SetDistanceParameters)] = false;
            Parts[nameof(SetLevelRangeParameters)] = false;
            Parts[nameof(SetAntennaParameters)] = false;
            Parts[nameof(SetBottomParameters)] = false;
            Parts[nameof(SetTypeParameters)] = false;
            Parts[nameof(SetHeightParameters)] = false;
            Parts[nameof(SetTopEndParameters)] = false;
            Parts[nameof(SetShapeAndWidthParameters)] = false;
            Parts[nameof(SetDeviceControlInformation)] = false;
            Parts[nameof(AnalogOutputInformation)] = false;
            Parts[nameof(AlertInformation)] = false;
            Parts[nameof(SetRangeValueParameters)] = false;
            // Each setter below sets its own entry to true. ReferencePositionAndOffset, Antenna,
            // TankShape and SetTankShapeSizeParameters have no entry here and gain one only when
            // they run.
            Parts[nameof(SetPvPercentOfRangeParameters)] = false;

            // RefreshParametersList starts empty rather than null because SetLevelParameters,
            // SetPvPercentOfRangeParameters and AnalogOutputInformation append to it without a
            // check.
            Product = new PtStepsViewModel(uipTools, parentPage)
            {
                RefreshParametersList = new List<string>()
            };
        }
        #endregion

        #region old functions

        /// <summary>
        /// Sets parameters for tank level.
        /// </summary>
        /// <param name="levelValueParameter">Name of tank level value parameter in device.</param>
        /// <param name="levelStatusParameter">Name of tank level status parameter in device.</param>
        /// <param name="smartEchoLevelLocalParameter">Name of local tank level value parameter in device (HART protocol only)</param>
        /// <param name="smartEchoLevelParameter">Name of pointer to external device tank level parameter (HART protocol only)</param>
        /// <returns>Instance of this class with configured parameters for tank level.</returns>
        public PtStepsViewModelBuilder SetLevelParameters(string levelValueParameter, string levelStatusParameter, string smartEchoLevelLocalParameter = null, string smartEchoLevelParameter = null)
        {
            // Both names go through the null-tolerant overload, so a null name leaves its property
            // null. The name is still appended to RefreshParametersList below, null included.
            Product.LevelValueParameter = this.AddParameter(levelValueParameter);
            Product.LevelStatusParameter = this.AddParameter(levelStatusParameter);
            Product.RefreshParametersList.Add(levelValueParameter);
            Product.RefreshParametersList.Add(levelStatusParameter);

            // The smart echo pair is registered only when both names are non-empty; if either is
            // missing, neither property is set. Neither name joins the refresh list.
            if (!string.IsNullOrEmpty(smartEchoLevelParameter) && !string.IsNullOrEmpty(smartEchoLevelLocalParameter))
            {
                Product.SmartEchoLevelParameter = this.AddParameter(smartEchoLevelLocalParameter);
                Product.SmartEchoLevelDeviceParameter = this.AddParameter(smartEchoLevelParameter);
            }

            Parts[nameof(SetLevelParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for tank mapping parameter
        /// Therefore an VariableMappingProvider with variables is required.
        /// </summary>
        /// <param name="mappingProvider">UI element to present the mapping parameter.</param>
        /// <param name="variableMapping">List of name of PV assignment parameters in device (F300 has multiple process values).</param>
        /// <returns>Instance of this class with configured parameters for tank mapping.</returns>
        public PtStepsViewModelBuilder SetMappingParameters(VariableMappingProvider mappingProvider, IList<string> variableMapping)
        {
            // The provider is stored as given and is not registered in Product.Parameters.
            Product.MappingProvider = mappingProvider;
            // Only the first PV assignment name is used and the remaining names are ignored; an
            // empty list throws at this index.
            Product.PVAssignmentParameter = this.AddParameter(variableMapping[0]);
            Parts[nameof(SetMappingParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for analog output current.
        /// </summary>
        /// <param name="currentValueParameter">Name of current value parameter in device.</param>
        /// <param name="currentStatusParameter">Name of current status parameter in device.</param>
        /// <returns>Instance of this class with configured parameters for analog output current.</returns>
        public PtStepsViewModelBuilder SetCurrentParameters(string currentValueParameter, string currentStatusParameter)
        {
            // Unlike AnalogOutputInformation, these names are not added to the refresh list. Both
            // methods write CurrentValueParameter and CurrentStatusParameter, so whichever runs
            // last decides them.
            Product.CurrentValueParameter = this.AddParameter(currentValueParameter);
            Product.CurrentStatusParameter = this.AddParameter(currentStatusParameter);
            Parts[nameof(SetCurrentParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for ullage range.
        /// </summary>
        /// <param name="lowerRangeParameter">Name of ullage lower range parameter in device.</param>
        /// <param name="upperRangeParameter">Name of ullage upper range parameter in device.</param>
        /// <returns>Instance of this class with configured parameters for ullage range.</returns>
        public PtStepsViewModelBuilder SetUllageRangeParameters(string lowerRangeParameter, string upperRangeParameter)
        {
            // Range limits use Required handling, as do the level range and PV percent of range
            // setters. The two-argument overload passes the names on without the null check of the
            // one-argument overload.
            Product.UllageLowerRangeParameter = this.AddParameter(lowerRangeParameter, ParameterHandling.Required);
            Product.UllageUpperRangeParameter = this.AddParameter(upperRangeParameter, ParameterHandling.Required);
            Parts[nameof(SetUllageRangeParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for distance.
        /// </summary>
        /// <param name="valueParameter">Name of distance value parameter in device.</param>
        /// <param name="statusParameter">Name of distance status parameter in device.</param>
        /// <returns>Instance of this class with configured parameters for distance.</returns>
        public PtStepsViewModelBuilder SetDistanceParameters(string valueParameter, string statusParameter)
        {
            // Distance is stored in the Ullage value and status properties of the product.
            Product.UllageValueParameter = this.AddParameter(valueParameter);
            Product.UllageStatusParameter = this.AddParameter(statusParameter);
            Parts[nameof(SetDistanceParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for level range.
        /// </summary>
        /// <param name="lowerRangeParameter">Name of level lower range parameter in device.</param>
        /// <param name="upperRangeParameter">Name of level upper range parameter in device.</param>
        /// <returns>Instance of this class with configured parameters for level range.</returns>
        public PtStepsViewModelBuilder SetLevelRangeParameters(string lowerRangeParameter, string upperRangeParameter)
        {
            // Required handling, as for the ullage range; null names are not filtered out here.
            Product.LevelLowerRangeParameter = this.AddParameter(lowerRangeParameter, ParameterHandling.Required);
            Product.LevelUpperRangeParameter = this.AddParameter(upperRangeParameter, ParameterHandling.Required);
            Parts[nameof(SetLevelRangeParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for pv percent of range.
        /// </summary>
        /// <param name="valueParameter">Name of pv percent of range value parameter in device.</param>
        /// <param name="statusParameter">Name of pv percent of range status parameter in device.</param>
        /// <returns>Instance of this class with configured parameters for pv percent of range.</returns>
        public PtStepsViewModelBuilder SetPvPercentOfRangeParameters(string valueParameter, string statusParameter)
        {
            // Required like the range limits, and both names join the refresh list. As with every
            // two-argument call, a null name is passed on unchecked.
            Product.PvPercentOfRangeParameter = this.AddParameter(valueParameter, ParameterHandling.Required);
            Product.PvPercentOfRangeStatus = this.AddParameter(statusParameter, ParameterHandling.Required);
            Product.RefreshParametersList.Add(valueParameter);
            Product.RefreshParametersList.Add(statusParameter);
            Parts[nameof(SetPvPercentOfRangeParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for Antenna.
        /// </summary>
        /// <param name="antennaTypeParameter">Name of antenna type parameter in device.</param>
        /// <param name="antennaExtensionLengthParameter">Name of antenna extension length parameter in device.</param>
        /// <returns>Instance of this class with configured antenna parameters.</returns>
        public PtStepsViewModelBuilder SetAntennaParameters(string antennaTypeParameter, string antennaExtensionLengthParameter)
        {
            // Antenna writes the same two properties through the overload without a null check;
            // the call made last wins.
            Product.AntennaTypeParameter = this.AddParameter(antennaTypeParameter);
            Product.AntennaExtensionLengthParameter = this.AddParameter(antennaExtensionLengthParameter);
            Parts[nameof(SetAntennaParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for bottom offset, shape and height.
        /// </summary>
        /// <param name="bottomOffsetParameter">Name of bottom offset parameter in device.</param>
        /// <param name="bottomShapeParameter">Name of bottom shape parameter in device.</param>
        /// <param name="bottomShapeHeightParameter">Name of bottom shape height parameter in device.</param>
        /// <returns>Instance of this class with configured bottom offset, shape and height parameters.</returns>
        public PtStepsViewModelBuilder SetBottomParameters(string bottomOffsetParameter, string bottomShapeParameter, string bottomShapeHeightParameter)
        {
            // Each of the three names is checked for null on its own, so one missing name leaves
            // only its property null.
            Product.BottomOffsetParameter = this.AddParameter(bottomOffsetParameter);
            Product.TankBottomShapeParameter = this.AddParameter(bottomShapeParameter);
            Product.BottomShapeHeightParameter = this.AddParameter(bottomShapeHeightParameter);
            Parts[nameof(SetBottomParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for mounting type and product type.
        /// </summary>
        /// <param name="mountingTypeParameter">Name of mounting type parameter in device.</param>
        /// <param name="productTypeParameter">Name of product type parameter in device.</param>
        /// <returns>Instance of this class with configured mounting type and product type parameters.</returns>
        public PtStepsViewModelBuilder SetTypeParameters(string mountingTypeParameter, string productTypeParameter)
        {
            Product.MountingTypeParameter = this.AddParameter(mountingTypeParameter);
            Product.ProductTypeParameter = this.AddParameter(productTypeParameter);
            Parts[nameof(SetTypeParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for reference, tank shape and top shape heights.
        /// </summary>
        /// <param name="referenceHeightParameter">Name of reference height parameter in device.</param>
        /// <param name="tankShapeHeightParameter">Name of tank shape height parameter in device.</param>
        /// <param name="topShapeHeightParameter">Name of top shape height parameter in device.</param>
        /// <returns>Instance of this class with configured reference, tank shape and top shape height parameters.</returns>
        public PtStepsViewModelBuilder SetHeightParameters(string referenceHeightParameter, string tankShapeHeightParameter, string topShapeHeightParameter)
        {
            // ReferencePositionAndOffset also assigns ReferenceHeightParameter; a later call there
            // replaces this instance.
            Product.ReferenceHeightParameter = this.AddParameter(referenceHeightParameter);
            Product.TankShapeHeightParameter = this.AddParameter(tankShapeHeightParameter);
            Product.TopShapeHeightParameter = this.AddParameter(topShapeHeightParameter);
            Parts[nameof(SetHeightParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for top, end shape and end shape length.
        /// </summary>
        /// <param name="tankTopShapeParameter">Name of top shape parameter in device.</param>
        /// <param name="tankEndShapeParameter">Name of end shape parameter in device.</param>
        /// <param name="endShapeLengthParameter">Name of end shape length parameter in device.</param>
        /// <returns>Instance of this class with configured top and end shape parameters.</returns>
        public PtStepsViewModelBuilder SetTopEndParameters(string tankTopShapeParameter, string tankEndShapeParameter, string endShapeLengthParameter)
        {
            // TankShape also writes TankTopShapeParameter and TankEndShapeParameter.
            // EndShapeLengthParameter is a different property from the EndLengthParameter that
            // SetTankShapeSizeParameters fills.
            Product.TankTopShapeParameter = this.AddParameter(tankTopShapeParameter);
            Product.TankEndShapeParameter = this.AddParameter(tankEndShapeParameter);
            Product.EndShapeLengthParameter = this.AddParameter(endShapeLengthParameter);
            Parts[nameof(SetTopEndParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for shape and shape width.
        /// </summary>
        /// <param name="tankShapeParameter">Name of shape parameter in device.</param>
        /// <param name="tankShapeWidthParameter">Name of shape width parameter in device.</param>
        /// <returns>Instance of this class with configured shape and shape width parameters.</returns>
        public PtStepsViewModelBuilder SetShapeAndWidthParameters(string tankShapeParameter, string tankShapeWidthParameter)
        {
            // TankShape and SetTankShapeSizeParameters overwrite these two properties when they
            // run later.
            Product.TankShapeParameter = this.AddParameter(tankShapeParameter);
            Product.TankShapeWidthParameter = this.AddParameter(tankShapeWidthParameter);
            Parts[nameof(SetShapeAndWidthParameters)] = true;
            return this;
        }

        /// <summary>
        /// Sets device control information.
        /// </summary>
        /// <param name="transmitterHeadType">Type of transmitter head.</param>
        /// <param name="deviceControlInfarmationProvider">Instance of a class providing information for device controls.</param>
        /// <returns>Instance of this class with configured device control information.</returns>
        public PtStepsViewModelBuilder SetDeviceControlInformation(DeviceControlTransmitterHeadType transmitterHeadType, IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            // Plain assignment: nothing is registered in Product.Parameters, and null values are
            // stored as given.
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;
            Parts[nameof(SetDeviceControlInformation)] = true;
            return this;
        }
        #endregion

        #region current functions
        
        /// <summary>
        /// Sets parameters for the analog output.
        /// </summary>
        /// <param name="currentValue">Name of the current value parameter in device.</param>
        /// <param name="currentStatus">Name of the current status parameter in device.</param>
        /// <param name="analogOutputStatus">Name of the analog output status parameter in device</param>
        /// <returns>Instance of this class with configured analog output parameters.</returns>
        public PtStepsViewModelBuilder AnalogOutputInformation(string currentValue, string currentStatus,
            string analogOutputStatus)
        {
            // Explicit ShadowOnly gives the same handling as the one-argument overload, but
            // without its null check. Calling this method twice appends the three names to the
            // refresh list a second time.
            Product.CurrentValueParameter = AddParameter(currentValue, ParameterHandling.ShadowOnly);
            Product.CurrentStatusParameter = AddParameter(currentStatus, ParameterHandling.ShadowOnly);
            Product.AnalogOutputStatusParameter = AddParameter(analogOutputStatus, ParameterHandling.ShadowOnly);
            Product.RefreshParametersList.Add(currentValue);
            Product.RefreshParametersList.Add(currentStatus);
            Product.RefreshParametersList.Add(analogOutputStatus);
            Parts[nameof(AnalogOutputInformation)] = true;
            return this;
        }
        
        /// <summary>
        /// Sets parameters for the Alerts.
        /// </summary>
        /// <param name="alertStatusMask">Name of the AlertStatusMask parameter in device..</param>
        /// <param name="alertsCountMask">Name of the AlertsCountMask parameter in device.</param>
        /// <param name="alertSummaryParameter">Name of the AlertSummary...Parameter in device</param>
        /// <returns>Instance of this class with configured Alerts.</returns>
        public PtStepsViewModelBuilder AlertInformation(IDictionary<int, uint> alertStatusMask, uint alertsCountMask, string alertSummaryParameter)
        {
            // Entries are added one by one to the existing AlertStatusMask collection, so entries
            // already there are kept. A null dictionary throws at this foreach.
            foreach (KeyValuePair<int,uint> item in alertStatusMask)
            {
                ((ICollection<KeyValuePair<int, uint>>)Product.AlertStatusMask).Add(item);
            }
            Product.AlertsCountMask = alertsCountMask;
            // The null-tolerant overload is used here, so a null name leaves AlertSummaryParameter
            // null.
            Product.AlertSummaryParameter = AddParameter(alertSummaryParameter);
            Parts[nameof(AlertInformation)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for lower and upper range value.
        /// </summary>
        /// <param name="lowerRangeValue">Name of lower range value parameter in device.</param>
        /// <param name="upperRangeValue">Name of upper range value parameter in device.</param>
        /// <returns>Instance of this class with configured parameters for lower and upper range value.</returns>
        public PtStepsViewModelBuilder SetRangeValueParameters(string lowerRangeValue, string upperRangeValue)
        {
            // The one-argument overload registers both names as ShadowOnly and returns null for a
            // null name.
            Product.LowerRangeValueParameter = this.AddParameter(lowerRangeValue);
            Product.UpperRangeValueParameter = this.AddParameter(upperRangeValue);
            Parts[nameof(SetRangeValueParameters)] = true;
            return this;
        }
        
        /// <summary>
        /// Sets parameters for the reference position and the offset.
        /// </summary>
        /// <param name="referenceHeight">Name of the reference height parameter in device.</param>
        /// <param name="referenceOffset">Name of the reference offset parameter in device.</param>
        /// <returns>Instance of this class with configured reference position and offset parameters.</returns>
        public PtStepsViewModelBuilder ReferencePositionAndOffset(string referenceHeight, string referenceOffset)
        {
            // This replaces any ReferenceHeightParameter set by SetHeightParameters. The Parts
            // entry for this method is created here, not in the constructor.
            Product.ReferenceHeightParameter = AddParameter(referenceHeight, ParameterHandling.ShadowOnly);
            Product.ReferenceOffsetParameter = AddParameter(referenceOffset, ParameterHandling.ShadowOnly);
            Parts[nameof(ReferencePositionAndOffset)] = true;
            return this;
        }

        /// <summary>
        /// Sets parameters for Antenna.
        /// </summary>
        /// <param name="antennaType">Name of antenna type parameter in device.</param>
        /// <param name="antennaExtension">Name of antenna extension length parameter in device.</param>
        /// <returns>Instance of this class with configured antenna parameters.</returns>
        public PtStepsViewModelBuilder Antenna(string antennaType, string antennaExtension)
        {
            // This replaces the instances set by SetAntennaParameters, which uses the same
            // ShadowOnly handling but tolerates null names.
            Product.AntennaTypeParameter = AddParameter(antennaType, ParameterHandling.ShadowOnly);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtension, ParameterHandling.ShadowOnly);
            Parts[nameof(Antenna)] = true;
            return this;
        }
        
        /// <summary>
        /// Sets parameters for tankshape, tanktopshape and tankendshape 
        /// </summary>
        /// <param name="tankShape">Name of tankshape parameter in device.</param>
        /// <param name="topShape">Name of tanktopshape parameter in device.</param>
        /// <param name="endShape">Name of tankendshape parameter in device.</param>
        /// <returns>Instance of this class with configured tankshape, tanktopshape and tankendshape parameters.</returns>
        public PtStepsViewModelBuilder TankShape(string tankShape, string topShape, string endShape)
        {
            // This overwrites the shape properties written by SetShapeAndWidthParameters and
            // SetTopEndParameters.
            Product.TankShapeParameter = AddParameter(tankShape, ParameterHandling.ShadowOnly);
            Product.TankTopShapeParameter = AddParameter(topShape, ParameterHandling.ShadowOnly);
            Product.TankEndShapeParameter = AddParameter(endShape, ParameterHandling.ShadowOnly);
            Parts[nameof(TankShape)] = true;
            return this;
        }
        
        /// <summary>
        /// Sets parameters for tankshapewidth and endshapelength.
        /// </summary>
        /// <param name="shapeWidthParameter">Name of tankshapewidth parameter in device.</param>
        /// <param name="endShapeLengthParameter">Name of endshapelength parameter in device.</param>
        /// <returns>Instance of this class with configured tankshapewidth and endshapelength parameters.</returns>
        public PtStepsViewModelBuilder SetTankShapeSizeParameters(string shapeWidthParameter, string endShapeLengthParameter)
        {
            // TankShapeWidthParameter is shared with SetShapeAndWidthParameters;
            // EndLengthParameter is written only here.
            Product.TankShapeWidthParameter = AddParameter(shapeWidthParameter, ParameterHandling.ShadowOnly);
            Product.EndLengthParameter = AddParameter(endShapeLengthParameter, ParameterHandling.ShadowOnly);
            Parts[nameof(SetTankShapeSizeParameters)] = true;
            return this;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Null names return null without touching Product.Parameters, so optional names can be
        /// passed straight through. Registration through this overload is always ShadowOnly.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName)
        {
            if (parameterName == null)
            {
                return null;
            }

            // The view model is read back by name from the collection after it is registered.
            Product.Parameters.AddParameter(parameterName, ParameterHandling.ShadowOnly);
            return Product.Parameters[parameterName];
        }

        /// <summary>
        /// No null check: setters that may receive a null name use the one-argument overload.
        /// </summary>
        private IParameterViewModel AddParameter(string name, ParameterHandling handling)
        {
            Product.Parameters.AddParameter(name, handling);
            return Product.Parameters[name];
        }

        #endregion
    }
}
