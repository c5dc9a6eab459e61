/*
 * Shared base for the volume page builders, generic over the view model type they produce. Its
 * constructor registers a Parts entry as false for each group of settings. Each Init helper adds
 * the named device parameters through AddParameter, assigns them to the product's properties and
 * marks its group true. Derived constructors assign Product after this constructor has run, so the
 * helpers may only be called once Product is set.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public abstract class GsVolumeViewModelBuilderBase<T> : PageBuilder<T> where T : LevelSetupVolumeViewModel
    {
        protected GsVolumeViewModelBuilderBase()
        {
            // These entries start as false and are set to true only by the matching Init helper
            // below.
            Parts["InitVolumeParameters"] = false;
            Parts["InitAntennaParameters"] = false;
            Parts["InitStrappingPointParameters"] = false;
            Parts["InitLengthParameters"] = false;
            Parts["InitTankTopParameters"] = false;
            Parts["InitHeightParameters"] = false;
            Parts["InitSizingParameters"] = false;
            Parts["InitShapeParameters"] = false;
            Parts["InitDeviceControlInformation"] = false;
        }

        protected void InitVolumeParameters(string volumeCalcMethodParameter, string volumeOffsetParameter, string volumeTableStatusParameter)
        {
            // Each parameter is added with the default ReadWrite handling. A null name leaves the
            // property null.
            Product.VolumeCalcMethodParameter = AddParameter(volumeCalcMethodParameter);
            Product.VolumeOffsetParameter = AddParameter(volumeOffsetParameter);
            Product.VolumeTableStatusParameter = AddParameter(volumeTableStatusParameter);

            Parts["InitVolumeParameters"] = true;
        }

        protected void InitTankTopParameters(string tankTopShapeParameter, string topShapeHeightParameter)
        {
            Product.TankTopShapeParameter = AddParameter(tankTopShapeParameter);
            Product.TopShapeHeightParameter = AddParameter(topShapeHeightParameter);

            Parts["InitTankTopParameters"] = true;
        }

        protected void InitLengthParameters(string endShapeLengthParameter, string tankShapeLengthParameter)
        {
            Product.EndShapeLengthParameter = AddParameter(endShapeLengthParameter);
            Product.TankShapeLengthParameter = AddParameter(tankShapeLengthParameter);

            Parts["InitLengthParameters"] = true;
        }

        protected void InitHeightParameters(string referenceHeightParameter, string tankShapeHeightParameter, string bottomShapeHeightParameter)
        {
            Product.ReferenceHeightParameter = AddParameter(referenceHeightParameter);
            Product.TankShapeHeightParameter = AddParameter(tankShapeHeightParameter);
            Product.BottomShapeHeightParameter = AddParameter(bottomShapeHeightParameter);

            Parts["InitHeightParameters"] = true;
        }

        protected void InitAntennaParameters(string antennaTypeParameter, string antennaExtensionLengthParameter, string mountingTypeParameter)
        {
            Product.AntennaTypeParameter = AddParameter(antennaTypeParameter);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtensionLengthParameter);
            Product.MountingTypeParameter = AddParameter(mountingTypeParameter);

            Parts["InitAntennaParameters"] = true;
        }

        protected void InitSizingParameters(string bottomOffsetParameter, string tankShapeWidthParameter)
        {
            Product.BottomOffsetParameter = AddParameter(bottomOffsetParameter);
            Product.TankShapeWidthParameter = AddParameter(tankShapeWidthParameter);

            Parts["InitSizingParameters"] = true;
        }

        protected void InitShapeParameters(string tankShapeParameter, string tankBottomShapeParameter, string tankEndShapeParameter)
        {
            Product.TankShapeParameter = AddParameter(tankShapeParameter);
            Product.TankBottomShapeParameter = AddParameter(tankBottomShapeParameter);
            Product.TankEndShapeParameter = AddParameter(tankEndShapeParameter);

            Parts["InitShapeParameters"] = true;
        }

        protected void InitStrappingPointParameters(string strapPointsParameter, IList<StringPair> strappingPointParameters)
        {
            Product.StrapPointsParameter = AddParameter(strapPointsParameter);
            // The list is assigned by reference; only the strap-points name is added to the
            // parameter collection.
            Product.StrappingPointParameters = strappingPointParameters;

            Parts["InitStrappingPointParameters"] = true;
        }

        protected void InitDeviceControlInformation(DeviceControlTransmitterHeadType transmitterHeadType, IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            Product.TransmitterHeadType = transmitterHeadType;
            // Neither value goes through AddParameter, so nothing is added to the product's
            // parameter collection.
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;

            Parts["InitDeviceControlInformation"] = true;
        }

        /// <summary>
        /// Shared by every Init helper and by the derived builders, which pass Read for parameters
        /// that are only read.
        /// </summary>
        protected IParameterViewModel AddParameter(string name, ParameterHandling handling = ParameterHandling.ReadWrite)
        {
            // A null name adds nothing and returns null, so the matching product property ends up
            // null.
            if (name == null)
                return null;

            // Adds the name to the product's collection, then returns that collection's entry by
            // name, so the product holds the same instance the collection keeps.
            Product.Parameters.AddParameter(name, handling);
            return Product.Parameters[name];
        }
    }
}
