/*
 * Fluent builder for the HART volume page. It creates the view model, turns a collection of
 * variable assignment names into read-only parameters, and forwards every other setter to the
 * shared Init helpers of the base builder. Each setter returns the builder for chaining. The Parts
 * entry for variable assignments is registered as false here and becomes true once its setter
 * runs.
 */
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsVolumeHartViewModelBuilder : GsVolumeViewModelBuilderBase<GsVolumeHartViewModel>
    {
        public GsVolumeHartViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // The product exists from construction onward, so every setter writes into the same
            // instance.
            Product = new GsVolumeHartViewModel(uipTools, parentPage);

            Parts["SetVariableAssignmentParameters"] = false;
        }

        public GsVolumeHartViewModelBuilder SetVariableAssignmentParameters(ICollection<string> variableAssignments)
        {
            // Select is lazy; ToList on the next line runs it, and that is when each name is added
            // as a read-only parameter. An empty collection yields an empty list, for which
            // CheckValidity returns false.
            var variableAssignmentsParameters = variableAssignments.Select(varName => AddParameter(varName, ParameterHandling.Read));

            // The product receives a fixed list, so later changes to the caller's collection are
            // not reflected.
            Product.VariableAssignments = variableAssignmentsParameters.ToList();

            Parts["SetVariableAssignmentParameters"] = true;
            return this;
        }

        /// <summary>
        /// This and the following setters forward to the base helpers, which add the named
        /// parameters as read-write and mark their Parts entries.
        /// </summary>
        public GsVolumeHartViewModelBuilder SetVolumeParameters(string volumeCalcMethodParameter, string volumeOffsetParameter, string volumeTableStatusParameter)
        {
            InitVolumeParameters(volumeCalcMethodParameter, volumeOffsetParameter, volumeTableStatusParameter);

            return this;
        }

        public GsVolumeHartViewModelBuilder SetTankTopParameters(string tankTopShapeParameter, string topShapeHeightParameter)
        {
            InitTankTopParameters(tankTopShapeParameter, topShapeHeightParameter);

            return this;
        }

        public GsVolumeHartViewModelBuilder SetLengthParameters(string endShapeLengthParameter, string tankShapeLengthParameter)
        {
            InitLengthParameters(endShapeLengthParameter, tankShapeLengthParameter);

            return this;
        }

        public GsVolumeHartViewModelBuilder SetHeightParameters(string referenceHeightParameter, string tankShapeHeightParameter, string bottomShapeHeightParameter)
        {
            InitHeightParameters(referenceHeightParameter, tankShapeHeightParameter, bottomShapeHeightParameter);

            return this;
        }

        public GsVolumeHartViewModelBuilder SetAntennaParameters(string antennaTypeParameter, string antennaExtensionLengthParameter, string mountingTypeParameter)
        {
            InitAntennaParameters(antennaTypeParameter, antennaExtensionLengthParameter, mountingTypeParameter);

            return this;
        }

        public GsVolumeHartViewModelBuilder SetSizingParameters(string bottomOffsetParameter, string tankShapeWidthParameter)
        {
            InitSizingParameters(bottomOffsetParameter, tankShapeWidthParameter);

            return this;
        }

        public GsVolumeHartViewModelBuilder SetShapeParameters(string tankShapeParameter, string tankBottomShapeParameter, string tankEndShapeParameter)
        {
            InitShapeParameters(tankShapeParameter, tankBottomShapeParameter, tankEndShapeParameter);

            return this;
        }

        /// <summary>
        /// The name pairs are stored on the product as given; only the strap-points parameter is
        /// registered.
        /// </summary>
        public GsVolumeHartViewModelBuilder SetStrappingPointParameters(string strapPointsParameter, IList<StringPair> strappingPointParameters)
        {
            InitStrappingPointParameters(strapPointsParameter, strappingPointParameters);

            return this;
        }

        /// <summary>
        /// Stores the head type and provider without registering any device parameter.
        /// </summary>
        public GsVolumeHartViewModelBuilder SetDeviceControlInformation(DeviceControlTransmitterHeadType transmitterHeadType,
            IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            InitDeviceControlInformation(transmitterHeadType, deviceControlInfarmationProvider);

            return this;
        }
    }
}
