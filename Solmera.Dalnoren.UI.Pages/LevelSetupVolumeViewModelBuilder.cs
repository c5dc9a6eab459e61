/*
 * Builds a LevelSetupVolumeViewModel through chained calls. Each call registers one group of tank,
 * antenna, volume or strapping parameters on the product, stores the view models in its properties
 * and marks that group done in Parts. Most groups go through AddParameter, which reuses a view
 * model already held by the parent page under the same name, so both pages share one instance. The
 * volume and strapping point groups register their names directly instead. The constructor creates
 * the product first and marks all nine groups as not done.
 */
using System.Collections.Generic;

using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public class LevelSetupVolumeViewModelBuilder : PageBuilder<LevelSetupVolumeViewModel>
    {
        public LevelSetupVolumeViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            Product = new LevelSetupVolumeViewModel(uipTools, parentPage);

            // Each entry starts false and is set to true by the matching method, so Parts records
            // which groups were supplied.
            Parts["SetVolumeParameters"] = false;
            Parts["SetAntennaParameters"] = false;
            Parts["SetStrappingPointParameters"] = false;
            Parts["SetLengthParameters"] = false;
            Parts["SetTankTopParameters"] = false;
            Parts["SetHeightParameters"] = false;
            Parts["SetSizingParameters"] = false;
            Parts["SetShapeParameters"] = false;
            Parts["SetDeviceControlInformation"] = false;
        }

        /// <summary>
        /// Unlike most groups, these names bypass AddParameter: there is no null check and no reuse
        /// from the parent page, and each name is registered on this page directly.
        /// </summary>
        public LevelSetupVolumeViewModelBuilder SetVolumeParameters(string volumeCalcMethodParameter, string volumeOffsetParameter, string volumeTableStatusParameter)
        {
            Product.Parameters.AddParameter(volumeCalcMethodParameter);
            Product.VolumeCalcMethodParameter = Product.Parameters[volumeCalcMethodParameter];

            Product.Parameters.AddParameter(volumeOffsetParameter);
            Product.VolumeOffsetParameter = Product.Parameters[volumeOffsetParameter];

            Product.Parameters.AddParameter(volumeTableStatusParameter);
            Product.VolumeTableStatusParameter = Product.Parameters[volumeTableStatusParameter];

            Parts["SetVolumeParameters"] = true;
            return this;
        }

        public LevelSetupVolumeViewModelBuilder SetTankTopParameters(string tankTopShapeParameter, string topShapeHeightParameter)
        {
            // A null name gives a null property, because AddParameter returns null for it.
            Product.TankTopShapeParameter = AddParameter(tankTopShapeParameter);
            Product.TopShapeHeightParameter = AddParameter(topShapeHeightParameter);

            Parts["SetTankTopParameters"] = true;
            return this;
        }
        
        public LevelSetupVolumeViewModelBuilder SetLengthParameters(string endShapeLengthParameter, string tankShapeLengthParameter)
        {
            Product.EndShapeLengthParameter = AddParameter(endShapeLengthParameter);
            Product.TankShapeLengthParameter = AddParameter(tankShapeLengthParameter);

            Parts["SetLengthParameters"] = true;
            return this;
        }

        public LevelSetupVolumeViewModelBuilder SetHeightParameters(string referenceHeightParameter, string tankShapeHeightParameter, string bottomShapeHeightParameter)
        {
            Product.ReferenceHeightParameter = AddParameter(referenceHeightParameter);
            Product.TankShapeHeightParameter = AddParameter(tankShapeHeightParameter);
            Product.BottomShapeHeightParameter = AddParameter(bottomShapeHeightParameter);

            Parts["SetHeightParameters"] = true;
            return this;
        }

        public LevelSetupVolumeViewModelBuilder SetAntennaParameters(
            string antennaTypeParameter,
            string antennaExtensionLengthParameter,
            string mountingTypeParameter )
        {
            Product.AntennaTypeParameter = AddParameter(antennaTypeParameter);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtensionLengthParameter);
            Product.MountingTypeParameter = AddParameter(mountingTypeParameter);

            Parts["SetAntennaParameters"] = true;

            return this;
        }

        public LevelSetupVolumeViewModelBuilder SetSizingParameters(string bottomOffsetParameter, string tankShapeWidthParameter)
        {
            Product.BottomOffsetParameter = AddParameter(bottomOffsetParameter);

            Product.TankShapeWidthParameter = AddParameter(tankShapeWidthParameter);

            Parts["SetSizingParameters"] = true;

            return this;
        }

        public LevelSetupVolumeViewModelBuilder SetShapeParameters(string tankShapeParameter, string tankBottomShapeParameter, string tankEndShapeParameter)
        {
            Product.TankShapeParameter = AddParameter(tankShapeParameter);
            Product.TankBottomShapeParameter = AddParameter(tankBottomShapeParameter);
            Product.TankEndShapeParameter = AddParameter(tankEndShapeParameter);

            Parts["SetShapeParameters"] = true;

            return this;
        }

        ////// Input value on first position and output value on second
        public LevelSetupVolumeViewModelBuilder SetStrappingPointParameters(string strapPointsParameter, IList<StringPair> strappingPointParameters)
        {
            // Only the strap points parameter is registered here. The pair list is stored on the
            // product as the same instance, and its names are not added to the parameter
            // collection.
            Product.Parameters.AddParameter(strapPointsParameter);
            Product.StrapPointsParameter = Product.Parameters[strapPointsParameter];

            Product.StrappingPointParameters = strappingPointParameters;

            Parts["SetStrappingPointParameters"] = true;

            return this;
        }

        /// <summary>
        /// Stores the head type and provider as given; no parameter is registered.
        /// </summary>
        public LevelSetupVolumeViewModelBuilder SetDeviceControlInformation(DeviceControlTransmitterHeadType transmitterHeadType, IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            Product.TransmitterHeadType = transmitterHeadType;

            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;

            Parts["SetDeviceControlInformation"] = true;

            return this;
        }

        /// <summary>
        /// Returns null for a null name. If the parent page is a DevicePageBase that holds a
        /// non-null view model under this name, that same instance is added to this page. In every
        /// other case, including a null parent, a new entry is registered with the given handling.
        /// The result is then read back from this page's collection by name.
        /// </summary>
        private IParameterViewModel AddParameter(string name, ParameterHandling handling = ParameterHandling.ReadWrite)
        {
            if (name == null)
            {
                return null;
            }

            bool added = false;
            if (Product.ParentPage != null)
            {
                DevicePageBase parentPage = Product.ParentPage as DevicePageBase;
                if (parentPage != null &&
                    parentPage.Parameters.Parameters.ContainsKey(name))
                {
                    IParameterViewModel tankShapeParam = parentPage.Parameters.Parameters[name];
                    if (tankShapeParam != null)
                    {
                        Product.Parameters.AddParameter(tankShapeParam);
                        added = true;
                    }
                }
            }

            // handling is used only on this path; a reused parent view model keeps whatever
            // handling it already has.
            if (!added)
            {
                Product.Parameters.AddParameter(name, handling);
            }

            return Product.Parameters[name];
        }
    }
    /// <summary>
    /// Holds one strapping point as an input name and an output name, which only the constructor
    /// sets.
    /// </summary>
    public class StringPair
    {
        public StringPair(string inputValue, string outputValue)
        {
            InputValue = inputValue;
            OutputValue = outputValue;
        }

        public string InputValue
        {
            get;
            private set;
        }

        public string OutputValue
        {
            get;
            private set;
        }
    }
}
