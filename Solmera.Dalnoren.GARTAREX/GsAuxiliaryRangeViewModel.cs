/*
 * Shared abstract base for the fieldbus and HART auxiliary range wizard pages. It registers the
 * source-variable selector, the 0% and 100% range values, and pairs of display-only unit
 * parameters. When the selected source changes, it rewires the device unit, presentation unit or
 * constant unit label of both range values to suit the chosen kind. When a presentation unit
 * changes, it keeps PresentationAuxRangeUnit in step with it. The constructor saves the 0%
 * parameter's original units, and Dispose writes them back to both range values after
 * unsubscribing the handlers. The derived pages supply the selector's items and CheckValidity.
 */
using System;
using System.ComponentModel;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public abstract class GsAuxiliaryRangeViewModel : WizardPageBase
    {
        /// <summary>
        /// These are captured from the 0% parameter only. Dispose writes them back to both the 0%
        /// and the 100% parameters.
        /// </summary>
        private readonly string savedAuxConstantUnit;
        private readonly IParameter savedAuxDeviceUnit;

        /// <summary>
        /// Set by Dispose. It stops a second Dispose and turns both event handlers into no-ops.
        /// </summary>
        private bool disposed;

        public GsAuxiliaryRangeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            Label.Reference = "STR_PercentOfRangeAuxilary";

            // Registering this in the base constructor lets derived constructors, which run after
            // it, set the Items of this selector.
            Parameters.AddParameter("PM_MeasVars-POR_SourceDV");

            Parameters.AddParameter("PM_MeasVars-POR_ValueAt_0_percent");
            Parameters.AddParameter("PM_MeasVars-POR_ValueAt_100_percent");

            // These act as intermediate unit holders. AuxiliaryAssignmentChanged copies values
            // into them from whichever unit pair fits the selected source, and the range values
            // point at them for the codes that use them.
            Parameters.AddParameter("DeviceAuxRangeUnit", ParameterHandling.ReadForDisplay);
            Parameters.AddParameter("PresentationAuxRangeUnit", ParameterHandling.ReadForDisplay);

            // Each pair holds a device-side unit and a presentation-side unit for one kind of
            // quantity. The device side feeds DeviceAuxRangeUnit and the presentation side feeds
            // PresentationAuxRangeUnit.
            Parameters.AddParameter("LengthUnit_m", ParameterHandling.ReadForDisplay);
            Parameters.AddParameter("PresentationLengthUnit", ParameterHandling.ReadForDisplay);

            Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.ReadForDisplay);
            Parameters.AddParameter("PresentationVolumeUnit", ParameterHandling.ReadForDisplay);

            Parameters.AddParameter("VelocityUnit_m/s", ParameterHandling.ReadForDisplay);
            Parameters.AddParameter("PresentationVelocityUnit", ParameterHandling.ReadForDisplay);

            Parameters.AddParameter("TemperatureUnit_C", ParameterHandling.ReadForDisplay);
            Parameters.AddParameter("PresentationTemperatureUnit", ParameterHandling.ReadForDisplay);

            // These are used directly as the device unit of the range values for codes 6 and 9,
            // with no presentation unit.
            Parameters.AddParameter("CM_Display-ScaledVarUnit", ParameterHandling.ReadForDisplay);
            Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.ReadForDisplay);

            ((INotifyPropertyChanged)Parameters["PM_MeasVars-POR_SourceDV"]).PropertyChanged += AuxiliaryAssignmentChanged;

            ((INotifyPropertyChanged)Parameters["PresentationLengthUnit"]).PropertyChanged += PresentationUnitsChanged;
            ((INotifyPropertyChanged)Parameters["PresentationVolumeUnit"]).PropertyChanged += PresentationUnitsChanged;
            ((INotifyPropertyChanged)Parameters["PresentationVelocityUnit"]).PropertyChanged += PresentationUnitsChanged;
            ((INotifyPropertyChanged)Parameters["PresentationTemperatureUnit"]).PropertyChanged += PresentationUnitsChanged;

            // The snapshot is taken before any handler has had a chance to rewire units, so it
            // holds the units the page started with.
            savedAuxConstantUnit = Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit;
            savedAuxDeviceUnit = Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit;
        }

        /// <summary>
        /// Fixed identifier for the page, separate from the localized label.
        /// </summary>
        public override string Name
        {
            get
            {
                return "AuxiliaryRange";
            }
        }

        /// <summary>
        /// The disposed flag makes repeated calls return early, so handlers are unsubscribed, units
        /// restored and the base disposed only once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Handlers are removed and units restored only on explicit disposal. The flag is set
            // either way.
            if (disposing)
            {
                ((INotifyPropertyChanged)Parameters["PM_MeasVars-POR_SourceDV"]).PropertyChanged -= AuxiliaryAssignmentChanged;

                ((INotifyPropertyChanged)Parameters["PresentationLengthUnit"]).PropertyChanged -= PresentationUnitsChanged;
                ((INotifyPropertyChanged)Parameters["PresentationVolumeUnit"]).PropertyChanged -= PresentationUnitsChanged;
                ((INotifyPropertyChanged)Parameters["PresentationVelocityUnit"]).PropertyChanged -= PresentationUnitsChanged;
                ((INotifyPropertyChanged)Parameters["PresentationTemperatureUnit"]).PropertyChanged -= PresentationUnitsChanged;

                // This undoes the rewiring done by AuxiliaryAssignmentChanged, so both range
                // values return to the units captured in the constructor.
                Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = savedAuxConstantUnit;
                Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = savedAuxDeviceUnit;
                Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = savedAuxConstantUnit;
                Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = savedAuxDeviceUnit;
            }

            // The flag is set before the base dispose, so any events raised during base disposal
            // are ignored by the handlers.
            disposed = true;

            // The base dispose is called only once, behind the early-return guard.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reacts to a change of the source selector by re-assigning units to the 0% and 100%
        /// values. The first switch chooses the unit links; the second fills the intermediate units
        /// or sets a constant label.
        /// </summary>
        private void AuxiliaryAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events that arrive after disposal are ignored.
            if (!disposed)
            {
                // Only a change to the displayed text triggers rewiring; other property
                // notifications are ignored.
                if (e.PropertyName == "DisplayValueText")
                {
                    var senderParameterViewModel = (sender as IParameterViewModel);
                    // The check is skipped if the sender is not an IParameterViewModel. The cast
                    // of Options throws InvalidCastException for any other options type.
                    if (senderParameterViewModel != null) PaidParameterHelper.CheckVariableAssignment(senderParameterViewModel, (R5408DeviceOptions)UipTools.Device.Options);

                    // The current display texts are read before any unit is touched, and
                    // reassigned at the end after the rewiring.
                    var minValue = Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DisplayValue;
                    var maxValue = Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DisplayValue;
                    // The constant labels are cleared first, so only the cases below that set one
                    // leave a label. For example, switching from "7" ("%") to "0" removes the "%".
                    Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                    Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;

                    var selectedSourceDv = Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue;
                    // Codes 0, 1, 2, 4 and 10 link both range values to the intermediate aux range
                    // units. Every other code clears both links to null, and codes 6 and 9 get a
                    // device unit back in the next switch.
                    switch (selectedSourceDv)
                    {
                        case "0": // level
                        case "1": // distance
                        case "2": // velocity
                        case "4": // volume
                        case "10": // electronics temperature
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = Parameters["DeviceAuxRangeUnit"].DeviceParameter;
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = Parameters["PresentationAuxRangeUnit"].DeviceParameter;

                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = Parameters["DeviceAuxRangeUnit"].DeviceParameter;
                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = Parameters["PresentationAuxRangeUnit"].DeviceParameter;
                            break;

                        default:
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = null;
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = null;

                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = null;
                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = null;
                            break;
                    }

                    // This runs after the links are set. For example, "2" copies the device value
                    // of PresentationVelocityUnit into PresentationAuxRangeUnit and the device
                    // value of VelocityUnit_m/s into DeviceAuxRangeUnit.
                    switch (selectedSourceDv)
                    {
                        case "0": // level
                        case "1": // distance
                            Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                            Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                            break;

                        case "2": // velocity
                            Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                            Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
                            break;

                        case "3": // signal strength
                            // Only a localized fixed label is set here; the device and
                            // presentation units stay null from the first switch.
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                            break;

                        case "4": // volume
                            Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                            Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                            break;

                        case "5": // signal quality
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                            break;

                        case "6": // scaled variable
                            // The device unit comes straight from the scaled variable unit, with
                            // no presentation unit, so no conversion to a presentation unit is
                            // linked.
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = null;

                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-ScaledVarUnit"].DeviceParameter;
                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = null;
                            break;

                        case "7": // PV percent of range
                            // The range is labeled with a fixed "%" and has no unit links.
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = "%";
                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = "%";
                            break;

                        // Gets the same "%" label as code 7.
                        case "8":
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = "%";
                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = "%";
                            break;

                        case "9": // user-defined variable
                            // Same as code 6, but the unit comes from the user variable unit.
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].PresentationUnit = null;

                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.DeviceUnit = Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].PresentationUnit = null;
                            break;

                        case "10": // electronics temperature
                            Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                            Parameters["DeviceAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
                            break;

                        case "11": // none
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = string.Empty;
                            break;

                        // Any code not handled above, such as "12" or empty text, gets the fixed
                        // label "UOM".
                        default:
                            Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DeviceParameter.Unit.ConstantUnit = "UOM";
                            Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DeviceParameter.Unit.ConstantUnit = "UOM";
                            break;
                    }

                    // A saved text equal to "..." is not written back; any other saved text is
                    // reassigned under the new units.
                    if (minValue != "...")
                    {
                        Parameters["PM_MeasVars-POR_ValueAt_0_percent"].DisplayValue = minValue;
                    }
                    if (maxValue != "...")
                    {
                        Parameters["PM_MeasVars-POR_ValueAt_100_percent"].DisplayValue = maxValue;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps PresentationAuxRangeUnit equal to the presentation unit that matches the selected
        /// source, whichever of the four parameters raised the event. Only the presentation side is
        /// updated; DeviceAuxRangeUnit is left as it is.
        /// </summary>
        private void PresentationUnitsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!disposed)
            {
                // Only changes to the displayed text are handled.
                if (e.PropertyName == "DisplayValueText")
                {
                    // The selected source, not the sender, decides which unit is copied. With
                    // source "0", a volume unit change only re-checks the length unit, and codes
                    // without a case do nothing.
                    string selectedSourceDv = Parameters["PM_MeasVars-POR_SourceDV"].DisplayValue;
                    switch (selectedSourceDv)
                    {
                        case "0": // level
                        case "1": // distance
                            // The value is copied only when the two differ, which avoids a
                            // redundant SetDeviceValue. For example, with source "0", changing
                            // PresentationLengthUnit to a new code copies that code.
                            if (!Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue.Equals(Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.DeviceValue))
                            {
                                Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                            }
                            break;

                        case "2": // velocity
                            if (!Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue.Equals(Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.DeviceValue))
                            {
                                Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                            }
                            break;

                        case "4": // volume
                            if (!Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue.Equals(Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.DeviceValue))
                            {
                                Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                            }
                            break;

                        case "10": // electronics temperature
                            if (!Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue.Equals(Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.DeviceValue))
                            {
                                Parameters["PresentationAuxRangeUnit"].DeviceParameter.Value.SetDeviceValue(Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                            }
                            break;
                    }
                }
            }
        }
    }
}
