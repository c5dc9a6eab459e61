/*
 * Builds a ConfigureSmartEchoViewModel step by step. The constructor marks every part as not yet
 * supplied in Parts, then creates the product. Each fluent method registers its named device
 * parameters on the product's parameter collection, stores the returned view models on the
 * matching product properties, and flags its part as supplied. Every parameter goes through
 * AddParameter, which skips null names so that the matching property stays null. Each method
 * returns the builder, so calls can be chained in any order after construction.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>Builds ConfigureSmartEchoViewModel instances.</summary>
    public class ConfigureSmartEchoViewModelBuilder : PageBuilder<ConfigureSmartEchoViewModel>
    {
        /// <summary>Initializes a new instance of the ConfigureSmartEchoViewModelBuilder class.</summary>
        public ConfigureSmartEchoViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // Each key is the nameof of the builder method that later sets it to true, so Parts
            // records which setup steps have been called. Renaming a method renames its key along
            // with it.
            Parts[nameof(ReferencePositionAndOffset)] = false;
            Parts[nameof(Antenna)] = false;
            Parts[nameof(MountingType)] = false;
            Parts[nameof(ProductType)] = false;
            Parts[nameof(TankShape)] = false;
            Parts[nameof(TankDimentions)] = false;
            Parts[nameof(TankShapeDimentions)] = false;
            Parts[nameof(RangeInfo)] = false;
            Parts[nameof(VariableAssignment)] = false;
            Parts[nameof(SmartEchoLevel)] = false;
            Parts[nameof(SetDeviceControlInformation)] = false;
            // The product must exist before any fluent method runs, because every method writes
            // straight into it.
            Product = new ConfigureSmartEchoViewModel(uipTools, parentPage);
        }

        /// <summary>Adds the Reference Height, Reference Distance and Bottom Offset <see cref="IParameterViewModel"/>.</summary>
        /// <returns>The amended builder.</returns>
        public ConfigureSmartEchoViewModelBuilder ReferencePositionAndOffset(string referenceHeight, string referenceOffset, string bottomOffset)
        {
            // A null name adds nothing and leaves its property null, yet the part below is still
            // flagged true. For example, ReferencePositionAndOffset("a", null, "c") leaves only
            // ReferenceOffsetParameter null.
            Product.ReferenceHeightParameter = AddParameter(referenceHeight);
            Product.ReferenceOffsetParameter = AddParameter(referenceOffset);
            Product.BottomOffsetParameter = AddParameter(bottomOffset);
            Parts[nameof(ReferencePositionAndOffset)] = true;
            return this;
        }

        /// <summary>Adds the Antenna Type and Antenna Extension <see cref="IParameterViewModel"/>.</summary>
        /// <returns>The amended builder.</returns>
        public ConfigureSmartEchoViewModelBuilder Antenna(string antennaType, string antennaExtension)
        {
            Product.AntennaTypeParameter = AddParameter(antennaType);
            Product.AntennaExtensionLengthParameter = AddParameter(antennaExtension);
            Parts[nameof(Antenna)] = true;
            return this;
        }

        /// <summary>Adds the MountingType <see cref="IParameterViewModel"/>.</summary>
        /// <returns>The amended builder.</returns>
        public ConfigureSmartEchoViewModelBuilder MountingType(string mountingType)
        {
            Product.MountingTypeParameter = AddParameter(mountingType);
            Parts[nameof(MountingType)] = true;
            return this;
        }

        /// <summary>Adds the ProductType <see cref="IParameterViewModel"/>.</summary>
        /// <returns>The amended builder.</returns>
        public ConfigureSmartEchoViewModelBuilder ProductType(string productType)
        {
            Product.ProductTypeParameter = AddParameter(productType);
            Parts[nameof(ProductType)] = true;
            return this;
        }

        /// <summary>Adds the TankShape <see cref="IParameterViewModel"/>.</summary>
        /// <returns>The amended builder.</returns>
        public ConfigureSmartEchoViewModelBuilder TankShape(string tankShape, string topShape, string bottomShape, string endShape)
        {
            // The four names are handled independently, so a null shape name leaves only that one
            // property unset.
            Product.TankShapeParameter = AddParameter(tankShape);
            Product.TankTopShapeParameter = AddParameter(topShape);
            Product.TankBottomShapeParameter = AddParameter(bottomShape);
            Product.TankEndShapeParameter = AddParameter(endShape);
            Parts[nameof(TankShape)] = true;
            return this;
        }

        /// <summary>Adds Tank Dimensions <see cref="IParameterViewModel"/>.</summary>
        /// <returns>The amended builder.</returns>
        public ConfigureSmartEchoViewModelBuilder TankDimentions(string tankHeight, string tankWidth, string tankLength)
        {
            Product.TankHeightParameter = AddParameter(tankHeight);
            Product.TankWidthParameter = AddParameter(tankWidth);
            Product.TankLengthParameter = AddParameter(tankLength);
            Parts[nameof(TankDimentions)] = true;
            return this;
        }

        /// <summary>Adds Tank Shape Dimensions <see cref="IParameterViewModel"/>.</summary>
        /// <returns>The amended builder.</returns>
        public ConfigureSmartEchoViewModelBuilder TankShapeDimentions(string topHeight, string bottomHeight, string endLength)
        {
            Product.TopHeightParameter = AddParameter(topHeight);
            Product.BottomHeightParameter = AddParameter(bottomHeight);
            Product.EndLengthParameter = AddParameter(endLength);
            Parts[nameof(TankShapeDimentions)] = true;
            return this;
        }

        /// <summary>Adds Range Info <see cref="IParameterViewModel"/>.</summary>
        /// <returns>The amended builder.</returns>
        public ConfigureSmartEchoViewModelBuilder RangeInfo(string levelLrv, string levelUrv, string distanceLrv, string distanceUrv)
        {
            // Level and distance ranges are stored as separate parameters, each with its own lower
            // and upper value, so a caller can supply one pair and pass null for the other.
            Product.LevelLrvParameter = AddParameter(levelLrv);
            Product.LevelUrvParameter = AddParameter(levelUrv);
            Product.DistanceLrvParameter = AddParameter(distanceLrv);
            Product.DistanceUrvParameter = AddParameter(distanceUrv);
            Parts[nameof(RangeInfo)] = true;
            return this;
        }

        /// <summary>Adds the Variable Assignment <see cref="IParameterViewModel"/>.</summary>
        /// <returns>The amended builder.</returns>
        public ConfigureSmartEchoViewModelBuilder VariableAssignment(string primaryVariable)
        {
            Product.PrimaryVariableParameter = AddParameter(primaryVariable);
            Parts[nameof(VariableAssignment)] = true;
            return this;
        }

        /// <summary>Adds the Smart Echo Level <see cref="IParameterViewModel"/>.</summary>
        /// <returns>The amended builder.</returns>
        public ConfigureSmartEchoViewModelBuilder SmartEchoLevel(string smartEchoLevel)
        {
            // This is the only parameter registered with WriteOnArmAndExit. All the others use the
            // ReadOnDemand default of AddParameter.
            Product.SmartEchoLevelParameter = AddParameter(smartEchoLevel, ParameterHandling.WriteOnArmAndExit);
            Parts[nameof(SmartEchoLevel)] = true;
            return this;
        }

        /// <summary>Sets the device control information.</summary>
        /// <returns>The amended builder.</returns>
        public ConfigureSmartEchoViewModelBuilder SetDeviceControlInformation(
            DeviceControlTransmitterHeadType transmitterHeadType, IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            // No parameter is registered here. Both values are stored on the product as given,
            // including null.
            Product.TransmitterHeadType = transmitterHeadType;
            Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;
            Parts[nameof(SetDeviceControlInformation)] = true;
            return this;
        }

        /// <summary>
        /// Adds the name to Product.Parameters with the given handling, then returns the view model
        /// looked up by that same name. For example, AddParameter(null) returns null without
        /// touching the collection, and AddParameter("x") returns Product.Parameters["x"].
        /// </summary>
        private IParameterViewModel AddParameter(string name, ParameterHandling handling = ParameterHandling.ReadOnDemand)
        {
            if (name == null)
            {
                return null;
            }

            // The lookup on the next line depends on the collection being indexed by the name that
            // was just added.
            Product.Parameters.AddParameter(name, handling);
            return Product.Parameters[name];
        }
    }
}
