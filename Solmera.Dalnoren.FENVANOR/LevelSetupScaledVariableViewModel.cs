/*
 * Drives the scaled-variable setup page. It registers the scaled-variable parameters, describes a
 * 50-row table of input/scaled value parameter pairs, and keeps the page's disabled state in step
 * with the device's software options. UpdatePointsUnits turns the selected input-variable code
 * into either a pair of convertible unit parameters or a fixed unit label for the table points.
 * RefreshCalcMethod maps the calculation-method code to a button index. The constructor subscribes
 * to PropertyChanged on the software-options parameter, and Dispose removes that subscription
 * once.
 */
namespace Solmera.Dalnoren.FENVANOR
{
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Pages;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class LevelSetupScaledVariableViewModel : LevelSetupScaledVariableViewModelBase
    {
        /// <summary>
        /// Set by the first Dispose(true). It limits the unsubscribe to one pass and makes
        /// OptionsChanged ignore any later events.
        /// </summary>
        private bool disposed;

        public LevelSetupScaledVariableViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.LocalOnly);
            Parameters.AddParameter("PM_ScaledVar-CalcMethod");
            Parameters.AddParameter("CM_Display-ScaledVarName");
            Parameters.AddParameter("CM_Display-ScaledVarUnit");
            Parameters.AddParameter("PM_ScaledVar-NumberOfScaledValues");
            Parameters.AddParameter("PM_ScaledVar-InputVariable");
            Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.LocalOnly);
            Parameters.AddParameter("ScaledTableStatusLocal", ParameterHandling.LocalOnly);

            SoftwareOptionsParameter = Parameters["DeviceInfo-SwFuncActive"];
            ScaledCalcMethodParameter = Parameters["PM_ScaledVar-CalcMethod"];
            ScaledVarNameParameter = Parameters["CM_Display-ScaledVarName"];
            ScaledVarUnitParameter = Parameters["CM_Display-ScaledVarUnit"];
            NumberOfScaledValuesParameter = Parameters["PM_ScaledVar-NumberOfScaledValues"];
            ScaledInputVariableParameter = Parameters["PM_ScaledVar-InputVariable"];
            // Runs after ScaledInputVariableParameter is assigned but before UserVarUnitParameter
            // and ScaledTableStatusParameter are. Moving this call changes which of those
            // properties are already set when it runs.
            UpdateUserDefinedInputEntry();
            UserVarUnitParameter = Parameters["CM_Display-UserVarUnit"];
            ScaledTableStatusParameter = Parameters["ScaledTableStatusLocal"];

            // Row i (1 to 50) goes to index i - 1. Row 1 gives "PM_ScaledVar-ScaledTableVarValue1"
            // and "PM_ScaledVar-ScaledTableScaledValue1" at index 0.
            IList<StringPair> scaledTableParams = new StringPair[50];
            for (int i = 1; i <= 50; i++)
            {
                scaledTableParams[i - 1] = new StringPair(
                    "PM_ScaledVar-ScaledTableVarValue" + i, 
                    "PM_ScaledVar-ScaledTableScaledValue" + i);
            }

            ScaledTableParameters = scaledTableParams;

            // Set the events
            SoftwareOptionsParameter.PropertyChanged += this.OptionsChanged;
        }

        /// <summary>
        /// base.Dispose runs first. The unsubscribe then happens only for an explicit dispose and
        /// only the first time, so a second call does nothing here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposed && disposing)
            {
                SoftwareOptionsParameter.PropertyChanged -= this.OptionsChanged;
                disposed = true;
            }
        }

        protected override void CheckVariableAssignment()
        {
            var checker = new PaidParameterHelper();
            // Device.Options must be an R3408DeviceOptions, or the cast throws
            // InvalidCastException. The check itself is done by PaidParameterHelper on the
            // input-variable parameter.
            checker.CheckVariableAssignment(this.ScaledInputVariableParameter, (R3408DeviceOptions)UipTools.Device.Options);
        }

        protected override void UpdatePointsUnits()
        {
            // Codes are matched as exact strings, and "6" or any unlisted value falls to default
            // with the label "UOM". Convertible cases clear the constant label, hand
            // SetUnitsForPoints the scaled-input unit parameters, and then load them. For code
            // "2", the presentation unit takes PresentationVelocityUnit's device value and the
            // device unit takes that of "VelocityUnit_m/s".
            switch (this.ScaledInputVariableParameter.DisplayValue)
            {
                case "0": // Distance
                case "1": // Level (e)
                    this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                    this.SetUnitsForPoints(this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter, this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter);
                    this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    break;
                case "2": // Level Rate (e)
                    this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                    this.SetUnitsForPoints(this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter, this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter);
                    this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                    this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
                    break;
                case "3": // Echo Amplitude
                    // No conversion for this code: points show the resource string for "STR_mV".
                    this.SetUnitsForPoints(null, null);
                    this.SetDeviceParameterConstantUnitForPoints(ResourceManager.FindString("STR_mV"));
                    break;
                case "4": // Volume
                    this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                    this.SetUnitsForPoints(this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter, this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter);
                    this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    break;
                case "7":
                case "8":
                    this.SetUnitsForPoints(null, null);
                    this.SetDeviceParameterConstantUnitForPoints("%");
                    break;
                case "9": // User Defined
                    this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                    // Only a device-side unit is supplied, taken from the user variable unit. The
                    // scaled-input unit parameters are left unchanged.
                    this.SetUnitsForPoints(this.UserVarUnitParameter.DeviceParameter, null);
                    break;
                case "10": // Temperature
                    this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                    this.SetUnitsForPoints(this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter, this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter);
                    this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                    this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
                    break;
                // Codes 11 and 5 show no unit at all: an empty label and no unit parameters.
                case "11":
                case "5":
                    this.SetUnitsForPoints(null, null);
                    this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                    break;
                default:
                    this.SetUnitsForPoints(null, null);
                    this.SetDeviceParameterConstantUnitForPoints("UOM");
                    break;
            }
        }

        protected override void UpdateSoftwareOptions()
        {
            // The page is disabled exactly when the scaled-variable option is off. The cast has
            // the same precondition as in CheckVariableAssignment.
            IsScaledVariableDisabled = !((R3408DeviceOptions)UipTools.Device.Options).IsOptionScaledVariableEnabled;
        }

        protected override void RefreshCalcMethod()
        {
            // "1" selects button 1. "0" and every other value, including empty text, select button
            // 0.
            switch (this.ScaledCalcMethodParameter.DisplayValue)
            {
                case "0":
                    this.SelectButtonExecute(0);
                    break;
                case "1":
                    this.SelectButtonExecute(1);
                    break;
                default:
                    this.SelectButtonExecute(0);
                    break;
            }
        }

        private void OptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a DisplayValue change re-evaluates the options. Other property notifications,
            // and any event after disposal, are ignored.
            if (!disposed && e.PropertyName == "DisplayValue")
            {
                UpdateSoftwareOptions();
            }
        }
    }
}
