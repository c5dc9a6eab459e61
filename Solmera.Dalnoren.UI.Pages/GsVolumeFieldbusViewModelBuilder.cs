/*
 * Fluent builder that creates the fieldbus volume page and wires device parameters into it by
 * name. Each Set method either stores a value on the product or forwards to a shared Init helper
 * of the base builder. It then returns the builder so calls can be chained. Parts records which
 * steps have run; the two fieldbus-specific entries are registered as false here and set to true
 * by their setters, next to the entries the base constructor registers.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsVolumeFieldbusViewModelBuilder : GsVolumeViewModelBuilderBase<GsVolumeFieldbusViewModel>
    {
        public GsVolumeFieldbusViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // The product is created here, so every later setter writes into this one instance.
            Product = new GsVolumeFieldbusViewModel(uipTools, parentPage);

            // Registering these names as false makes the Parts map show them as not done until
            // their setters run.
            Parts["SetHostDataScratchParameter"] = false;
            Parts["SetVolumeMask"] = false;
        }

        public GsVolumeFieldbusViewModelBuilder SetHostDataScratchParameter(string hostDataScratchParameterName)
        {
            // Added with Read handling rather than the helper's ReadWrite default. The view model
            // parses its display value in CheckValidity.
            Product.HostDataScratchParameter = AddParameter(hostDataScratchParameterName, ParameterHandling.Read);

            Parts["SetHostDataScratchParameter"] = true;

            return this;
        }

        public GsVolumeFieldbusViewModelBuilder SetVolumeMask(uint volumeMask)
        {
            // Stored as given. The view model requires all of these bits to be set in the parsed
            // capability value.
            Product.MapVolume = volumeMask;

            Parts["SetVolumeMask"] = true;

            return this;
        }

        /// <summary>
        /// This and the following setters only forward to the base Init helpers. Those helpers add
        /// the named parameters with read-write handling and mark their own Parts entries.
        /// </summary>
        public GsVolumeFieldbusViewModelBuilder SetVolumeParameters(string volumeCalcMethodParameter, string volumeOffsetParameter, string volumeTableStatusParameter)
        {
            InitVolumeParameters(volumeCalcMethodParameter, volumeOffsetParameter, volumeTableStatusParameter);

            return this;
        }

        public GsVolumeFieldbusViewModelBuilder SetTankTopParameters(string tankTopShapeParameter, string topShapeHeightParameter)
        {
            InitTankTopParameters(tankTopShapeParameter, topShapeHeightParameter);

            return this;
        }

        public GsVolumeFieldbusViewModelBuilder SetLengthParameters(string endShapeLengthParameter, string tankShapeLengthParameter)
        {
            InitLengthParameters(endShapeLengthParameter, tankShapeLengthParameter);

            return this;
        }

        public GsVolumeFieldbusViewModelBuilder SetHeightParameters(string referenceHeightParameter, string tankShapeHeightParameter, string bottomShapeHeightParameter)
        {
            InitHeightParameters(referenceHeightParameter, tankShapeHeightParameter, bottomShapeHeightParameter);

            return this;
        }

        public GsVolumeFieldbusViewModelBuilder SetAntennaParameters(string antennaTypeParameter, string antennaExtensionLengthParameter, string mountingTypeParameter)
        {
            InitAntennaParameters(antennaTypeParameter, antennaExtensionLengthParameter, mountingTypeParameter);

            return this;
        }

        public GsVolumeFieldbusViewModelBuilder SetSizingParameters(string bottomOffsetParameter, string tankShapeWidthParameter)
        {
            InitSizingParameters(bottomOffsetParameter, tankShapeWidthParameter);

            return this;
        }

        public GsVolumeFieldbusViewModelBuilder SetShapeParameters(string tankShapeParameter, string tankBottomShapeParameter, string tankEndShapeParameter)
        {
            InitShapeParameters(tankShapeParameter, tankBottomShapeParameter, tankEndShapeParameter);

            return this;
        }

        /// <summary>
        /// The strapping-point name pairs go onto the product as a list. Only the strap-points
        /// parameter itself is added to the parameter collection.
        /// </summary>
        public GsVolumeFieldbusViewModelBuilder SetStrappingPointParameters(string strapPointsParameter, IList<StringPair> strappingPointParameters)
        {
            InitStrappingPointParameters(strapPointsParameter, strappingPointParameters);

            return this;
        }

        /// <summary>
        /// Stores the head type and provider on the product without adding anything to the device
        /// parameter list.
        /// </summary>
        public GsVolumeFieldbusViewModelBuilder SetDeviceControlInformation(DeviceControlTransmitterHeadType transmitterHeadType,
            IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            InitDeviceControlInformation(transmitterHeadType, deviceControlInfarmationProvider);

            return this;
        }
    }
}
