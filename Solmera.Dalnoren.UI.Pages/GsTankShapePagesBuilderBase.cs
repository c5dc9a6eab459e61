/*
 * Shared fluent builder for the tank shape pages. Each Set method adds its parameters to the
 * product's Parameters collection, assigns them to the matching page properties and marks its
 * entry in Parts as done; the constructor starts all eight entries at false. Derived builders
 * create Product in their own constructors, which run after this one, so the Set methods can be
 * called only once construction is finished. The methods return the base builder type, so a chain
 * ends on that type.
 */
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    public abstract class GsTankShapePagesBuilderBase<T> : PageBuilder<T> where T : GsTankShapePageBase
    {
        protected GsTankShapePagesBuilderBase()
        {
            Parts["SetAntennaParameters"] = false;
            Parts["SetTypeParameters"] = false;
            Parts["SetTankShapeParameters"] = false;
            Parts["SetTankTopParameters"] = false;
            Parts["SetTankBottomParameters"] = false;
            Parts["SetTankEndParameters"] = false;
            Parts["SetTankReferenceHeightParameter"] = false;
            Parts["SetDeviceControlInformation"] = false;
        }

        /// <summary>
        /// antennaExtensionLength may be null: it is then left out of Parameters but still
        /// assigned, and UpdateAntennaType passes null for it. Assigning the antenna properties
        /// subscribes the page to their changes, and the recompute calls the provider, so
        /// SetDeviceControlInformation should run before either parameter can change.
        /// </summary>
        public GsTankShapePagesBuilderBase<T> SetAntennaParameters(IParameterViewModel antennaType, IParameterViewModel antennaExtensionLength)
        {
            Product.Parameters.AddParameter(antennaType);

            if (antennaExtensionLength != null)
            {
                Product.Parameters.AddParameter(antennaExtensionLength);
            }

            Product.AntennaTypeParameter = antennaType;
            Product.AntennaExtensionLengthParameter = antennaExtensionLength;

            Parts["SetAntennaParameters"] = true;

            return this;
        }

        /// <summary>
        /// Supplies the provider the page uses to derive antenna and seal type; nothing is computed
        /// here.
        /// </summary>
        public GsTankShapePagesBuilderBase<T> SetDeviceControlInformation(DeviceControlTransmitterHeadType transmitterHeadType, IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            Product.TransmitterHeadType = transmitterHeadType;

            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;

            Parts["SetDeviceControlInformation"] = true;

            return this;
        }

        public GsTankShapePagesBuilderBase<T> SetTypeParameters(IParameterViewModel productTypeParameter, IParameterViewModel mountingTypeParameter)
        {
            Product.Parameters.AddParameter(productTypeParameter);
            Product.Parameters.AddParameter(mountingTypeParameter);

            Product.ProductTypeParameter = productTypeParameter;
            Product.MountingTypeParameter = mountingTypeParameter;

            Parts["SetTypeParameters"] = true;

            return this;
        }

        /// <summary>
        /// The pages read tankShapeParameter in CheckValidity, RefreshButtons or AdjustTankShapes,
        /// so every shape page needs this call.
        /// </summary>
        public GsTankShapePagesBuilderBase<T> SetTankShapeParameters(IParameterViewModel tankShapeParameter, IParameterViewModel tankShapeHeightParameter, IParameterViewModel tankShapeWidthParameter)
        {
            Product.Parameters.AddParameter(tankShapeParameter);
            Product.Parameters.AddParameter(tankShapeHeightParameter);
            Product.Parameters.AddParameter(tankShapeWidthParameter);

            Product.TankShapeParameter = tankShapeParameter;
            Product.TankShapeHeightParameter = tankShapeHeightParameter;
            Product.TankShapeWidthParameter = tankShapeWidthParameter;

            Parts["SetTankShapeParameters"] = true;

            return this;
        }

        /// <summary>
        /// The top shape page makes tankTopShapeParameter its CurrentTankShape; the tank shape page
        /// reads it and may overwrite it when a cubical shape is applied.
        /// </summary>
        public GsTankShapePagesBuilderBase<T> SetTankTopParameters(IParameterViewModel topShapeHeightParameter, IParameterViewModel tankTopShapeParameter)
        {
            Product.Parameters.AddParameter(topShapeHeightParameter);
            Product.Parameters.AddParameter(tankTopShapeParameter);

            Product.TopShapeHeightParameter = topShapeHeightParameter;
            Product.TankTopShapeParameter = tankTopShapeParameter;

            Parts["SetTankTopParameters"] = true;

            return this;
        }

        /// <summary>
        /// On the bottom shape page, bottomShapeParameter also becomes CurrentTankShape through
        /// that page's property override; on the other pages it is only stored.
        /// </summary>
        public GsTankShapePagesBuilderBase<T> SetTankBottomParameters(IParameterViewModel bottomOffsetParameter, IParameterViewModel bottomShapeHeightParameter, IParameterViewModel bottomShapeParameter)
        {
            Product.Parameters.AddParameter(bottomOffsetParameter);
            Product.Parameters.AddParameter(bottomShapeHeightParameter);
            Product.Parameters.AddParameter(bottomShapeParameter);

            Product.BottomOffsetParameter = bottomOffsetParameter;
            Product.BottomShapeHeightParameter = bottomShapeHeightParameter;
            Product.TankBottomShapeParameter = bottomShapeParameter;

            Parts["SetTankBottomParameters"] = true;

            return this;
        }

        /// <summary>
        /// The end shape page makes endShapeParameter its CurrentTankShape.
        /// </summary>
        public GsTankShapePagesBuilderBase<T> SetTankEndParameters(IParameterViewModel endShapeLengthParameter, IParameterViewModel endShapeParameter)
        {
            Product.Parameters.AddParameter(endShapeLengthParameter);
            Product.Parameters.AddParameter(endShapeParameter);

            Product.EndShapeLengthParameter = endShapeLengthParameter;
            Product.TankEndShapeParameter = endShapeParameter;

            Parts["SetTankEndParameters"] = true;

            return this;
        }

        /// <summary>
        /// Registers and stores the reference height parameter, then marks its Parts entry.
        /// </summary>
        public GsTankShapePagesBuilderBase<T> SetTankReferenceHeightParameter(IParameterViewModel referenceHeightParameter)
        {
            Product.Parameters.AddParameter(referenceHeightParameter);
            Product.ReferenceHeightParameter = referenceHeightParameter;

            Parts["SetTankReferenceHeightParameter"] = true;

            return this;
        }
    }
}
