/*
 * Builds the read-only summary page of the wizard, a list of section headers and label/value rows
 * taken from device parameters. The constructor registers every parameter the summary reads and
 * relabels one entry in two enumerated lists. Load, Translate and RefreshValuesCallback all go
 * through BeginLoadValues, which runs on the WPF dispatcher thread, calls the LoadValues hook and
 * swaps the result into Items. The protected Load… helpers each append one section to a
 * caller-supplied list, choosing which rows to show from the current display and device values.
 * Once disposed, the page stops rebuilding its list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>The summary view model.</summary>
    public class GsSummaryViewModel : WizardPageBase
    {
        /// <summary>
        /// Current summary rows bound by the view; replaced as a whole on each reload, never edited
        /// in place.
        /// </summary>
        private List<SummaryEntryBase> items;
        /// <summary>
        /// Set by Dispose; BeginLoadValues checks it so a disposed page never rebuilds its list.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="GsSummaryViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">Common administrator for the application.</param>
        /// <param name="parentPage">The optional parent page.</param>
        /// <param name="isOptional">Controls if the logic is optional.</param>
        public GsSummaryViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            // Every name read later through Parameters[...] is registered here, because the Load…
            // helpers look parameters up by these exact strings.
            Label.Reference = "STR_Summary";

            // Identification
            Parameters.AddParameter("Status-WriteProtectStatus");
            Parameters.AddParameter("CM_Factory-FinalAssemblySerialNo_0");

            // Antenna
            Parameters.AddParameter("PM_Tank-AntennaType");
            Parameters.AddParameter("PM_Tank-AntennaExtensionLength");
            Parameters.AddParameter("PM_Tank-UserAnt_TCL");
            Parameters.AddParameter("PM_Tank-UserAnt_AntennaGain");
            Parameters.AddParameter("PM_Tank-UserAnt_ThreshAtFlange");
            Parameters.AddParameter("PM_Tank-UserAnt_ThreshRange");
            Parameters.AddParameter("PM_LevelMeasInfo-UsedHoldOffDist");

            // Geometry
            Parameters.AddParameter("PM_Tank-ReferenceHeight");
            Parameters.AddParameter("PM_Tank-ReferenceOffset");
            Parameters.AddParameter("PM_Tank-BottomOffset");
            Parameters.AddParameter("PM_Tank-MountingType");
            Parameters.AddParameter("PM_Tank-PipeDiameter");
            Parameters.AddParameter("PM_Tank-TankShape");
            Parameters.AddParameter("PM_Tank-TankShapeHeight");
            Parameters.AddParameter("PM_Tank-TankShapeWidth");
            Parameters.AddParameter("PM_Tank-TankShapeLength");
            Parameters.AddParameter("PM_Tank-TankBottomShape");
            Parameters.AddParameter("PM_Tank-BottomShapeHeight");
            Parameters.AddParameter("PM_Tank-TankTopShape");
            Parameters.AddParameter("PM_Tank-TopShapeHeight");
            Parameters.AddParameter("PM_Tank-TankEndShape");
            Parameters.AddParameter("PM_Tank-EndShapeLength");

            // Volume
            Parameters.AddParameter("PM_Volume-VolCalcMethod");
            Parameters.AddParameter("PM_Volume-VolumeOffset");
            Parameters.AddParameter("PM_Volume-NofStrapPoints");

            // Scaled Variable
            Parameters.AddParameter("PM_ScaledVar-CalcMethod");
            Parameters.AddParameter("CM_Display-ScaledVarName");
            Parameters.AddParameter("CM_Display-ScaledVarUnit");
            Parameters.AddParameter("PM_ScaledVar-NumberOfScaledValues");
            Parameters.AddParameter("PM_ScaledVar-InputVariable");

            // User Defined Variable
            Parameters.AddParameter("PM_MeasVars-UserDef_SourceIreg");
            Parameters.AddParameter("CM_Display-UserVarName");
            Parameters.AddParameter("CM_Display-UserVarUnit");

            // Auxiliary range
            Parameters.AddParameter("PM_MeasVars-POR_SourceDV");
            Parameters.AddParameter("PM_MeasVars-POR_ValueAt_0_percent");
            Parameters.AddParameter("PM_MeasVars-POR_ValueAt_100_percent");
            Parameters.AddParameter("PresentationAuxRangeUnit");

            // Environment
            Parameters.AddParameter("PM_Tank-ProductType");
            Parameters.AddParameter("DeviceInfo-SwFuncActive");

            // Costumization of some strings
            Items = new List<SummaryEntryBase>();
            // Renames the entry with value 9 in the input-variable list to the
            // user-defined-variable text; if the validation is not a uint item list, or no such
            // localized entry exists, the list stays as it is.
            if (Parameters["PM_ScaledVar-InputVariable"].ValidationInfo is ValueWithItemsParameterValidation<uint> parameter)
            {
                var sourceInput = parameter.Items.Find(t => t.Value == 9);
                if (sourceInput is LocalizedEnumeratedParameterEntry localizedSourceInput)
                {
                    localizedSourceInput.Label.Reference = "STR_UserDefinedVariable";
                }
            }

            // Same relabelling for the entry with value 9 in the auxiliary-range source list, so
            // both lists show the same wording.
            if (Parameters["PM_MeasVars-POR_SourceDV"].ValidationInfo is ValueWithItemsParameterValidation<uint> parameter1)
            {
                var sourceInput = parameter1.Items.Find(t => t.Value == 9);
                if (sourceInput is LocalizedEnumeratedParameterEntry localizedSourceInput)
                {
                    localizedSourceInput.Label.Reference = "STR_UserDefinedVariable";
                }
            }
        }

        /// <inheritdoc />
        public override string Name => "Summary";

        /// <summary>Gets the list of summary items.</summary>
        public List<SummaryEntryBase> Items
        {
            get => items;
            // Private setter: only the constructor and BeginLoadValues replace the list, going
            // through the base Set helper under the name "Items".
            private set => Set("Items", ref items, value);
        }

        /// <inheritdoc />
        public override void Load()
        {
            // Overriding base method allows us to control validity and access Parameter values
            BeginLoadValues();
        }

        /// <inheritdoc />
        public override void Translate()
        {
            // Rebuilds the rows before the base translation runs, so headers and labels fetched
            // through ResourceManager.FindString pick up the current language.
            BeginLoadValues();
            base.Translate();
        }

        /// <inheritdoc />
        protected override void RefreshValuesCallback()
        {
            // Rebuilds the summary from the refreshed values before passing control to the base
            // callback.
            BeginLoadValues();
            base.RefreshValuesCallback();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Makes Dispose idempotent: a second call neither clears again nor calls the base
            // twice.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Only the managed list is released, and only when disposing explicitly.
                Items?.Clear();
            }

            // Set before base.Dispose so any reload triggered from then on returns early in
            // BeginLoadValues.
            disposed = true;
            base.Dispose(disposing);
        }

        /// <inheritdoc />
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Ensure the Write protect value is up to date
            Parameters["Status-WriteProtectStatus"].DeviceParameter.Value.Invalidate();
            // Both values are invalidated before the base refresh runs, since that refresh happens
            // inside base.RefreshValuesSync.
            Parameters["DeviceInfo-SwFuncActive"].DeviceParameter.Value.Invalidate();
            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>Begins to load the values on the UI thread.</summary>
        protected void BeginLoadValues()
        {
            // Skips loading until the base reports the page initialized, and for good after
            // disposal.
            if (disposed || !IsInitialized)
            {
                return;
            }

            // Entries should be refreshed on UI Thread to prevent cross-threading issues
            if (Application.Current.Dispatcher != null)
            {
                // When called from a worker thread, re-enters itself synchronously on the
                // dispatcher thread and returns; the nested call does the actual work.
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.Invoke(new Action(BeginLoadValues));
                    return;
                }
            }
            else
            {
                // With no dispatcher the list is left unchanged.
                return;
            }

            // The old list is kept so it can be cleared only after Items already points at the new
            // one.
            var oldList = Items;
            // LoadValues returns null here, so without a derived override Items becomes null after
            // every load.
            Items = LoadValues();
            oldList?.Clear();
        }

        /// <summary>Load the values.</summary>
        protected virtual List<SummaryEntryBase> LoadValues() => null;

        /// <summary>Load the identification values into the given list.</summary>
        /// <param name="items">The items list.</param>
        protected void LoadIdentificationValues(List<SummaryEntryBase> items)
        {
            // Identification section has no header of its own; it adds the serial number row only.
            AddItem("CM_Factory-FinalAssemblySerialNo_0", items);
        }

        /// <summary>Load the antenna values into the given list.</summary>
        /// <param name="items">The items list.</param>
        protected void LoadAntennaValues(List<SummaryEntryBase> items)
        {
            // Section header first, then the antenna type row, then rows that depend on the
            // antenna type's display value.
            items.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_Antenna")));
            AddItem("PM_Tank-AntennaType", items);

            // Add antenna parameters
            if (Parameters["PM_Tank-AntennaType"].DisplayValue == "1211"
                || Parameters["PM_Tank-AntennaType"].DisplayValue == "1221"
                || Parameters["PM_Tank-AntennaType"].DisplayValue == "1311"
                || Parameters["PM_Tank-AntennaType"].DisplayValue == "1321"
                || Parameters["PM_Tank-AntennaType"].DisplayValue == "1411"
                || Parameters["PM_Tank-AntennaType"].DisplayValue == "1421")
            {
                // Extension length is listed only for the six antenna type display values above.
                AddItemWithUnits("PM_Tank-AntennaExtensionLength", items);
            }

            if (Parameters["PM_Tank-AntennaType"].DisplayValue == "9990" || Parameters["PM_Tank-AntennaType"].DisplayValue == "9995")
            {
                // The user-antenna block of four rows appears only for display values "9990" and
                // "9995".
                AddItemWithUnits("PM_Tank-UserAnt_TCL", items);
                AddItem("PM_Tank-UserAnt_AntennaGain", items);
                AddItemWithUnits("PM_Tank-UserAnt_ThreshAtFlange", items);
                AddItemWithUnits("PM_Tank-UserAnt_ThreshRange", items);
            }

            // Hold-off distance is always listed, whatever the antenna type.
            AddItemWithUnits("PM_LevelMeasInfo-UsedHoldOffDist", items);
        }

        /// <summary>Load the geometry values into the given list.</summary>
        /// <param name="items">The items list.</param>
        protected void LoadGeometryValues(List<SummaryEntryBase> items)
        {
            // Reference height is always shown; the offsets below appear only when they differ
            // from zero.
            items.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_Geometry")));
            AddItemWithUnits("PM_Tank-ReferenceHeight", items);

            // Add optional parameters if they are not 0
            if (Parameters["PM_Tank-ReferenceOffset"].DeviceValue != null && !Parameters["PM_Tank-ReferenceOffset"].DeviceValue.Equals(0f))
            {
                // A null device value also hides the row; Equals(0f) matches only a boxed float
                // zero.
                AddItemWithUnits("PM_Tank-ReferenceOffset", items);
            }

            // Add optional parameters if they are not 0
            if (Parameters["PM_Tank-BottomOffset"].DeviceValue != null && !Parameters["PM_Tank-BottomOffset"].DeviceValue.Equals(0f))
            {
                AddItemWithUnits("PM_Tank-BottomOffset", items);
            }

            // The diameter row that follows depends on the mounting type's display value.
            AddItem("PM_Tank-MountingType", items);

            switch (Parameters["PM_Tank-MountingType"].DisplayValue)
            {
                // Mounting "1" and "2" both show the pipe diameter value and unit, differing only
                // in the label; any other mounting adds no row.
                case "1":
                    items.Add(new SummaryEntryItem(
                        ResourceManager.FindString("STR_PipeInnerDiameter"),
                        $"{Parameters["PM_Tank-PipeDiameter"].DisplayValue} {Parameters["PM_Tank-PipeDiameter"].DisplayUnit}"));
                    break;
                case "2":
                    items.Add(new SummaryEntryItem(
                        ResourceManager.FindString("STR_ChamberInnerDiameter"),
                        $"{Parameters["PM_Tank-PipeDiameter"].DisplayValue} {Parameters["PM_Tank-PipeDiameter"].DisplayUnit}"));
                    break;
            }

            // Which dimension rows follow depends on the tank shape display value: height unless
            // "4", width unless "4" or "2", length only for "3".
            AddItem("PM_Tank-TankShape", items);

            // Add optional parameters if they are not 0
            if (Parameters["PM_Tank-TankShape"].DisplayValue != "4" &&
                Parameters["PM_Tank-TankShapeHeight"].DeviceValue != null &&
                !Parameters["PM_Tank-TankShapeHeight"].DeviceValue.Equals(0f))
            {
                // Label comes from the resource strings, not from the parameter label, so the row
                // reads as tank height.
                items.Add(new SummaryEntryItem(
                    ResourceManager.FindString("STR_HeightOfTank"),
                    $"{Parameters["PM_Tank-TankShapeHeight"].DisplayValue} {Parameters["PM_Tank-TankShapeHeight"].DisplayUnit}"));
            }

            // Add optional parameters if they are not 0
            if (Parameters["PM_Tank-TankShape"].DisplayValue != "4" &&
                Parameters["PM_Tank-TankShape"].DisplayValue != "2" &&
                Parameters["PM_Tank-TankShapeWidth"].DeviceValue != null &&
                !Parameters["PM_Tank-TankShapeWidth"].DeviceValue.Equals(0f))
            {
                // For shape "2" the width row is left out even when a width is set.
                items.Add(new SummaryEntryItem(
                    ResourceManager.FindString("STR_WidthOfTank"),
                    $"{Parameters["PM_Tank-TankShapeWidth"].DisplayValue} {Parameters["PM_Tank-TankShapeWidth"].DisplayUnit}"));
            }

            // Add optional parameters if they are not 0
            if (Parameters["PM_Tank-TankShape"].DisplayValue == "3" &&
                Parameters["PM_Tank-TankShapeLength"].DeviceValue != null &&
                !Parameters["PM_Tank-TankShapeLength"].DeviceValue.Equals(0f))
            {
                items.Add(new SummaryEntryItem(
                    ResourceManager.FindString("STR_LengthOfTank"),
                    $"{Parameters["PM_Tank-TankShapeLength"].DisplayValue} {Parameters["PM_Tank-TankShapeLength"].DisplayUnit}"));
            }

            // Bottom shape rows exist only for tank shapes "0" and "3".
            if (Parameters["PM_Tank-TankShape"].DisplayValue == "0" ||
                Parameters["PM_Tank-TankShape"].DisplayValue == "3")
            {
                // Cubical tank display the cone as a pyramide
                if (Parameters["PM_Tank-TankShape"].DisplayValue == "3" &&
                    Parameters["PM_Tank-TankBottomShape"].DisplayValue == "2")
                {
                    // Example: tank shape "3", bottom shape "2" and bottom height 0.5 give a
                    // pyramid row under the bottom-shape label instead of the device's own text,
                    // then a bottom-height row, since "2" is not "1".
                    items.Add(new SummaryEntryItem(Parameters["PM_Tank-TankBottomShape"].Label.Value, ResourceManager.FindString("STR_Pyramid")));
                }
                else
                {
                    // Every other combination shows the bottom shape as the device text.
                    AddItem("PM_Tank-TankBottomShape", items);
                }

                // Add optional parameters if they are not 0
                if (Parameters["PM_Tank-TankBottomShape"].DisplayValue != "1" &&
                    Parameters["PM_Tank-BottomShapeHeight"].DeviceValue != null &&
                    !Parameters["PM_Tank-BottomShapeHeight"].DeviceValue.Equals(0f))
                {
                    // Bottom height is skipped for bottom shape "1" and when the height is null or
                    // zero.
                    items.Add(new SummaryEntryItem(
                        ResourceManager.FindString("STR_BottomShapeHeight"),
                        $"{Parameters["PM_Tank-BottomShapeHeight"].DisplayValue} {Parameters["PM_Tank-BottomShapeHeight"].DisplayUnit}"));
                }
            }

            // Cylindrical
            if (Parameters["PM_Tank-TankShape"].DisplayValue == "0")
            {
                // Top shape and its height belong to tank shape "0" only.
                AddItem("PM_Tank-TankTopShape", items);

                // Add optional parameters if they are not 0
                if (Parameters["PM_Tank-TankTopShape"].DisplayValue != "1" &&
                    Parameters["PM_Tank-TopShapeHeight"].DeviceValue != null &&
                    !Parameters["PM_Tank-TopShapeHeight"].DeviceValue.Equals(0f))
                {
                    // Top height row is left out for top shape "1" or a zero or null height.
                    items.Add(new SummaryEntryItem(
                        ResourceManager.FindString("STR_TopShapeHeight"),
                        $"{Parameters["PM_Tank-TopShapeHeight"].DisplayValue} {Parameters["PM_Tank-TopShapeHeight"].DisplayUnit}"));
                }
            }

            // Horizontal
            if (Parameters["PM_Tank-TankShape"].DisplayValue == "1")
            {
                // End shape belongs to tank shape "1" only; its length is shown only for end shape
                // "0" and a non-zero length.
                AddItem("PM_Tank-TankEndShape", items);

                // Add optional parameters if they are not 0
                if (Parameters["PM_Tank-TankEndShape"].DisplayValue == "0" &&
                    Parameters["PM_Tank-EndShapeLength"].DeviceValue != null &&
                    !Parameters["PM_Tank-EndShapeLength"].DeviceValue.Equals(0f))
                {
                    items.Add(new SummaryEntryItem(
                        ResourceManager.FindString("STR_EndShapeLength"),
                        $"{Parameters["PM_Tank-EndShapeLength"].DisplayValue} {Parameters["PM_Tank-EndShapeLength"].DisplayUnit}"));
                }
            }
        }

        /// <summary>Load the volume values into the given list.</summary>
        /// <param name="items">The items list.</param>
        protected void LoadVolumeValues(List<SummaryEntryBase> items)
        {
            // Volume
            items.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_Volume")));

            // Calculation method is always listed; offset and strap point count depend on values.
            AddItem("PM_Volume-VolCalcMethod", items);

            // Add optional parameters if they are not 0
            if (Parameters["PM_Volume-VolumeOffset"].DeviceValue != null && !Parameters["PM_Volume-VolumeOffset"].DeviceValue.Equals(0f))
            {
                // Volume offset appears only when non-null and non-zero.
                AddItemWithUnits("PM_Volume-VolumeOffset", items);
            }

            if (Parameters["PM_Volume-VolCalcMethod"].DisplayValue == "2")
            {
                // Number of strap points is shown only for calculation method "2", as a bare value
                // without a unit.
                items.Add(new SummaryEntryItem(
                    ResourceManager.FindString("STR_NumberOfPoints"),
                    Parameters["PM_Volume-NofStrapPoints"].DisplayValue));
            }
        }

        /// <summary>Load the scaled variable values into the given list.</summary>
        /// <param name="items">The items list.</param>
        protected void LoadScaledVariableValues(List<SummaryEntryBase> items)
        {
            items.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_ScaledVariable")));

            // Calculation method is shown as enabled for display value "1" and as disabled for any
            // other value, under the parameter's own label.
            items.Add(new SummaryEntryItem(
                Parameters["PM_ScaledVar-CalcMethod"].Label.Value,
                Parameters["PM_ScaledVar-CalcMethod"].DisplayValue == "1"
                    ? ResourceManager.FindString("STR_Enabled") : ResourceManager.FindString("STR_Disabled")));

            // Name and unit rows use DisplayValueText, while the point count uses the raw
            // DisplayValue.
            items.Add(new SummaryEntryItem(
                ResourceManager.FindString("STR_Name"),
                Parameters["CM_Display-ScaledVarName"].DisplayValueText));

            items.Add(new SummaryEntryItem(
                ResourceManager.FindString("STR_Unit"),
                Parameters["CM_Display-ScaledVarUnit"].DisplayValueText));

            items.Add(new SummaryEntryItem(
                ResourceManager.FindString("STR_NumberOfPoints"),
                Parameters["PM_ScaledVar-NumberOfScaledValues"].DisplayValue));

            // Input variable row shows the relabelled text set in the constructor when value 9 is
            // selected.
            AddItem("PM_ScaledVar-InputVariable", items);
        }

        /// <summary>Load the user defined variable values into the given list.</summary>
        /// <param name="items">The items list.</param>
        protected void LoadUserDefinedVariableValues(List<SummaryEntryBase> items)
        {
            items.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_UserDefinedVariable")));

            // Three rows, each labelled from resource strings rather than from the parameter
            // labels.
            items.Add(new SummaryEntryItem(
                ResourceManager.FindString("STR_SourceInputRegister"),
                Parameters["PM_MeasVars-UserDef_SourceIreg"].DisplayValueText));

            items.Add(new SummaryEntryItem(
                ResourceManager.FindString("STR_Name"),
                Parameters["CM_Display-UserVarName"].DisplayValueText));

            items.Add(new SummaryEntryItem(
                ResourceManager.FindString("STR_Unit"),
                Parameters["CM_Display-UserVarUnit"].DisplayValueText));
        }

        /// <summary>Load the auxiliary range values into the given list.</summary>
        /// <param name="items">The items list.</param>
        protected void LoadAuxiliaryRangeValues(List<SummaryEntryBase> items)
        {
            // Source row always; the 0% and 100% rows are skipped when the source display value is
            // "11".
            items.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_PercentOfRangeAuxilary")));
            AddItem("PM_MeasVars-POR_SourceDV", items);

            // Any source other than "11" gets both end values with units.
            if (Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue != "11")
            {
                switch (Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue)
                {
                    case "0":
                    case "1":
                    case "2":
                    case "4":
                    case "10":
                        // Sources "0", "1", "2", "4" and "10" use the presentation unit parameter
                        // for both end values; this changes the parameters themselves on each
                        // load.
                        Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = Parameters["PresentationAuxRangeUnit"].DeviceParameter;
                        Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = Parameters["PresentationAuxRangeUnit"].DeviceParameter;
                        break;
                    default:
                        // Any other source clears the presentation unit of both end values.
                        Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = null;
                        Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = null;
                        break;
                }

                // Runs after the unit is assigned, so DisplayUnit read here reflects the choice
                // just made.
                AddItemWithUnits("PM_MeasVars-POR_ValueAt_0_percent", items);
                AddItemWithUnits("PM_MeasVars-POR_ValueAt_100_percent", items);
            }
        }

        /// <summary>Load the environment variables into the given list.</summary>
        /// <param name="items">The items list.</param>
        protected void LoadEnvironmentValues(List<SummaryEntryBase> items)
        {
            // Single section with the product type row.
            items.Add(new SummaryEntryHeader(ResourceManager.FindString("STR_Environment")));

            AddItem("PM_Tank-ProductType", items);
        }

        /// <summary>Add an entry to the given list.</summary>
        /// <param name="name">The parameter name.</param>
        /// <param name="items">The items list.</param>
        protected void AddItem(string name, List<SummaryEntryBase> items)
        {
            // A name that finds no parameter adds nothing instead of failing.
            var p = Parameters[name];
            if (p != null)
            {
                // Uses the parameter's label and DisplayValueText, with no unit appended.
                items.Add(new SummaryEntryItem(p.Label.Value, p.DisplayValueText));
            }
        }

        /// <summary>Add an entry to the given list.</summary>
        /// <param name="name">The parameter name.</param>
        /// <param name="text">The text.</param>
        /// <param name="items">The items list.</param>
        protected void AddCustomItemWithUnits(string name, string text, List<SummaryEntryBase> items)
        {
            // Like AddItemWithUnits, but the label comes from the caller's text.
            var p = Parameters[name];
            if (p != null)
            {
                // If the device unit value is a string such as "m", the row reads "<value> m";
                // otherwise the parameter's DisplayUnit is used.
                var u = p.DeviceParameter.Unit.DeviceUnit.Value.DeviceValue;
                items.Add(new SummaryEntryItem(text, p.DisplayValue + " " + (u is string ? u : p.DisplayUnit)));
            }
        }

        /// <summary>Add an entry with its unit to the given list.</summary>
        /// <param name="name">The parameter name.</param>
        /// <param name="items">The items list.</param>
        protected void AddItemWithUnits(string name, List<SummaryEntryBase> items)
        {
            // A missing parameter adds no row.
            var p = Parameters[name];
            if (p != null)
            {
                // Row value is DisplayValue and DisplayUnit joined by one space, for example
                // "12.5" and "m" give "12.5 m".
                items.Add(new SummaryEntryItem(p.Label.Value, p.DisplayValue + " " + p.DisplayUnit));
            }
        }
    }
}
