/*
 * Builds the smart echo configuration page model step by step. The constructor creates the view
 * model and records every configuration group as missing in Parts. Each group method registers its
 * named device parameters on the product, hands the resulting parameter view models to the
 * matching properties, marks its group as supplied and returns the builder for chaining. Assigning
 * the antenna, smart echo and alert summary parameters attaches the product's change handlers, so
 * those groups start live updates as soon as they are set.
 */
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    using System.Collections.Generic;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    
    public class PtConfigureSmartEchoViewModelBuilder : PageBuilder<PtConfigureSmartEchoViewModel>
    {
        public PtConfigureSmartEchoViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // Keys come from the method names via nameof, so renaming a method renames its Parts
            // entry. Each flag turns true only when that method runs.
            this.Parts[nameof(ReferencePositionAndOffset)] = false;
            this.Parts[nameof(Antenna)] = false;
            this.Parts[nameof(MountingType)] = false;
            this.Parts[nameof(ProductType)] = false;

            this.Parts[nameof(TankShape)] = false;
            this.Parts[nameof(TankDimentions)] = false;
            this.Parts[nameof(TankShapeDimentions)] = false;

            this.Parts[nameof(RangeInfo)] = false;
            this.Parts[nameof(VariableAssignment)] = false;
            this.Parts[nameof(SmartEchoLevel)] = false;

            this.Parts[nameof(SetDeviceControlInformation)] = false;

            this.Parts[nameof(AlertInformation)] = false;

            // The product exists from construction on, so each group method writes straight onto
            // it.
            this.Product = new PtConfigureSmartEchoViewModel(uipTools, parentPage);
        }

        /// <summary>
        /// Passing null for any name leaves that property null, because AddParameter skips
        /// registration for null.
        /// </summary>
        public PtConfigureSmartEchoViewModelBuilder ReferencePositionAndOffset(
            string referenceHeight,
            string referenceOffset,
            string bottomOffset)
        {
            this.Product.ReferenceHeightParameter = this.AddParameter(referenceHeight);
            this.Product.ReferenceOffsetParameter = this.AddParameter(referenceOffset);
            this.Product.BottomOffsetParameter = this.AddParameter(bottomOffset);
            this.Parts[nameof(this.ReferencePositionAndOffset)] = true;

            return this;
        }

        /// <summary>
        /// The antenna handlers attached here call the provider supplied by
        /// SetDeviceControlInformation when a notification arrives.
        /// </summary>
        public PtConfigureSmartEchoViewModelBuilder Antenna(
            string antennaType,
            string antennaExtension)
        {
            this.Product.AntennaTypeParameter = this.AddParameter(antennaType);
            this.Product.AntennaExtensionLengthParameter = this.AddParameter(antennaExtension);
            this.Parts[nameof(this.Antenna)] = true;

            return this;
        }

        public PtConfigureSmartEchoViewModelBuilder MountingType(string mountingType)
        {
            this.Product.MountingTypeParameter = this.AddParameter(mountingType);
            this.Parts[nameof(this.MountingType)] = true;
            return this;
        }

        public PtConfigureSmartEchoViewModelBuilder ProductType(string productType)
        {
            this.Product.ProductTypeParameter = this.AddParameter(productType);
            this.Parts[nameof(this.ProductType)] = true;
            return this;
        }

        public PtConfigureSmartEchoViewModelBuilder TankShape(
            string tankShape,
            string topShape,
            string bottomShape,
            string endShape)
        {
            this.Product.TankShapeParameter = this.AddParameter(tankShape);
            this.Product.TankTopShapeParameter = this.AddParameter(topShape);
            this.Product.TankBottomShapeParameter = this.AddParameter(bottomShape);
            this.Product.TankEndShapeParameter = this.AddParameter(endShape);
            this.Parts[nameof(this.TankShape)] = true;

            return this;
        }

        public PtConfigureSmartEchoViewModelBuilder TankDimentions(
            string tankHeight,
            string tankWidth,
            string tankLength)
        {
            this.Product.TankHeightParameter = this.AddParameter(tankHeight);
            this.Product.TankWidthParameter = this.AddParameter(tankWidth);
            this.Product.TankLengthParameter = this.AddParameter(tankLength);
            this.Parts[nameof(this.TankDimentions)] = true;
            return this;
        }

        public PtConfigureSmartEchoViewModelBuilder TankShapeDimentions(
            string topHeight,
            string bottomHeight,
            string endLength)
        {
            this.Product.TopHeightParameter = this.AddParameter(topHeight);
            this.Product.BottomHeightParameter = this.AddParameter(bottomHeight);
            this.Product.EndLengthParameter = this.AddParameter(endLength);
            this.Parts[nameof(this.TankShapeDimentions)] = true;

            return this;
        }

        /// <summary>
        /// All four limits are registered, and the product picks the level or distance pair at
        /// refresh time based on the primary variable.
        /// </summary>
        public PtConfigureSmartEchoViewModelBuilder RangeInfo(
            string levelLrv,
            string levelUrv,
            string distanceLrv,
            string distanceUrv)
        {
            this.Product.LevelLrvParameter = this.AddParameter(levelLrv);
            this.Product.LevelUrvParameter = this.AddParameter(levelUrv);
            this.Product.DistanceLrvParameter = this.AddParameter(distanceLrv);
            this.Product.DistanceUrvParameter = this.AddParameter(distanceUrv);
            this.Parts[nameof(this.RangeInfo)] = true;
            return this;
        }

        public PtConfigureSmartEchoViewModelBuilder VariableAssignment(string primaryVariable)
        {
            this.Product.PrimaryVariableParameter = this.AddParameter(primaryVariable);
            this.Parts[nameof(this.VariableAssignment)] = true;
            return this;
        }

        /// <summary>
        /// The displayed parameter is registered with Write handling, while the other two are kept
        /// only as names: on apply, the product writes to configureSmartEchoLevel and then reads
        /// smartEchoLevelInDevice.
        /// </summary>
        public PtConfigureSmartEchoViewModelBuilder SmartEchoLevel(
            string smartEchoLevel,
            string configureSmartEchoLevel,
            string smartEchoLevelInDevice)
        {
            this.Product.SmartEchoLevelParameter = this.AddParameter(smartEchoLevel, ParameterHandling.Write);
            this.Product.ConfigureSmartEchoLevelParameterName = configureSmartEchoLevel;
            this.Product.SmartEchoLevelDeviceParameterName = smartEchoLevelInDevice;
            this.Parts[nameof(this.SmartEchoLevel)] = true;
            return this;
        }

        public PtConfigureSmartEchoViewModelBuilder SetDeviceControlInformation(
            DeviceControlTransmitterHeadType transmitterHeadType,
            IDeviceControlInformationProvider deviceControlInfarmationProvider)
        {
            this.Product.TransmitterHeadType = transmitterHeadType;
            this.Product.DeviceControlInformationProvider = deviceControlInfarmationProvider;
            this.Parts[nameof(this.SetDeviceControlInformation)] = true;
            return this;
        }

        /// <summary>
        /// Copies the entries into the product's sorted dictionary, which orders them by its own
        /// comparer rather than the caller's order. A key already present makes Add throw, so
        /// overlapping keys across calls are rejected.
        /// </summary>
        public PtConfigureSmartEchoViewModelBuilder AlertInformation(
            IDictionary<int, uint> alertStatusMask,
            uint alertsCountMask,
            string alertSummaryParameter)
        {
            foreach (var item in alertStatusMask)
            {
                this.Product.AlertStatusMask.Add(item);
            }

            this.Product.AlertsCountMask = alertsCountMask;
            // Assigning this property attaches OnAlertSummaryChanged, so alert status updates
            // start from here.
            this.Product.AlertSummaryParameter = this.AddParameter(alertSummaryParameter);

            this.Parts[nameof(this.AlertInformation)] = true;

            return this;
        }
        /// <summary>
        /// Returns null for a null name without touching the parameter list. Otherwise it registers
        /// the name with the given handling, reading by default, and returns the view model the
        /// product's parameter collection holds under that name.
        /// </summary>
        private IParameterViewModel AddParameter(string name, ParameterHandling handling = ParameterHandling.Read)
        {
            if (name == null)
            {
                return null;
            }

            this.Product.Parameters.AddParameter(name, handling);
            return this.Product.Parameters[name];
        }
    }
}
