/*
 * Fluent builder that creates a GsMeasurementRangeViewModel in its constructor, holds it as
 * Product, and fills it in one step at a time. Each configuration method stores device parameter
 * names or index values on the product and then flips its own Parts flag from false to true, so
 * Parts shows which steps were called. Methods that take parameter names send them through
 * AddParameter, which registers each name in Product.Parameters and returns the registered entry
 * for the product property. Every method returns the builder, and no step depends on another, so
 * calls can be chained in any order. A step that is never called leaves its product properties
 * unset and its flag false.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsMeasurementRangeViewModelBuilder : PageBuilder<GsMeasurementRangeViewModel>
    {
        /// <summary>
        /// Seeds one false flag per configuration method before Product exists. Each key string is
        /// the name of the method that sets it to true, so a new step needs both a key here and the
        /// matching assignment in its method.
        /// </summary>
        public GsMeasurementRangeViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional)
        {
            Parts["LengthMapping"] = false;
            Parts["VolumeMapping"] = false;
            Parts["ScaledVariableMapping"] = false;
            Parts["UserDefinedVariableMapping"] = false;
            Parts["VariableAssignment"] = false;
            Parts["SetRangeValueParameters"] = false;
            Parts["SetHeightParameters"] = false;
            Parts["ReferencePositionAndOffset"] = false;
            Parts["Antenna"] = false;
            Parts["TankShape"] = false;
            Parts["SetTypeParameters"] = false;
            Parts["SetTankShapeSizeParameters"] = false;
            Parts["SetBottomParameters"] = false;
            Parts["SetLevelSensorLimitParameters"] = false;
            Parts["SetUllageSensorLimitParameters"] = false;
            Parts["SetVolumeSensorLimitParameters"] = false;
            Parts["SetScaledVariableSensorLimitParameters"] = false;
            Parts["SetUserDefinedVariableSensorLimitParameters"] = false;
            Parts["SetUserScaledUnits"] = false;
            Parts["LengthUnits"] = false;
            Parts["VolumeUnits"] = false;
            Parts["PrimaryVariableRangeUnits"] = false;
            Parts["SetDeviceControlInformation"] = false;

            // Product is created only after the flags, and the three constructor arguments go to
            // the view model unchanged.
            Product = new GsMeasurementRangeViewModel(uipTools, parentPage, isOptional);
        }

        /// <summary>
        /// The four mapping methods store plain uint indexes on the product and register nothing in
        /// Product.Parameters. Here the level and distance indexes are set together, so the single
        /// LengthMapping flag covers both.
        /// </summary>
        public GsMeasurementRangeViewModelBuilder LengthMapping(uint indexLevel, uint indexDistance)
        {
            Product.IndexLevel = indexLevel;
            Product.IndexDistance = indexDistance;
            Parts["LengthMapping"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder VolumeMapping(uint indexVolume)
        {
            Product.IndexVolume = indexVolume;
            Parts["VolumeMapping"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder ScaledVariableMapping(uint indexScaledVariable)
        {
            Product.IndexScaledVariable = indexScaledVariable;
            Parts["ScaledVariableMapping"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder UserDefinedVariableMapping(uint indexUserDefinedVariable)
        {
            Product.IndexUserDefinedVariable = indexUserDefinedVariable;
            Parts["UserDefinedVariableMapping"] = true;
            return this;
        }

        /// <summary>
        /// The primary variable is registered with ReadAndWriteMap. If the name is null,
        /// AddParameter returns null and PrimaryVariableParameter stays null, but the part is still
        /// marked as set.
        /// </summary>
        public GsMeasurementRangeViewModelBuilder VariableAssignment(string primaryVariable)
        {
            Product.PrimaryVariableParameter = AddParameter(primaryVariable, ParameterHandling.ReadAndWriteMap);
            Parts["VariableAssignment"] = true;
            return this;
        }

        /// <summary>
        /// This is the only step that uses AddParameter's default ReadAndWrite handling. Every
        /// other method that takes a name passes ReadAndWriteMap explicitly.
        /// </summary>
        public GsMeasurementRangeViewModelBuilder SetRangeValueParameters(string lowerRangeValue, string upperRangeValue)
        {
            Product.LowerRangeValueParameter = AddParameter(lowerRangeValue);
            Product.UpperRangeValueParameter = AddParameter(upperRangeValue);
            Parts["SetRangeValueParameters"] = true;
            return this;
        }

        /// <summary>
        /// The tank and top heights are registered separately. If one name is null, only that
        /// property stays null and the other is still registered.
        /// </summary>
        public GsMeasurementRangeViewModelBuilder SetHeightParameters(string tankShapeHeightParameter, string topShapeHeightParameter)
        {
            Product.TankHeightParameter = AddParameter(tankShapeHeightParameter, ParameterHandling.ReadAndWriteMap);
            Product.TopHeightParameter = AddParameter(topShapeHeightParameter, ParameterHandling.ReadAndWriteMap);
            Parts["SetHeightParameters"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder ReferencePositionAndOffset(string referenceHeight, string referenceOffset)
        {
            Product.ReferenceHeightParameter = AddParameter(referenceHeight, ParameterHandling.ReadAndWriteMap);
            Product.ReferenceOffsetParameter = AddParameter(referenceOffset, ParameterHandling.ReadAndWriteMap);
            Parts["ReferencePositionAndOffset"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder Antenna(string antennaType, string antennaExtension)
        {
            Product.AntennaTypeParameter = AddParameter(antennaType, ParameterHandling.ReadAndWriteMap);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtension, ParameterHandling.ReadAndWriteMap);
            Parts["Antenna"] = true;
            return this;
        }

        /// <summary>
        /// Registers three shape parameters in the order tank, top, end, each under its own
        /// property.
        /// </summary>
        public GsMeasurementRangeViewModelBuilder TankShape(string tankShape, string topShape, string endShape)
        {
            Product.TankShapeParameter = AddParameter(tankShape, ParameterHandling.ReadAndWriteMap);
            Product.TankTopShapeParameter = AddParameter(topShape, ParameterHandling.ReadAndWriteMap);
            Product.TankEndShapeParameter = AddParameter(endShape, ParameterHandling.ReadAndWriteMap);
            Parts["TankShape"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder SetTypeParameters(string mountingTypeParameter, string productTypeParameter)
        {
            Product.MountingTypeParameter = AddParameter(mountingTypeParameter, ParameterHandling.ReadAndWriteMap);
            Product.ProductTypeParameter = AddParameter(productTypeParameter, ParameterHandling.ReadAndWriteMap);
            Parts["SetTypeParameters"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder SetTankShapeSizeParameters(string shapeWidthParameter, string endShapeLengthParameter)
        {
            Product.TankShapeWidthParameter = AddParameter(shapeWidthParameter, ParameterHandling.ReadAndWriteMap);
            Product.EndLengthParameter = AddParameter(endShapeLengthParameter, ParameterHandling.ReadAndWriteMap);
            Parts["SetTankShapeSizeParameters"] = true;
            return this;
        }

        /// <summary>
        /// The bottom offset, shape and shape height are registered in that order, and the one
        /// SetBottomParameters flag covers all three.
        /// </summary>
        public GsMeasurementRangeViewModelBuilder SetBottomParameters(string bottomOffsetParameter, string bottomShapeParameter, string bottomShapeHeightParameter)
        {
            Product.TankBottomOffsetParameter = AddParameter(bottomOffsetParameter, ParameterHandling.ReadAndWriteMap);
            Product.TankBottomShapeParameter = AddParameter(bottomShapeParameter, ParameterHandling.ReadAndWriteMap);
            Product.BottomShapeHeightParameter = AddParameter(bottomShapeHeightParameter, ParameterHandling.ReadAndWriteMap);
            Parts["SetBottomParameters"] = true;
            return this;
        }

        /// <summary>
        /// The five sensor-limit methods share one pattern: a lower and an upper limit parameter
        /// for one quantity, both registered with ReadAndWriteMap, under a single flag.
        /// </summary>
        public GsMeasurementRangeViewModelBuilder SetLevelSensorLimitParameters(string lowerLevelSensorLimitParameter, string upperLevelSensorLimitParameter)
        {
            Product.LowerLevelSensorLimitParameter = AddParameter(lowerLevelSensorLimitParameter, ParameterHandling.ReadAndWriteMap);
            Product.UpperLevelSensorLimitParameter = AddParameter(upperLevelSensorLimitParameter, ParameterHandling.ReadAndWriteMap);
            Parts["SetLevelSensorLimitParameters"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder SetUllageSensorLimitParameters(string lowerUllageSensorLimitParameter, string upperUllageSensorLimitParameter)
        {
            Product.LowerUllageSensorLimitParameter = AddParameter(lowerUllageSensorLimitParameter, ParameterHandling.ReadAndWriteMap);
            Product.UpperUllageSensorLimitParameter = AddParameter(upperUllageSensorLimitParameter, ParameterHandling.ReadAndWriteMap);
            Parts["SetUllageSensorLimitParameters"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder SetVolumeSensorLimitParameters(string lowerVolumeSensorLimitParameter, string upperVolumeSensorLimitParameter)
        {
            Product.LowerVolumeSensorLimitParameter = AddParameter(lowerVolumeSensorLimitParameter, ParameterHandling.ReadAndWriteMap);
            Product.UpperVolumeSensorLimitParameter = AddParameter(upperVolumeSensorLimitParameter, ParameterHandling.ReadAndWriteMap);
            Parts["SetVolumeSensorLimitParameters"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder SetScaledVariableSensorLimitParameters(string lowerScaledVariableSensorLimitParameter, string upperScaledVariableSensorLimitParameter)
        {
            Product.LowerScaledVariableSensorLimitParameter = AddParameter(lowerScaledVariableSensorLimitParameter, ParameterHandling.ReadAndWriteMap);
            Product.UpperScaledVariableSensorLimitParameter = AddParameter(upperScaledVariableSensorLimitParameter, ParameterHandling.ReadAndWriteMap);
            Parts["SetScaledVariableSensorLimitParameters"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder SetUserDefinedVariableSensorLimitParameters(string lowerUserDefinedVariableSensorLimitParameter, string upperUserDefinedVariableSensorLimitParameter)
        {
            Product.LowerUserDefinedVariableSensorLimitParameter = AddParameter(lowerUserDefinedVariableSensorLimitParameter, ParameterHandling.ReadAndWriteMap);
            Product.UpperUserDefinedVariableSensorLimitParameter = AddParameter(upperUserDefinedVariableSensorLimitParameter, ParameterHandling.ReadAndWriteMap);
            Parts["SetUserDefinedVariableSensorLimitParameters"] = true;
            return this;
        }

        /// <summary>
        /// The first argument becomes UserDefinedVariableUnitParameter and the second
        /// ScaledVariableUnitParameter, so callers must pass the user-defined unit first.
        /// </summary>
        public GsMeasurementRangeViewModelBuilder SetUserScaledUnits(string userVariableUnit, string scaledUnit)
        {
            Product.UserDefinedVariableUnitParameter = AddParameter(userVariableUnit, ParameterHandling.ReadAndWriteMap);
            Product.ScaledVariableUnitParameter = AddParameter(scaledUnit, ParameterHandling.ReadAndWriteMap);
            Parts["SetUserScaledUnits"] = true;
            return this;
        }

        /// <summary>
        /// The unit methods pair a device unit parameter with its presentation counterpart. Both
        /// names are registered, so both end up in Product.Parameters.
        /// </summary>
        public GsMeasurementRangeViewModelBuilder LengthUnits(string lengthUnit, string presentationLengthUnit)
        {
            Product.LengthUnitParameter = AddParameter(lengthUnit, ParameterHandling.ReadAndWriteMap);
            Product.PresentationLengthUnitParameter = AddParameter(presentationLengthUnit, ParameterHandling.ReadAndWriteMap);
            Parts["LengthUnits"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder VolumeUnits(string volumeUnit, string presentationVolumeUnit)
        {
            Product.VolumeUnitParameter = AddParameter(volumeUnit, ParameterHandling.ReadAndWriteMap);
            Product.PresentationVolumeUnitParameter = AddParameter(presentationVolumeUnit, ParameterHandling.ReadAndWriteMap);
            Parts["VolumeUnits"] = true;
            return this;
        }

        public GsMeasurementRangeViewModelBuilder PrimaryVariableRangeUnits(string devicePrimaryVariableRangeUnit, string presentationPrimaryVariableRangeUnit)
        {
            Product.DevicePrimaryVariableRangeUnitParameter = AddParameter(devicePrimaryVariableRangeUnit, ParameterHandling.ReadAndWriteMap);
            Product.PresentationPrimaryVariableRangeUnitParameter = AddParameter(presentationPrimaryVariableRangeUnit, ParameterHandling.ReadAndWriteMap);
            Parts["PrimaryVariableRangeUnits"] = true;
            return this;
        }

        /// <summary>
        /// Stores the head type and the provider object directly on the product. Nothing is
        /// registered in Product.Parameters, and the provider reference is assigned as given,
        /// whether or not it is null.
        /// </summary>
        public GsMeasurementRangeViewModelBuilder SetDeviceControlInformation(DeviceControlTransmitterHeadType transmitterHeadType, IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;
            Parts["SetDeviceControlInformation"] = true;
            return this;
        }

        /// <summary>
        /// Gives every name-taking method its product property value. If name is null, it returns
        /// null without touching Product.Parameters. Otherwise it registers the name with the
        /// requested handling and reads the entry back by name, so the property holds the same
        /// object the parameter collection keeps. Example: AddParameter(name) registers the name
        /// with ReadAndWrite, while AddParameter(name, ParameterHandling.ReadAndWriteMap) uses the
        /// map variant.
        /// </summary>
        protected IParameterViewModel AddParameter(string name, ParameterHandling handling = ParameterHandling.ReadAndWrite)
        {
            if (name == null)
            {
                return null;
            }
            Product.Parameters.AddParameter(name, handling);
            // The entry is looked up by the same name it was registered under, rather than being
            // taken from the AddParameter call.
            return Product.Parameters[name];
        }
    }
}
