/*
 * Lets the user set up a low alert driven by a selectable source device variable, keeping the
 * units of the alert limit and deadband in step with that source. The constructor registers the
 * alert and unit parameters, fills the source choices (one more on Profibus) and records the
 * limit's starting units. A change of source re-derives those units and puts back the limit and
 * deadband text. A change of any global presentation unit is copied into the alert presentation
 * unit if the current source uses it. Dispose detaches every handler and restores the recorded
 * units, and the handlers stop acting once the page is disposed.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;

    /// <summary>
    /// The view model of the low user-defined alert setup page.
    /// </summary>
    public class AlertSetupLowUserDefinedViewModel : DevicePageBase
    {
        /// <summary>
        /// Constant unit text that the limit parameter had at construction, before any source
        /// change replaced it; Dispose writes it back.
        /// </summary>
        private string savedConstantUnit;
        /// <summary>
        /// Device unit parameter that the limit had at construction, restored by Dispose to both
        /// the limit and the deadband.
        /// </summary>
        private IParameter savedDeviceUnit;
        /// <summary>
        /// Set once by Dispose; the event handlers and Unload check it so nothing touches the
        /// parameters after disposal.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSetupLowUserDefinedViewModel"/> class.
        /// </summary>
        public AlertSetupLowUserDefinedViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_LowUserDefinedAlert";

            // Control, source, limit and deadband of the low alert are the values the user edits
            // on this page.
            this.Parameters.AddParameter("PM_MeasVars-UDA_Low_Ctrl");
            this.Parameters.AddParameter("PM_MeasVars-UDA_Low_SourceDV");
            this.Parameters.AddParameter("PM_MeasVars-UDA_Low_Limit");
            // The deadband gets the device's range unit converter right after it is added, so it
            // must be registered before that cast.
            this.Parameters.AddParameter("PM_MeasVars-UDA_Low_Deadband");
            ((ParameterViewModelBase)this.Parameters["PM_MeasVars-UDA_Low_Deadband"]).UnitConverter = this.UipTools.Device.RangeUnitConverter;

            // Read-only unit parameters: the device-side units and the presentation units for each
            // kind of source, which VariableAssignmentChanged copies into the two alert range
            // units.
            this.Parameters.AddParameter("CM_Display-ScaledVarUnit", ParameterHandling.Read);
            this.Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.Read);
            this.Parameters.AddParameter("DeviceLowAlertRangeUnit", ParameterHandling.Read);
            this.Parameters.AddParameter("PresentationLowAlertRangeUnit", ParameterHandling.Read);
            this.Parameters.AddParameter("LengthUnit_m", ParameterHandling.Read);
            this.Parameters.AddParameter("PresentationLengthUnit", ParameterHandling.Read);
            this.Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.Read);
            this.Parameters.AddParameter("PresentationVolumeUnit", ParameterHandling.Read);
            this.Parameters.AddParameter("VelocityUnit_m/s", ParameterHandling.Read);
            this.Parameters.AddParameter("PresentationVelocityUnit", ParameterHandling.Read);
            this.Parameters.AddParameter("TemperatureUnit_C", ParameterHandling.Read);
            this.Parameters.AddParameter("PresentationTemperatureUnit", ParameterHandling.Read);

            // Choices offered for the source device variable; the list order sets the order the
            // user sees.
            var sourceDeviceVariableItems = new List<ParameterValidationEntry<uint>>
            {
                new LocalizedEnumeratedParameterEntry((uint)PBDvMapping.None, "STR_none"),
                new LocalizedEnumeratedParameterEntry((uint)PBDvMapping.Level, "STR_Level"),
                new LocalizedEnumeratedParameterEntry((uint)PBDvMapping.Ullage, "STR_Ullage"),
                new LocalizedEnumeratedParameterEntry((uint)PBDvMapping.Volume, "STR_Volume"),
                new LocalizedEnumeratedParameterEntry((uint)PBDvMapping.ScaledVariable, "STR_ScaledVariable"),
                new LocalizedEnumeratedParameterEntry((uint)PBDvMapping.ElectronicsTemperature, "STR_ElectronicsTemperature"),
                new LocalizedEnumeratedParameterEntry((uint)PBDvMapping.SignalQuality, "STR_SignalQuality"),
                new LocalizedEnumeratedParameterEntry((uint)PBDvMapping.LevelRate, "STR_LevelRate"),
                new LocalizedEnumeratedParameterEntry((uint)PBDvMapping.SignalStrength, "STR_SignalStrength"),
                new LocalizedEnumeratedParameterEntry((uint)PBDvMapping.AuxPercentOfRange, "STR_AuxPercentOfRange"),
                new LocalizedEnumeratedParameterEntry((uint)PBDvMapping.UserDefinedVariable, "STR_UserDefinedVariable")
            };

            // Profibus devices offer one extra choice, inserted rather than appended so it sits
            // before the last two entries.
            if (uipTools.Device.DeviceInformation.Protocol == ProtocolType.Profibus)
            {
                // With 11 entries at indices 0 to 10, inserting at 9 puts PvPercentOfRange at 9
                // and moves AuxPercentOfRange to 10 and UserDefinedVariable to 11, giving 12
                // entries.
                int userDefinedVariableIndex = 9;
                sourceDeviceVariableItems.Insert(userDefinedVariableIndex, new LocalizedEnumeratedParameterEntry((uint)PBDvMapping.PvPercentOfRange, "STR_PvPercentOfRange"));
            }

            ((ValueWithItemsParameterValidation<uint>)(object)this.Parameters["PM_MeasVars-UDA_Low_SourceDV"].ValidationInfo).Items = sourceDeviceVariableItems;

            ((INotifyPropertyChanged)this.Parameters["PM_MeasVars-UDA_Low_SourceDV"]).PropertyChanged += this.VariableAssignmentChanged;
            ((INotifyPropertyChanged)this.Parameters["PresentationLengthUnit"]).PropertyChanged += this.PresentationUnitsChanged;
            ((INotifyPropertyChanged)this.Parameters["PresentationVolumeUnit"]).PropertyChanged += this.PresentationUnitsChanged;
            ((INotifyPropertyChanged)this.Parameters["PresentationVelocityUnit"]).PropertyChanged += this.PresentationUnitsChanged;
            ((INotifyPropertyChanged)this.Parameters["PresentationTemperatureUnit"]).PropertyChanged += this.PresentationUnitsChanged;

            // Captured before any handler can run, so these are the units in force before the page
            // changed anything.
            this.savedConstantUnit = this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.ConstantUnit;
            this.savedDeviceUnit = this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.DeviceUnit;
        }

        /// <summary>
        /// Gets the name of the device page.
        /// </summary>
        public override string Name
        {
            get
            {
                return "LowUserDefinedAlert";
            }
        }

        /// <summary>
        /// Load the device page.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // Runs after base.Load so the source parameter is checked against the device options
            // once the page is loaded.
            PaidParameterHelper.CheckVariableAssignment(this.Parameters["PM_MeasVars-UDA_Low_SourceDV"], (R5408DeviceOptions)this.UipTools.Device.Options);
        }

        /// <summary>
        /// Unload the device page.
        /// </summary>
        public override void Unload()
        {
            // Secondary quality info set by the variable assignment check is cleared on leaving
            // the page, but not once Dispose has already cleared it and released the parameters.
            if (!this.disposed)
            {
                this.Parameters["PM_MeasVars-UDA_Low_SourceDV"].ErrorStatus.Quality.ClearSecondaryInfo();
            }

            base.Unload();
        }

        /// <summary>
        /// Release unmanaged resources held by this instance.
        /// </summary>
        /// <param name="disposing">
        /// True if called via Dispose (deterministic), false if called via the finalizer (indeterministic).
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns here, so handlers are not removed twice and the saved
            // units are not restored twice.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Handlers are detached before the units are restored, so the unit writes below
                // cannot trigger VariableAssignmentChanged or PresentationUnitsChanged.
                this.Parameters["PM_MeasVars-UDA_Low_SourceDV"].ErrorStatus.Quality.ClearSecondaryInfo();
                ((INotifyPropertyChanged)this.Parameters["PM_MeasVars-UDA_Low_SourceDV"]).PropertyChanged -= this.VariableAssignmentChanged;
                ((INotifyPropertyChanged)this.Parameters["PresentationLengthUnit"]).PropertyChanged -= this.PresentationUnitsChanged;
                ((INotifyPropertyChanged)this.Parameters["PresentationVolumeUnit"]).PropertyChanged -= this.PresentationUnitsChanged;
                ((INotifyPropertyChanged)this.Parameters["PresentationVelocityUnit"]).PropertyChanged -= this.PresentationUnitsChanged;
                ((INotifyPropertyChanged)this.Parameters["PresentationTemperatureUnit"]).PropertyChanged -= this.PresentationUnitsChanged;

                // Limit and deadband both go back to the units recorded from the limit in the
                // constructor.
                this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.DeviceUnit = this.savedDeviceUnit;
                this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.ConstantUnit = this.savedConstantUnit;
                this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.DeviceUnit = this.savedDeviceUnit;
                this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.ConstantUnit = this.savedConstantUnit;
            }

            // Set even when disposing is false, so the handlers and Unload see the page as
            // disposed in both paths.
            this.disposed = true;

            base.Dispose(disposing);
        }

        private void VariableAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            // Guards against events that arrive after Dispose.
            if (this.disposed)
            {
                return;
            }

            // Only a change of the shown selection text re-derives the units; other property
            // notifications are ignored.
            if (e.PropertyName == "DisplayValueText")
            {
                // Sender is checked, not assumed; if it is not a parameter view model the check is
                // skipped but the units are still updated.
                var parameter = sender as IParameterViewModel;
                if (parameter != null)
                {
                    PaidParameterHelper.CheckVariableAssignment(parameter, (R5408DeviceOptions)this.UipTools.Device.Options);
                }

                // Current limit and deadband text are saved first, because switching units below
                // can change what they display.
                var savedUDA_Low_LimitValue = this.Parameters["PM_MeasVars-UDA_Low_Limit"].DisplayValue;
                var savedUDA_Low_Deadband_Value = this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DisplayValue;

                // Constant units are cleared so that text set for a previous source does not
                // remain when the new source sets none.
                this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.ConstantUnit = string.Empty;

                // First pass picks where the limit and deadband take their units from: sources 0,
                // 1, 2, 4 and 10 use the shared alert range units, every other value clears them.
                switch (this.Parameters["PM_MeasVars-UDA_Low_SourceDV"].DisplayValue)
                {
                    case "0":
                    case "1":
                    case "2":
                    case "4":
                    case "10":
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.DeviceUnit = this.Parameters["DeviceLowAlertRangeUnit"].DeviceParameter;
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].PresentationUnit = this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter;
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.DeviceUnit = this.Parameters["DeviceLowAlertRangeUnit"].DeviceParameter;
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].PresentationUnit = this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter;
                        break;
                    // Unlisted values, including 3, 5 to 9, 11 and anything unexpected, leave
                    // limit and deadband with no device or presentation unit; cases 6 and 9 below
                    // set a device unit again.
                    default:
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.DeviceUnit = null;
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].PresentationUnit = null;
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.DeviceUnit = null;
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].PresentationUnit = null;
                        break;
                }

                // Second pass fills in the unit for the chosen source: range-unit sources copy a
                // device and presentation unit into the alert range units, others set a constant
                // unit text or a display unit parameter.
                switch (this.Parameters["PM_MeasVars-UDA_Low_SourceDV"].DisplayValue)
                {
                    case "0":
                    case "1":
                        this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                        this.Parameters["DeviceLowAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                        break;
                    case "2":
                        this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                        this.Parameters["DeviceLowAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
                        break;
                    // Source 3 uses the localized millivolt text as a fixed unit rather than a
                    // device unit.
                    case "3":
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                        break;
                    case "4":
                        this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                        this.Parameters["DeviceLowAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                        break;
                    case "5":
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                        break;
                    // Sources 6 and 9 take their device unit from a display unit parameter and
                    // have no presentation unit, overriding the null set by the first pass.
                    case "6":
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].PresentationUnit = null;
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].PresentationUnit = null;
                        break;
                    case "7":
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.ConstantUnit = "%";
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.ConstantUnit = "%";
                        break;
                    case "8":
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.ConstantUnit = "%";
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.ConstantUnit = "%";
                        break;
                    case "9":
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].PresentationUnit = null;
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].PresentationUnit = null;
                        break;
                    case "10":
                        this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                        this.Parameters["DeviceLowAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
                        break;
                    case "11":
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                        break;
                    // A value not handled above shows the fixed text "UOM" as its unit.
                    default:
                        this.Parameters["PM_MeasVars-UDA_Low_Limit"].DeviceParameter.Unit.ConstantUnit = "UOM";
                        this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DeviceParameter.Unit.ConstantUnit = "UOM";
                        break;
                }

                // A saved value of "..." is not written back, so that text is never pushed into
                // the limit as a value.
                if (savedUDA_Low_LimitValue != "...")
                {
                    this.Parameters["PM_MeasVars-UDA_Low_Limit"].DisplayValue = savedUDA_Low_LimitValue;
                }

                if (savedUDA_Low_Deadband_Value != "...")
                {
                    this.Parameters["PM_MeasVars-UDA_Low_Deadband"].DisplayValue = savedUDA_Low_Deadband_Value;
                }
            }
        }

        /// <summary>
        /// Keeps the alert presentation unit equal to the global presentation unit for the current
        /// source, so a change made elsewhere shows up in the limit and deadband.
        /// </summary>
        private void PresentationUnitsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            // Reacts only to a change of the shown unit text, the same trigger the source handler
            // uses.
            if (e.PropertyName == "DisplayValueText")
            {
                // Only sources 0, 1, 2, 4 and 10 follow a global presentation unit; this matches
                // the sources the first pass of VariableAssignmentChanged links to the alert range
                // units.
                switch (this.Parameters["PM_MeasVars-UDA_Low_SourceDV"].DisplayValue)
                {
                    case "0":
                    case "1":
                        // The value is written only when it differs, so a notification that
                        // changes nothing leaves the alert unit untouched; for example, a length
                        // unit equal to the current alert unit causes no write.
                        if (!this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue.Equals(this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter.Value.DeviceValue))
                        {
                            this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                        }

                        break;

                    case "2":
                        if (!this.Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue.Equals(this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter.Value.DeviceValue))
                        {
                            this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                        }

                        break;

                    case "4":
                        if (!this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue.Equals(this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter.Value.DeviceValue))
                        {
                            this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                        }

                        break;

                    case "10":
                        if (!this.Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue.Equals(this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter.Value.DeviceValue))
                        {
                            this.Parameters["PresentationLowAlertRangeUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                        }

                        break;

                    // Sources with constant or display-parameter units do not depend on the global
                    // presentation units, so nothing is updated.
                    default:
                        break;
                }
            }
        }
    }
}
