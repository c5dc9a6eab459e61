namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// LevelSetupGeometryViewModelBuilder generates <see cref="LevelSetupGeometryViewModel"/> instanes.
    /// </summary>
    public class LevelSetupGeometryViewModelBuilder : PageBuilder<LevelSetupGeometryViewModel>
    {
        /// <summary>
        /// LevelSetupGeometryViewModelBuilder generates <see cref="LevelSetupGeometryViewModel"/> instanes.
        /// </summary>
        /// <param name="uipTools">Uip UI tools.</param>
        /// <param name="parentPage">Parent IPage instance.</param>
        public LevelSetupGeometryViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            Parts["SetReferenceParameters"] = false;
            Parts["SetEndShapeParameters"] = false;
            Parts["SetHeightParameters"] = false;
            Parts["SetSizingParameters"] = false;
            Parts["SetShapeParameters"] = false;
            Parts["SetConfigAndBottomOffset"] = false;
            Parts["SetAntennaParameters"] = false;
            Parts["SetDeviceControlInformation"] = false;

            // The product is created before any Set method runs, so all of them can assign into
            // it.
            Product = new LevelSetupGeometryViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Sets reference related parameters.
        /// </summary>
        /// <param name="referenceHeightParameter">Reference height parameter name.</param>
        /// <param name="referenceOffsetParameter">Reference offset parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupGeometryViewModelBuilder SetReferenceParameters(string referenceHeightParameter, string referenceOffsetParameter)
        {
            Product.ReferenceHeightParameter = AddParameter(referenceHeightParameter);
            Product.ReferenceOffsetParameter = AddParameter(referenceOffsetParameter);
            Parts["SetReferenceParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets end shape related parameters.
        /// </summary>
        /// <param name="endShapeParameter">End shape parameter name.</param>
        /// <param name="endShapeLengthParameter">End shape length parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupGeometryViewModelBuilder SetEndShapeParameters(string endShapeParameter, string endShapeLengthParameter)
        {
            // Argument order differs from the environment builder: here the shape comes first and
            // the length second.
            Product.TankEndShapeParameter = AddParameter(endShapeParameter);
            Product.EndShapeLengthParameter = AddParameter(endShapeLengthParameter);
            Parts["SetEndShapeParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets height related parameters.
        /// </summary>
        /// <param name="shapeHeightParameter">Shape height parameter name.</param>
        /// <param name="topShapeHeightParameter">Top shape height parameter name.</param>
        /// <param name="bottomShapeHeightParameter">Bottom shape height parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupGeometryViewModelBuilder SetHeightParameters(string shapeHeightParameter, string topShapeHeightParameter, string bottomShapeHeightParameter)
        {
            Product.ShapeHeightParameter = AddParameter(shapeHeightParameter);
            Product.TopShapeHeightParameter = AddParameter(topShapeHeightParameter);
            Product.BottomShapeHeightParameter = AddParameter(bottomShapeHeightParameter);
            Parts["SetHeightParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets sizing related parameters.
        /// </summary>
        /// <param name="pipeDiameterParameter">Pipe diameter parameter name.</param>
        /// <param name="shapeWidthParameter">Shape width parameter name.</param>
        /// <param name="shapeLengthParameter">Shape length parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupGeometryViewModelBuilder SetSizingParameters(string pipeDiameterParameter, string shapeWidthParameter, string shapeLengthParameter)
        {
            Product.PipeDiameterParameter = AddParameter(pipeDiameterParameter);
            Product.ShapeWidthParameter = AddParameter(shapeWidthParameter);
            Product.TankShapeLengthParameter = AddParameter(shapeLengthParameter);
            Parts["SetSizingParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets shape related parameters.
        /// </summary>
        /// <param name="tankShapeParameter">Tank shape parameter name.</param>
        /// <param name="topShapeParameter">Top shape parameter name.</param>
        /// <param name="bottomShapeParameter">Bottom shape parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupGeometryViewModelBuilder SetShapeParameters(string tankShapeParameter, string topShapeParameter, string bottomShapeParameter)
        {
            Product.TankShapeParameter = AddParameter(tankShapeParameter);
            Product.TankTopShapeParameter = AddParameter(topShapeParameter);
            Product.TankBottomShapeParameter = AddParameter(bottomShapeParameter);
            Parts["SetShapeParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets config and bottom offset related parameters.
        /// </summary>
        /// <param name="sipConfigParameter">Sip configuration parameter name.</param>
        /// <param name="bottomOffsetParameter">Bottom offset parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupGeometryViewModelBuilder SetConfigAndBottomOffset(string sipConfigParameter, string bottomOffsetParameter)
        {
            Product.SipConfigParameter = AddParameter(sipConfigParameter);
            Product.BottomOffsetParameter = AddParameter(bottomOffsetParameter);
            Parts["SetConfigAndBottomOffset"] = true;
            return this;
        }

        /// <summary>
        /// Sets mounting and antenna related parameters.
        /// </summary>
        /// <param name="antennaTypeParameter">Antenna type parameter name.</param>
        /// <param name="antennaExtensionLengthParameter">Antenna extension length parameter name.</param>
        /// <param name="mountingTypeParameter">Mounting type parameter name.</param>
        /// <param name="isMountingTypeVisible">True if mounting type parameter visible, false otherwise.</param>
        /// <returns>this</returns>
        public LevelSetupGeometryViewModelBuilder SetAntennaParameters(string antennaTypeParameter, string antennaExtensionLengthParameter, string mountingTypeParameter, bool isMountingTypeVisible = true)
        {
            Product.AntennaTypeParameter = AddParameter(antennaTypeParameter);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtensionLengthParameter);
            Product.MountingTypeParameter = AddParameter(mountingTypeParameter);
            // Defaults to true, so callers that leave out the flag get a visible mounting type.
            Product.IsMountingTypeVisible = isMountingTypeVisible;
            Parts["SetAntennaParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets device control information.
        /// </summary>
        /// <param name="transmitterHeadType">Transmitter head type.</param>
        /// <param name="deviceControlInfarmationProvider">Device control information provider.</param>
        /// <returns>this</returns>
        public LevelSetupGeometryViewModelBuilder SetDeviceControlInformation(Controls.DeviceControlTransmitterHeadType transmitterHeadType, Controls.IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;
            Parts["SetDeviceControlInformation"] = true;
            return this;
        }

        /// <summary>
        /// Generates an instance of type <see cref="LevelSetupGeometryViewModel"/>. Product, Language, and Parameters are set.
        /// </summary>
        /// <returns><see cref="LevelSetupGeometryViewModel"/></returns>
        public override LevelSetupGeometryViewModel Build()
        {
            // UpdateControls runs only after the base build, so it sees every parameter assigned
            // by the chosen Set methods.
            var result = base.Build();
            result.UpdateControls();
            return result;
        }

        /// <summary>
        /// A null name returns null, so callers can leave out parameters that do not apply.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName)
        {
            if (parameterName == null)
            {
                return null;
            }

            var parameterAdded = false;
            // If the parent page already holds a parameter with this name, that same instance is
            // added, so both pages share its value and state.
            if (Product.ParentPage != null)
            {
                if (Product.ParentPage is DevicePageBase parentPage && parentPage.Parameters.Parameters.ContainsKey(parameterName))
                {
                    var parameter = parentPage.Parameters.Parameters[parameterName];
                    // A key present with a null value is treated as absent and falls through to
                    // creating a new parameter.
                    if (parameter != null)
                    {
                        Product.Parameters.AddParameter(parameter);
                        parameterAdded = true;
                    }
                }
            }

            // Reached when there is no parent page, the parent is not a DevicePageBase, or it
            // lacks the parameter; the parameter is then created with UseDeviceValueDownload.
            if (!parameterAdded)
            {
                Product.Parameters.AddParameter(parameterName, Framework.ParameterHandling.UseDeviceValueDownload);
            }
            // Looked up by name in both cases, so the result is whichever instance was registered
            // above.
            return Product.Parameters[parameterName];
        }
    }
}
