/*
 * Fluent builder that creates a fieldbus level-verification view model and configures it from
 * device parameter names. The constructor creates the product and seeds one Parts entry per setter
 * with false. Each Set method writes its values onto the product, flips its own entry to true and
 * returns the builder, so calls can be chained. Setters that take parameter names route them
 * through AddParameter, which registers each name in the product's Parameters collection and
 * stores the registered parameter view model in the matching property. The echo list, status masks
 * and device control values are stored as given.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsVerifyLevelFieldbusViewModelBuilder : PageBuilder<GsVerifyLevelFieldbusViewModel>
    {
        public GsVerifyLevelFieldbusViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional)
        {
            // The product exists from construction on, so each setter writes straight into it; the
            // eleven Parts keys below match the setter names and stay false until that setter
            // runs.
            Product = new GsVerifyLevelFieldbusViewModel(uipTools, parentPage, isOptional);
            Parts["SetLevelParameters"] = false;
            Parts["SetAntennaParameters"] = false;
            Parts["SetTypeParameters"] = false;
            Parts["SetTopShapeParameters"] = false;
            Parts["SetTankBottomParameters"] = false;
            Parts["SetTankEndShapeParameters"] = false;
            Parts["SetTankShapeParameters"] = false;
            Parts["SetReferenceHeightParameter"] = false;
            Parts["SetEchoParameters"] = false;
            Parts["SetStatusMasks"] = false;
            Parts["SetDeviceControlInformation"] = false;
        }

        public GsVerifyLevelFieldbusViewModelBuilder SetLevelParameters(
            string levelValueParameter,
            string levelStatusParameter,
            string userLevelOffsetParameter)
        {
            // Level value and status are kept only as names and are not registered in Parameters,
            // unlike the offset below.
            Product.LevelParameterName = levelValueParameter;
            Product.LevelStatusParameterName = levelStatusParameter;
            // The offset is registered with read and write handling, the same flag pair
            // AddParameter would use by default.
            Product.UserLevelOffsetParameter = AddParameter(userLevelOffsetParameter,
                 ParameterHandling.GetFromDevice | ParameterHandling.WriteToDevice);
            Parts["SetLevelParameters"] = true;
            return this;
        }

        public GsVerifyLevelFieldbusViewModelBuilder SetAntennaParameters(
            string antennaTypeParameter,
            string antennaExtensionParameter)
        {
            Product.AntennaTypeParameter = AddParameter(antennaTypeParameter);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtensionParameter);
            Parts["SetAntennaParameters"] = true;
            return this;
        }

        public GsVerifyLevelFieldbusViewModelBuilder SetTypeParameters(
            string mountingTypeParameter,
            string productTypeParameter)
        {
            Product.MountingTypeParameter = AddParameter(mountingTypeParameter);
            Product.ProductTypeParameter = AddParameter(productTypeParameter);
            Parts["SetTypeParameters"] = true;
            return this;
        }

        public GsVerifyLevelFieldbusViewModelBuilder SetTopShapeParameters(
            string topShapeParameter,
            string topShapeHeightParameter)
        {
            Product.TankTopShapeParameter = AddParameter(topShapeParameter);
            Product.TopShapeHeightParameter = AddParameter(topShapeHeightParameter);
            Parts["SetTopShapeParameters"] = true;
            return this;
        }

        public GsVerifyLevelFieldbusViewModelBuilder SetReferenceHeightParameter(
            string referenceHeightParameter)
        {
            // A single name; passing null leaves ReferenceHeightParameter null through
            // AddParameter.
            Product.ReferenceHeightParameter = AddParameter(referenceHeightParameter);
            Parts["SetReferenceHeightParameter"] = true;
            return this;
        }

        public GsVerifyLevelFieldbusViewModelBuilder SetTankBottomParameters(
            string bottomOffsetParameter,
            string bottomShapeParameter,
            string bottomShapeHeightParameter)
        {
            Product.BottomOffsetParameter = AddParameter(bottomOffsetParameter);
            Product.TankBottomShapeParameter = AddParameter(bottomShapeParameter);
            Product.BottomShapeHeightParameter = AddParameter(bottomShapeHeightParameter);
            Parts["SetTankBottomParameters"] = true;
            return this;
        }

        public GsVerifyLevelFieldbusViewModelBuilder SetTankEndShapeParameters(
            string tankEndShapeParameter,
            string endShapeLengthParameter)
        {
            Product.TankEndShapeParameter = AddParameter(tankEndShapeParameter);
            Product.EndShapeLengthParameter = AddParameter(endShapeLengthParameter);
            Parts["SetTankEndShapeParameters"] = true;
            return this;
        }

        public GsVerifyLevelFieldbusViewModelBuilder SetTankShapeParameters(
            string tankShapeParameter,
            string tankShapeHeightParameter,
            string tankShapeWidthParameter)
        {
            Product.TankShapeParameter = AddParameter(tankShapeParameter);
            Product.TankShapeHeightParameter = AddParameter(tankShapeHeightParameter);
            Product.TankShapeWidthParameter = AddParameter(tankShapeWidthParameter);
            Parts["SetTankShapeParameters"] = true;
            return this;
        }

        public GsVerifyLevelFieldbusViewModelBuilder SetEchoParameters(
            IEnumerable<EchoParameters> echoParameterNames)
        {
            // The sequence reference is stored as given, without enumerating it or registering any
            // of its names in Parameters.
            Product.EchoParameterNames = echoParameterNames;
            Parts["SetEchoParameters"] = true;
            return this;
        }

        public GsVerifyLevelFieldbusViewModelBuilder SetStatusMasks(uint simulatedStatusMask, uint goodStatusMask)
        {
            // Both masks are raw bit masks copied onto the product unchanged.
            Product.SimulatedStatusMask = simulatedStatusMask;
            Product.GoodStatusMask = goodStatusMask;
            Parts["SetStatusMasks"] = true;
            return this;
        }

        public GsVerifyLevelFieldbusViewModelBuilder SetDeviceControlInformation(
            DeviceControlTransmitterHeadType transmitterHeadType,
            IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;
            Parts["SetDeviceControlInformation"] = true;
            return this;
        }

        /// <summary>
        /// Returns null for a null name, so an unused parameter can be skipped and its product
        /// property stays null. Otherwise the name is added to the product's Parameters with the
        /// given handling, which defaults to both reading from and writing to the device, and the
        /// view model is then looked up by the same name.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName, ParameterHandling parameterHandling = ParameterHandling.GetFromDevice | ParameterHandling.WriteToDevice)
        {
            if (parameterName == null)
            {
                return null;
            }
            // Registration has to come before the indexer lookup below, which fetches the entry
            // stored under this name.
            Product.Parameters.AddParameter(parameterName, parameterHandling);
            return Product.Parameters[parameterName];
        }
    }
}
