/*
 * Builds the summary page of a wizard: it registers a fixed set of read-only device parameters,
 * then turns their current values into a flat list of header rows and label/value rows. Subclasses
 * implement LoadValues, usually by calling the protected section builders (identification,
 * antenna, geometry, volume, scaled and user-defined variables, auxiliary range, environment) in
 * the order they want, each appending to a list the caller owns. Load, Translate and
 * RefreshValuesCallback all go through BeginLoadValues, which moves the work onto the UI
 * dispatcher, publishes the new list through Items and then clears the old one. Every parameter
 * name the builders look up is registered in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR
{
    public abstract class GsSummaryViewModel : WizardPageBase
    {
        /// <summary>
        /// Current summary rows. The list is replaced as a whole by BeginLoadValues and is
        /// otherwise only cleared, either on replacement or on disposal.
        /// </summary>
        private List<SummaryEntryBase> items;
        /// <summary>
        /// Set once by Dispose. It makes a second Dispose call a no-op, and it makes
        /// BeginLoadValues return early after disposal.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Creates a new instance of the <see cref="GsSummaryViewModel">GsSummaryViewModel</see> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="isOptional">Whether the page is optional.</param>
        public GsSummaryViewModel (UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base (uipTools, parentPage, isOptional)
        {
            // The page title is a resource key, not literal text.
            this.Label.Reference = "STR_Summary";

            // Configure Summary
            // Identification
            this.Parameters.AddParameter ("Status-WriteProtectStatus", ParameterHandling.Read);
            this.Parameters.AddParameter ("CM_Factory-FinalAssemblySerialNo_0", ParameterHandling.Read);
            // The antenna type is read on every load to decide whether the four user-antenna
            // values below are shown. They are registered regardless, so they can be looked up
            // whenever needed.
            this.Parameters.AddParameter ("PM_Tank-AntennaType", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-UserAnt_TCL", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-UserAnt_AntennaGain", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-UserAnt_ThreshAtFlange", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-UserAnt_ThreshRange", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_LevelMeasInfo-UsedHoldOffDist", ParameterHandling.Read);

            // Geometry
            this.Parameters.AddParameter ("PM_Tank-ReferenceHeight", ParameterHandling.Read);
            // The reference and bottom offsets are always registered but are listed only when
            // nonzero (see LoadGeometryValues).
            this.Parameters.AddParameter ("PM_Tank-ReferenceOffset", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-BottomOffset", ParameterHandling.Read);
            // The display value of TankShape is a code string that selects which of the following
            // shape dimensions LoadGeometryValues shows.
            this.Parameters.AddParameter ("PM_Tank-TankShape", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-TankShapeHeight", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-TankShapeWidth", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-TankShapeLength", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-TankBottomShape", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-BottomShapeHeight", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-TankTopShape", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-TopShapeHeight", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-TankEndShape", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Tank-EndShapeLength", ParameterHandling.Read);

            // Volume
            this.Parameters.AddParameter ("PM_Volume-VolCalcMethod", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_Volume-VolumeOffset", ParameterHandling.Read);
            // The strap point count is shown only when the volume calculation method is strapping.
            this.Parameters.AddParameter ("PM_Volume-NofStrapPoints", ParameterHandling.Read);

            // Scaled Variable
            this.Parameters.AddParameter ("PM_ScaledVar-CalcMethod", ParameterHandling.Read);
            this.Parameters.AddParameter ("CM_Display-ScaledVarName", ParameterHandling.Read);
            this.Parameters.AddParameter ("CM_Display-ScaledVarUnit", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_ScaledVar-NumberOfScaledValues", ParameterHandling.Read);
            // The enumerated items of this parameter are relabelled after registration, further
            // down in the constructor.
            this.Parameters.AddParameter ("PM_ScaledVar-InputVariable", ParameterHandling.Read);


            // User Defined Variable
            this.Parameters.AddParameter ("PM_MeasVars-UserDef_SourceIreg", ParameterHandling.Read);
            this.Parameters.AddParameter ("CM_Display-UserVarName", ParameterHandling.Read);
            this.Parameters.AddParameter ("CM_Display-UserVarUnit", ParameterHandling.Read);


            // Auxiliary Range
            this.Parameters.AddParameter ("PM_MeasVars-POR_SourceDV", ParameterHandling.Read);
            // The values at 0 and 100 percent get their presentation unit set on each load,
            // according to the selected source.
            this.Parameters.AddParameter ("PM_MeasVars-POR_ValueAt_0_percent", ParameterHandling.Read);
            this.Parameters.AddParameter ("PM_MeasVars-POR_ValueAt_100_percent", ParameterHandling.Read);
            // This parameter is never shown as a row. Its DeviceParameter is assigned as the
            // presentation unit of the two range values.
            this.Parameters.AddParameter ("PresentationAuxRangeUnit", ParameterHandling.Read);

            // Environment
            this.Parameters.AddParameter ("PM_Tank-ProductType", ParameterHandling.Read);
            // This parameter and the write-protect status are not displayed by the section
            // builders here. They are invalidated on each synchronous refresh.
            this.Parameters.AddParameter ("DeviceInfo-SwFuncActive", ParameterHandling.Read);

            // Create items
            this.Items = new List<SummaryEntryBase> ();

            // Get the list of item from the composite parameter
            var p1 = this.Parameters["PM_ScaledVar-InputVariable"].ValidationInfo as ValueWithItemsParameterValidation<UInt32>;
            // The cast yields null when the validation info is not an enumerated list of UInt32
            // values, and the relabelling is then skipped.
            if (p1 != null)
            {
                // Picks the entry whose numeric value is 9. The null check below covers the case
                // where no entry matches.
                var i1 = p1.Items.Find (delegate (ParameterValidationEntry<UInt32> t) { return t.Value == 9; }); // ScaledUserDefined

                if (i1 != null)
                {
                    // Only localized enumerated entries carry a label that can be changed; other
                    // entry types are left as they are.
                    var i2 = i1 as LocalizedEnumeratedParameterEntry;

                    if (i2 != null)
                    {
                        // Entry 9 is then shown with the user-defined variable text wherever this
                        // entry's label is used, including the input-variable row added by
                        // LoadScaledVariableValues.
                        i2.Label.Reference = "STR_UserDefinedVariable";
                    }
                }
            }

            // Get the list of item from the composite parameter
            var p2 = this.Parameters["PM_MeasVars-POR_SourceDV"].ValidationInfo as ValueWithItemsParameterValidation<UInt32>;
            // Applies the same relabelling of entry 9 to the source list of the percent-of-range
            // output.
            if (p2 != null)
            {
                var i1 = p2.Items.Find (delegate (ParameterValidationEntry<UInt32> t) { return t.Value == 9; }); // UserDef

                if (i1 != null)
                {
                    var i2 = i1 as LocalizedEnumeratedParameterEntry;

                    if (i2 != null)
                    {
                        i2.Label.Reference = "STR_UserDefinedVariable";
                    }
                }
            }
        }
        #region Properties

        /// <summary>
        /// Gets the name of the GsSummaryViewModel.
        /// </summary>
        /// <value>The name.</value>
        public override string Name
        {
            // This is a fixed, language-independent name. The localized title is held in Label
            // instead.
            get { return "Summary"; }
        }

        /// <summary>
        /// Summary Items
        /// </summary>
        public List<SummaryEntryBase> Items
        {
            get { return this.items; }
            // The setter is private, so only the constructor and BeginLoadValues replace the list.
            private set { Set ("Items", ref this.items, value); }
        }

        #endregion

        #region WizardPageBase Overrides

        /// <summary>
        /// Loading always rebuilds the rows from the current parameter values.
        /// </summary>
        public override void Load ()
        {
            BeginLoadValues ();
        }

        /// <summary>
        /// The rows hold plain strings fetched from ResourceManager at build time, so they must be
        /// rebuilt for the new language before the base translation runs.
        /// </summary>
        public override void Translate ()
        {
            BeginLoadValues ();

            base.Translate ();
        }

        /// <summary>
        /// After values are refreshed, the rows are rebuilt so they show the new values before the
        /// base callback runs.
        /// </summary>
        protected override void RefreshValuesCallback ()
        {
            BeginLoadValues ();

            base.RefreshValuesCallback ();
        }

        protected override void Dispose (bool disposing)
        {
            // A repeated Dispose returns at once, so the cleanup and base.Dispose run only once
            // through this override.
            if (this.disposed) return;

            if (disposing)
            {
                // Release managed resources
                if (this.Items != null) this.Items.Clear ();
            }

            // The flag is set before base.Dispose, so a refresh that arrives late finds it set and
            // BeginLoadValues returns without building rows.
            this.disposed = true;

            base.Dispose (disposing);
        }

        #endregion

        /// <summary>
        /// Builds and returns the rows for Items. It is called only from BeginLoadValues, on the
        /// dispatcher thread. It must return a new list, because the list it replaces is cleared
        /// afterwards.
        /// </summary>
        protected abstract List<SummaryEntryBase> LoadValues ();

        /// <summary>
        /// Marks the two status values invalid before the base refresh runs, so their current
        /// device state is not taken from stale values.
        /// </summary>
        protected override void RefreshValuesSync (Action operationCallback)
        {
            // Invalidate the tank host status.
            this.Parameters["Status-WriteProtectStatus"].DeviceParameter.Value.Invalidate ();

            this.Parameters["DeviceInfo-SwFuncActive"].DeviceParameter.Value.Invalidate ();

            base.RefreshValuesSync (operationCallback);
        }

        #region Methods

        /// <summary>
        /// Starts loading and populating the summary items.
        /// </summary>
        protected void BeginLoadValues ()
        {
            // Check if disposed or not initialized
            if (this.disposed || !this.IsInitialized) return;

            // Check for a dispatcher
            if (System.Windows.Application.Current.Dispatcher != null)
            {
                // When CheckAccess is false, the caller is on another thread. Invoke runs this
                // same method on the UI thread and waits for it, and that call re-checks the
                // disposed and initialized guards.
                if (!System.Windows.Application.Current.Dispatcher.CheckAccess ())
                {
                    // Access items from the UI thread
                    System.Windows.Application.Current.Dispatcher.Invoke (new Action (BeginLoadValues));
                    // Returning here stops the calling thread from building the rows a second time
                    // after the dispatched call has already done so.
                    return;
                }
            }
            else
            {
                // Without a dispatcher no rows are built, and Items keeps its previous list.
                return;
            }

            // Store the current items for disposal
            List<SummaryEntryBase> outdatedItems = this.Items;

            // Load new items
            this.Items = LoadValues ();

            // The old list is cleared only after Items points to the new one, so the current list
            // is never emptied. If LoadValues returned the old list itself, this Clear would empty
            // the new Items.
            if (outdatedItems != null)
                // Dispose the outdated items
                outdatedItems.Clear ();
        }

        /// <summary>
        /// Loads the summary identification values.
        /// </summary>
        /// <param name="items">The list to populate.</param>
        protected void LoadIdentificationValues (List<SummaryEntryBase> items)
        {
            // The identification section has no header row, only the serial number.
            this.AddItem ("CM_Factory-FinalAssemblySerialNo_0", items);
        }

        /// <summary>
        /// Loads the summary antenna values.
        /// </summary>
        /// <param name="items">The list to populate.</param>
        protected void LoadAntennaValues (List<SummaryEntryBase> items)
        {
            // The header text is looked up at build time in the current language.
            items.Add (new SummaryEntryHeader (ResourceManager.FindString ("STR_Antenna")));
            this.AddItem ("PM_Tank-AntennaType", items);

            // If user antenna, display antenna properties
            if (this.Parameters["PM_Tank-AntennaType"].DisplayValue == "31") // UserAntennaType
            {
                this.AddItemWithUnits ("PM_Tank-UserAnt_TCL", items);
                this.AddItem ("PM_Tank-UserAnt_AntennaGain", items);
                this.AddItemWithUnits ("PM_Tank-UserAnt_ThreshAtFlange", items);
                this.AddItemWithUnits ("PM_Tank-UserAnt_ThreshRange", items);
            }

            // The hold-off distance row is added for every antenna type.
            this.AddItemWithUnits ("PM_LevelMeasInfo-UsedHoldOffDist", items);
        }

        /// <summary>
        /// Loads the summary geometry values.
        /// </summary>
        /// <param name="items">The list to populate.</param>
        protected void LoadGeometryValues (List<SummaryEntryBase> items)
        {
            items.Add (new SummaryEntryHeader (ResourceManager.FindString ("STR_Geometry")));
            this.AddItemWithUnits ("PM_Tank-ReferenceHeight", items);

            // The row is skipped when the device value is null or equals 0.0f. Equals(0.0f) on the
            // boxed value is true only for a float zero, so 0.0f hides the row while 12.5f shows
            // it.
            if (this.Parameters["PM_Tank-ReferenceOffset"].DeviceValue != null && !this.Parameters["PM_Tank-ReferenceOffset"].DeviceValue.Equals (0.0f))
            {
                this.AddItemWithUnits ("PM_Tank-ReferenceOffset", items);
            }

            if (this.Parameters["PM_Tank-BottomOffset"].DeviceValue != null && !this.Parameters["PM_Tank-BottomOffset"].DeviceValue.Equals (0.0f))
            {
                this.AddItemWithUnits ("PM_Tank-BottomOffset", items);
            }

            // The shape row is always listed. The rows after it depend on its display code.
            this.AddItem ("PM_Tank-TankShape", items);

            // The height is listed for every shape code except "4", and only when nonzero. It is
            // labelled with a fixed resource string and shown with its display unit.
            if (this.Parameters["PM_Tank-TankShape"].DisplayValue != "4" && this.Parameters["PM_Tank-TankShapeHeight"].DeviceValue != null && !this.Parameters["PM_Tank-TankShapeHeight"].DeviceValue.Equals (0.0f))
            {
                items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_HeightOfTank"), this.Parameters["PM_Tank-TankShapeHeight"].DisplayValue + " " + this.Parameters["PM_Tank-TankShapeHeight"].DisplayUnit));
            }

            // The width is excluded for shape codes "4" and "2", and also when it is zero or null.
            if (this.Parameters["PM_Tank-TankShape"].DisplayValue != "4" && this.Parameters["PM_Tank-TankShape"].DisplayValue != "2" && this.Parameters["PM_Tank-TankShapeWidth"].DeviceValue != null && !this.Parameters["PM_Tank-TankShapeWidth"].DeviceValue.Equals (0.0f))
            {
                items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_WidthOfTank"), this.Parameters["PM_Tank-TankShapeWidth"].DisplayValue + " " + this.Parameters["PM_Tank-TankShapeWidth"].DisplayUnit));
            }

            // The length is listed only for shape code "3".
            if (this.Parameters["PM_Tank-TankShape"].DisplayValue == "3" && this.Parameters["PM_Tank-TankShapeLength"].DeviceValue != null && !this.Parameters["PM_Tank-TankShapeLength"].DeviceValue.Equals (0.0f))
            {
                items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_LengthOfTank"), this.Parameters["PM_Tank-TankShapeLength"].DisplayValue + " " + this.Parameters["PM_Tank-TankShapeLength"].DisplayUnit));
            }

            // The bottom shape and bottom height apply only to shape codes "0" and "3".
            if (this.Parameters["PM_Tank-TankShape"].DisplayValue == "0" || this.Parameters["PM_Tank-TankShape"].DisplayValue == "3")
            {
                // For shape "3" with bottom code "2", the parameter's own label is kept but the
                // value text is replaced with the pyramid resource string. All other combinations
                // use the parameter's own display text.
                if (this.Parameters["PM_Tank-TankShape"].DisplayValue == "3" && this.Parameters["PM_Tank-TankBottomShape"].DisplayValue == "2")
                {
                    items.Add (new SummaryEntryItem (this.Parameters["PM_Tank-TankBottomShape"].Label.Value, ResourceManager.FindString ("STR_Pyramid")));
                }
                else
                {
                    this.AddItem ("PM_Tank-TankBottomShape", items);
                }
                // The bottom height is skipped for bottom code "1" and when zero. For example,
                // shape "0" with bottom "1" lists only the bottom shape row.
                if (this.Parameters["PM_Tank-TankBottomShape"].DisplayValue != "1" && this.Parameters["PM_Tank-BottomShapeHeight"].DeviceValue != null && !this.Parameters["PM_Tank-BottomShapeHeight"].DeviceValue.Equals (0.0f))
                {
                    items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_BottomShapeHeight"), this.Parameters["PM_Tank-BottomShapeHeight"].DisplayValue + " " + this.Parameters["PM_Tank-BottomShapeHeight"].DisplayUnit));
                }
            }

            // The top shape and its height appear only for shape code "0". The height is skipped
            // when the top code is "1" or the height is zero.
            if (this.Parameters["PM_Tank-TankShape"].DisplayValue == "0") // Cylindrical
            {
                this.AddItem ("PM_Tank-TankTopShape", items);

                if (this.Parameters["PM_Tank-TankTopShape"].DisplayValue != "1" && this.Parameters["PM_Tank-TopShapeHeight"].DeviceValue != null && !this.Parameters["PM_Tank-TopShapeHeight"].DeviceValue.Equals (0.0f))
                {
                    items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_TopShapeHeight"), this.Parameters["PM_Tank-TopShapeHeight"].DisplayValue + " " + this.Parameters["PM_Tank-TopShapeHeight"].DisplayUnit));
                }
            }
            // The end shape appears only for shape code "1". The end length is listed only when
            // the end code is "0" and the length is nonzero.
            if (this.Parameters["PM_Tank-TankShape"].DisplayValue == "1") // Horizontal
            {
                this.AddItem ("PM_Tank-TankEndShape", items);

                if (this.Parameters["PM_Tank-TankEndShape"].DisplayValue == "0" && this.Parameters["PM_Tank-EndShapeLength"].DeviceValue != null && !this.Parameters["PM_Tank-EndShapeLength"].DeviceValue.Equals (0.0f))
                {
                    items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_EndShapeLength"), this.Parameters["PM_Tank-EndShapeLength"].DisplayValue + " " + this.Parameters["PM_Tank-EndShapeLength"].DisplayUnit));
                }
            }
        }

        /// <summary>
        /// Loads the summary volume values.
        /// </summary>
        /// <param name="items">The list to populate.</param>
        protected void LoadVolumeValues (List<SummaryEntryBase> items)
        {
            items.Add (new SummaryEntryHeader (ResourceManager.FindString ("STR_Volume")));
            this.AddItem ("PM_Volume-VolCalcMethod", items);
            // The volume offset is listed only when it is non-null and not a float zero.
            if (this.Parameters["PM_Volume-VolumeOffset"].DeviceValue != null && !this.Parameters["PM_Volume-VolumeOffset"].DeviceValue.Equals (0.0f))
            {
                this.AddItemWithUnits ("PM_Volume-VolumeOffset", items);
            }
            

            // For code "2", the point count is shown as a plain display value without a unit.
            if (this.Parameters["PM_Volume-VolCalcMethod"].DisplayValue == "2") // Strapping
            {
                items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_NumberOfPoints"), this.Parameters["PM_Volume-NofStrapPoints"].DisplayValue));
            }
        }

        /// <summary>
        /// Loads the summary scaled variable values.
        /// </summary>
        /// <param name="items">The list to populate.</param>
        protected void LoadScaledVariableValues (List<SummaryEntryBase> items)
        {
            items.Add (new SummaryEntryHeader (ResourceManager.FindString ("STR_ScaledVariable")));
            // The method is shown as enabled only for display code "1". Any other code, including
            // an empty one, shows the disabled text.
            items.Add (new SummaryEntryItem (this.Parameters["PM_ScaledVar-CalcMethod"].Label.Value, this.Parameters["PM_ScaledVar-CalcMethod"].DisplayValue == "1" ? ResourceManager.FindString ("STR_Enabled") : ResourceManager.FindString ("STR_Disabled")));
            items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_Name"), this.Parameters["CM_Display-ScaledVarName"].DisplayValueText));
            items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_Unit"), this.Parameters["CM_Display-ScaledVarUnit"].DisplayValueText));

            // The count is shown as its display value without a unit. The name and unit rows above
            // use DisplayValueText.
            items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_NumberOfPoints"), this.Parameters["PM_ScaledVar-NumberOfScaledValues"].DisplayValue));
            // Because of the relabelling in the constructor, code 9 appears here with the
            // user-defined variable text, provided that entry was found.
            this.AddItem ("PM_ScaledVar-InputVariable", items);
        }

        /// <summary>
        /// Loads the summary user defined variable values.
        /// </summary>
        /// <param name="items">The list to populate.</param>
        protected void LoadUserDefinedVariableValues (List<SummaryEntryBase> items)
        {
            // The user-defined variable section is listed unconditionally, with fixed resource
            // labels for its three rows.
            items.Add (new SummaryEntryHeader (ResourceManager.FindString ("STR_UserDefinedVariable")));
            items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_SourceInputRegister"), this.Parameters["PM_MeasVars-UserDef_SourceIreg"].DisplayValueText));
            items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_Name"), this.Parameters["CM_Display-UserVarName"].DisplayValueText));
            items.Add (new SummaryEntryItem (ResourceManager.FindString ("STR_Unit"), this.Parameters["CM_Display-UserVarUnit"].DisplayValueText));
        }

        /// <summary>
        /// Loads the summary auxiliary range values.
        /// </summary>
        /// <param name="items">The list to populate.</param>
        protected void LoadAuxiliaryRangeValues (List<SummaryEntryBase> items)
        {
            // The resource key is used exactly as spelled here. It must match the resource table
            // entry.
            items.Add (new SummaryEntryHeader (ResourceManager.FindString ("STR_PercentOfRangeAuxilary")));
            this.AddItem ("PM_MeasVars-POR_SourceDV", items);

            // For source "11", only the source row is listed and the two range values are omitted.
            if (this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue != "11")
            {
                // Set up the unit
                switch (this.Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue)
                {
                    // For sources 0, 1, 2, 4 and 10, the range values take their unit from
                    // PresentationAuxRangeUnit. Every other source resets it to null, so a unit
                    // chosen on an earlier load does not carry over.
                    case "0":
                    case "1":
                    case "2":
                    case "4":
                    case "10":
                        this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = this.Parameters["PresentationAuxRangeUnit"].DeviceParameter;
                        this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = this.Parameters["PresentationAuxRangeUnit"].DeviceParameter;
                        break;
                    default:
                        this.Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = null;
                        this.Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = null;
                        break;
                }
                // These rows are added only after the presentation unit has been assigned, so they
                // are built with the unit chosen by the switch above.
                this.AddItemWithUnits ("PM_MeasVars-POR_ValueAt_0_percent", items);
                this.AddItemWithUnits ("PM_MeasVars-POR_ValueAt_100_percent", items);
            }
        }

        /// <summary>
        /// Loads the summary environment values.
        /// </summary>
        /// <param name="items">The list to populate.</param>
        protected void LoadEnvironmentValues (List<SummaryEntryBase> items)
        {
            // The environment section holds only the product type row.
            items.Add (new SummaryEntryHeader (ResourceManager.FindString ("STR_Environment")));
            this.AddItem ("PM_Tank-ProductType", items);
        }
        #endregion
        #region Helper methods

        /// <summary>
        /// Adds the parameter's label and its display text. A name that resolves to null is skipped
        /// silently, and no row is added.
        /// </summary>
        protected void AddItem (string name, List<SummaryEntryBase> items)
        {
            var item = this.Parameters[name];

            if (item != null)
            {
                items.Add (new SummaryEntryItem (item.Label.Value, item.DisplayValueText));
            }
        }

        /// <summary>
        /// Uses the caller's text as the label. When the device unit's value is a string, that
        /// string is the unit (for example "12.5" and "m" give "12.5 m"); otherwise the parameter's
        /// DisplayUnit is used.
        /// </summary>
        protected void AddCustomItemWithUnits (string name, string text, List<SummaryEntryBase> items)
        {
            var item = this.Parameters[name];

            if (item != null)
            {
                var unitv = item.DeviceParameter.Unit.DeviceUnit.Value.DeviceValue;

                items.Add (new SummaryEntryItem (text, item.DisplayValue + " " + (unitv is string ? unitv : item.DisplayUnit)));
            }
        }

        /// <summary>
        /// Joins the display value and display unit with a space, so "12.5" and "m" become "12.5
        /// m". An empty unit leaves a trailing space. A name that resolves to null adds nothing.
        /// </summary>
        protected void AddItemWithUnits (string name, List<SummaryEntryBase> items)
        {
            var item = this.Parameters[name];

            if (item != null)
            {
                items.Add (new SummaryEntryItem (item.Label.Value, item.DisplayValue + " " + item.DisplayUnit));
            }
        }
        #endregion
    }
}
