using System;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// LevelSetupEnvironmentViewModelBuilder generates <see cref="LevelSetupEnvironmentViewModel"/> instanes.
    /// </summary>
    public class LevelSetupEnvironmentViewModelBuilder : PageBuilder<LevelSetupEnvironmentViewModel>
    {
        /// <summary>
        /// LevelSetupEnvironmentViewModel generates <see cref="LevelSetupEnvironmentViewModel"/> instanes.
        /// </summary>
        /// <param name="uipTools">Uip UI tools.</param>
        /// <param name="parentPage">Parent IPage instance.</param>
        /// <param name="maxLevelRateParameter">Max level rate parameter name.</param>
        public LevelSetupEnvironmentViewModelBuilder(UipUiTools uipTools, IPage parentPage, string maxLevelRateParameter)
        {
            Parts["SetProductParameters"] = false;
            Parts["SetHeightParameters"] = false;
            Parts["SetAntennaParameters"] = false;
            Parts["SetTankBottomParameters"] = false;
            Parts["SetTopShapeParameters"] = false;
            Parts["SetShapeParameters"] = false;
            Parts["SetEndShapeParameters"] = false;
            Parts["SetDeviceControlInformation"] = false;
            Parts["SetElementsVisibility"] = false;

            // The product is created before any Set method runs, so all of them can assign into
            // it.
            Product = new LevelSetupEnvironmentViewModel(uipTools, parentPage);
            // Max level rate is the only parameter added unconditionally; a null name leaves it
            // null.
            Product.MaxLevelRateParameter = AddParameter(maxLevelRateParameter);
        }

        /// <summary>
        /// Sets product related parameters.
        /// </summary>
        /// <param name="productTypeParameter">Product type parameter name.</param>
        /// <param name="environmentParameter">Environment parameter name.</param>
        /// <param name="productRangeParameter">Product range parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupEnvironmentViewModelBuilder SetProductParameters(string productTypeParameter, string environmentParameter, string productRangeParameter)
        {
            // Assigning here subscribes the page to product type changes, so this parameter drives
            // the unsupported message and process-condition flags.
            Product.ProductTypeParameter = AddParameter(productTypeParameter);
            Product.TankEnvironmentParameter = AddParameter(environmentParameter);
            // The product range setter casts and relabels the validation items at once, so this
            // parameter needs item-based uint validation.
            Product.ProductRangeParameter = AddParameter(productRangeParameter);
            Parts["SetProductParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets height related parameters.
        /// </summary>
        /// <param name="referenceHeightParameter">Reference height parameter name.</param>
        /// <param name="shapeHeightParameter">Shape height parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupEnvironmentViewModelBuilder SetHeightParameters(string referenceHeightParameter, string shapeHeightParameter)
        {
            Product.ReferenceHeightParameter = AddParameter(referenceHeightParameter);
            Product.ShapeHeightParameter = AddParameter(shapeHeightParameter);
            Parts["SetHeightParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets tank bottom related parameters.
        /// </summary>
        /// <param name="bottomOffsetParameter">Bottom offset parameter name.</param>
        /// <param name="bottomShapeHeightParameter">Bottom shape height parameter name.</param>
        /// <param name="tankBottomShapeParameter">Tank bottom shape parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupEnvironmentViewModelBuilder SetTankBottomParameters(string bottomOffsetParameter, string bottomShapeHeightParameter, string tankBottomShapeParameter)
        {
            Product.BottomOffsetParameter = AddParameter(bottomOffsetParameter);
            Product.BottomShapeHeightParameter = AddParameter(bottomShapeHeightParameter);
            Product.TankBottomShapeParameter = AddParameter(tankBottomShapeParameter);
            Parts["SetTankBottomParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets shape related parameters.
        /// </summary>
        /// <param name="shapeWidthParameter">Shape width parameter name.</param>
        /// <param name="tankShapeParameter">Tank shape parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupEnvironmentViewModelBuilder SetShapeParameters(string shapeWidthParameter, string tankShapeParameter)
        {
            Product.ShapeWidthParameter = AddParameter(shapeWidthParameter);
            Product.TankShapeParameter = AddParameter(tankShapeParameter);
            Parts["SetShapeParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets top shape related parameters.
        /// </summary>
        /// <param name="topShapeHeightParameter">Top shape height parameter name.</param>
        /// <param name="tankTopShapeParameter">Tank top shape parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupEnvironmentViewModelBuilder SetTopShapeParameters(string topShapeHeightParameter, string tankTopShapeParameter)
        {
            Product.TopShapeHeightParameter = AddParameter(topShapeHeightParameter);
            Product.TankTopShapeParameter = AddParameter(tankTopShapeParameter);
            Parts["SetTopShapeParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets end shape related parameters.
        /// </summary>
        /// <param name="endShapeLengthParameter">End shape length parameter name.</param>
        /// <param name="tankEndShapeParameter">Tank end shape parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupEnvironmentViewModelBuilder SetEndShapeParameters(string endShapeLengthParameter, string tankEndShapeParameter)
        {
            Product.EndShapeLengthParameter = AddParameter(endShapeLengthParameter);
            Product.TankEndShapeParameter = AddParameter(tankEndShapeParameter);
            Parts["SetEndShapeParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets mounting and antenna related parameters.
        /// </summary>
        /// <param name="antennaTypeParameter">Antenna type parameter name.</param>
        /// <param name="antennaExtensionLengthParameter">Antenna extension length parameter name.</param>
        /// <param name="mountingTypeParameter">Mounting type parameter name.</param>
        /// <returns>this</returns>
        public LevelSetupEnvironmentViewModelBuilder SetAntennaParameters(string antennaTypeParameter, string antennaExtensionLengthParameter, string mountingTypeParameter)
        {
            // Assigning these subscribes the antenna handlers; updates run only on later property
            // changes and need the device control information to be set by then.
            Product.AntennaTypeParameter = AddParameter(antennaTypeParameter);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtensionLengthParameter);
            Product.MountingTypeParameter = AddParameter(mountingTypeParameter);
            Parts["SetAntennaParameters"] = true;
            return this;
        }

        /// <summary>
        /// Sets device control information.
        /// </summary>
        /// <param name="transmitterHeadType">Transmitter head type.</param>
        /// <param name="deviceControlInfarmationProvider">Device control information provider.</param>
        /// <returns>this</returns>
        public LevelSetupEnvironmentViewModelBuilder SetDeviceControlInformation(Controls.DeviceControlTransmitterHeadType transmitterHeadType, Controls.IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            // The transmitter head type is stored once and is not announced to bindings if it
            // changes later.
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;
            Parts["SetDeviceControlInformation"] = true;
            return this;
        }

        /// <summary>
        /// Sets elements visibility.
        /// </summary>
        /// <param name="isCleaningVisible">True if cleaning parameter is visible, false otherwise.</param>
        /// <param name="isProductTypeVisible">True if product type parameter is visible, false otherwise.</param>
        /// <returns>this</returns>
        public LevelSetupEnvironmentViewModelBuilder SetElementsVisibility(bool isCleaningVisible, bool isProductTypeVisible)
        {
            // Set product type visibility before the product type changes, because the unsupported
            // message reads it only when the event fires.
            Product.IsCleaningVisible = isCleaningVisible;
            Product.IsProductTypeVisible = isProductTypeVisible;
            Parts["SetElementsVisibility"] = true;
            return this;
        }

        /// <summary>
        /// A null name returns null without touching the parameter list, which makes each parameter
        /// optional.
        /// </summary>
        private IParameterViewModel AddParameter(string parameterName)
        {
            if (parameterName == null)
            {
                return null;
            }
            // The parameter is registered on the page first and then read back by name.
            Product.Parameters.AddParameter(parameterName);
            return Product.Parameters[parameterName];
        }
    }
}
