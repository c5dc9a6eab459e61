/*
 * Drives the scaled variable setup page. The constructor registers the parameters the base class
 * works with, hands them to its properties, and builds a table of 50 pairs of point parameter
 * names. CheckValidity decides whether the page is shown, from a predicate the caller supplies
 * plus the device's scaled variable option. CanMoveToNextPage blocks on out-of-range points, busy
 * communication and errors. UpdatePointsUnits picks the unit handling of the points from the input
 * variable's display value. A handler on the software options parameter copies the device's write
 * protection to the point parameters, and Dispose removes it.
 */
namespace Solmera.Dalnoren.GARTAREX.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Pages;

    /// <summary>
    /// Scaled Variable Page
    /// </summary>
    public class GsScaledVariableViewModel : LevelSetupScaledVariableViewModelBase
    {
        /// <summary>
        /// Predicate from the caller, run on this page's parameter cache in CheckValidity.
        /// </summary>
        private readonly Func<ParameterCache, bool> isGswPage;

        /// <summary>
        /// Makes sure the handler on the software options parameter is removed only once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the GsScaledVariableViewModel class
        /// </summary>
        /// <param name="uipTools">A reference to a UIP toolset</param>
        /// <param name="parentPage">Parent Page Instance.</param>
        /// <param name="isGswPage">Checks, on the page's parameters, if the scaled variable is shown.</param>
        /// <param name="gswParameters">The parameters the check reads.</param>
        public GsScaledVariableViewModel(UipUiTools uipTools, IPage parentPage, Func<ParameterCache, bool> isGswPage, params string[] gswParameters)
            : base(uipTools, parentPage)
        {
            // The parameters the predicate reads are added as read-only, so they are in the cache
            // when CheckValidity runs.
            this.isGswPage = isGswPage;
            foreach (string gswParameter in gswParameters)
            {
                base.Parameters.AddParameter(gswParameter, ParameterHandling.Read);
            }

            // The first eight parameters added here are fetched back by name on the following
            // lines, so the two lists must keep the same names.
            base.Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.Read);
            base.Parameters.AddParameter("PM_ScaledVar-CalcMethod");
            base.Parameters.AddParameter("CM_Display-ScaledVarName");
            base.Parameters.AddParameter("CM_Display-ScaledVarUnit");
            base.Parameters.AddParameter("PM_ScaledVar-NumberOfScaledValues");
            base.Parameters.AddParameter("PM_ScaledVar-InputVariable");
            base.Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.Read);
            base.Parameters.AddParameter("ScaledTableStatusLocal", ParameterHandling.Read);

            // Initialize Parameters
            base.SoftwareOptionsParameter = base.Parameters["DeviceInfo-SwFuncActive"];

            base.ScaledCalcMethodParameter = base.Parameters["PM_ScaledVar-CalcMethod"];
            base.ScaledVarNameParameter = base.Parameters["CM_Display-ScaledVarName"];
            base.ScaledVarUnitParameter = base.Parameters["CM_Display-ScaledVarUnit"];
            base.NumberOfScaledValuesParameter = base.Parameters["PM_ScaledVar-NumberOfScaledValues"];
            base.ScaledInputVariableParameter = base.Parameters["PM_ScaledVar-InputVariable"];
            // Runs once the input variable parameter is assigned, and before the user unit and
            // table status parameters are.
            this.UpdateUserDefinedInputEntry();

            base.UserVarUnitParameter = base.Parameters["CM_Display-UserVarUnit"];
            base.ScaledTableStatusParameter = base.Parameters["ScaledTableStatusLocal"];

            // The table rows are numbered 1 to 50: entry 0 pairs ScaledTableVarValue1 with
            // ScaledTableScaledValue1, and entry 49 pairs the names ending in 50.
            IList<StringPair> table = new StringPair[50];
            for (int i = 1; i <= 50; i++)
            {
                table[i - 1] = new StringPair("PM_ScaledVar-ScaledTableVarValue" + i.ToString(), "PM_ScaledVar-ScaledTableScaledValue" + i.ToString());
            }

            base.ScaledTableParameters = table;

            // Subscribes to the software options parameter's property changes. Dispose removes
            // this handler.
            this.SoftwareOptionsParameter.PropertyChanged += this.OptionsChanged;
        }

        /// <summary>
        /// Checks if the page is visible.
        /// </summary>
        /// <returns>True, if the page is visible.</returns>
        public bool CheckValidity()
        {
            // The page is shown only when both this predicate and the software option allow it.
            bool isGswPage = this.isGswPage(base.Parameters);

            // This throws if the device options are not R5408DeviceOptions.
            bool isScaledVariablesPossible = ((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionScaledVariableEnabled;

            // Check if all Parameter are write protected
            if (this.ScaledCalcMethodParameter.DisplayValue.Equals("0") && this.UipTools.Device.Options.IsWriteProtected)
            {
                // For example, with the calculation method at "0" on a write-protected device, the
                // page is hidden even if the scaled variable option is enabled.
                isScaledVariablesPossible = false;
            }

            return isGswPage && isScaledVariablesPossible;
        }

        /// <summary>
        /// Checks that no point is out of range and that the page is not busy or in error
        /// </summary>
        /// <returns>True to indicate the page can move forward</returns>
        public bool CanMoveToNextPage()
        {
            // One out-of-range point is enough to block, so the loop stops at the first one.
            bool hasInputError = false;

            foreach (var point in this.PointParameters.Parameters)
            {
                if (point.Value.DeviceParameter.Value.ErrorStatus == ParameterErrorStatus.IsOutOfRange)
                {
                    hasInputError = true;
                    break;
                }
            }

            // All four conditions must hold: no out-of-range point, no communication in progress,
            // no validation error and no status read error.
            return !hasInputError && !this.IsCommunicationBusy && !this.HasValidationError && !this.HasStatusErrorRead;
        }

        /// <summary>
        /// Check if the scaled variable must be user defined
        /// </summary>
        protected override void CheckVariableAssignment()
        {
            // Passes the input variable parameter and the device options to PaidParameterHelper,
            // which does the check.
            new PaidParameterHelper().CheckVariableAssignment(this.ScaledInputVariableParameter, (IFieldDeviceOptions)((R5408DeviceOptions)this.UipTools.Device.Options));
        }

        /// <summary>
        /// Update the name of user defined input variable
        /// </summary>
        protected override void UpdatePointsUnits()
        {
            // The display value selects the unit handling. The unit-bearing inputs bind the points
            // to the device and presentation scaled input units. The other inputs clear those
            // units and set a fixed text.
            switch (this.ScaledInputVariableParameter.DisplayValue)
            {
                // Level
                case "0":
                // For a level input ("0" or "1"), the presentation unit follows the presentation
                // length unit, and the device unit is set from the LengthUnit_m parameter.
                case "1":
                    this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                    this.SetUnitsForPoints(this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter, this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter);

                    this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                    this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                    break;

                // Velocity
                case "2":
                    this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                    this.SetUnitsForPoints(this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter, this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter);

                    this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                    this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
                    break;
                // Electronic Temperature
                case "3":
                    // Here the unit parameters are cleared, and the points show the string looked
                    // up under STR_mV.
                    this.SetUnitsForPoints(null, null);
                    this.SetDeviceParameterConstantUnitForPoints(ResourceManager.FindString("STR_mV"));
                    break;
                // Volume
                case "4":
                    this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                    this.SetUnitsForPoints(this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter, this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter);

                    this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                    this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                    break;
                // Relative Signal Amplitude, Noise Margin
                case "7":
                case "8":
                    // Both of these inputs show "%" and no unit parameters.
                    this.SetUnitsForPoints(null, null);
                    this.SetDeviceParameterConstantUnitForPoints("%");
                    break;
                // User-Defined
                case "9":
                    this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                    // A user-defined input takes its device unit from the user variable unit
                    // parameter and has no presentation unit.
                    this.SetUnitsForPoints(this.UserVarUnitParameter.DeviceParameter, null);
                    break;
                // Temperature
                case "10":
                    this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                    this.SetUnitsForPoints(this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter, this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter);

                    this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                    this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
                    break;
                // Highest Trace Amplitude, Lowest Trace Amplitude
                case "11":
                // Inputs "11" and "5" show no unit text at all.
                case "5":
                    this.SetUnitsForPoints(null, null);
                    this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                    break;
                default:
                    // Any other display value, including one not listed here, shows the text
                    // "UOM".
                    this.SetUnitsForPoints(null, null);
                    this.SetDeviceParameterConstantUnitForPoints("UOM");
                    break;
            }
        }

        /// <summary>
        /// Override Method
        /// </summary>
        protected override void UpdateSoftwareOptions()
        {
        }

        /// <summary>
        /// Override Method
        /// </summary>
        protected override void RefreshCalcMethod()
        {
            // Sets the calculation method's display value to "1" each time, whatever its current
            // value.
            this.ScaledCalcMethodParameter.DisplayValue = "1";
        }

        /// <summary>
        /// Clean Up Function which could be used by the UI automatically
        /// </summary>
        /// <param name="disposing">A value indicating if is in the dispose phase</param>
        protected override void Dispose(bool disposing)
        {
            // The base cleanup runs before this class removes its handler.
            base.Dispose(disposing);

            // The handler is removed only on an explicit dispose, and only on the first call.
            if (!this.disposed && disposing)
            {
                this.SoftwareOptionsParameter.PropertyChanged -= this.OptionsChanged;
                this.disposed = true;
            }
        }

        /// <summary>
        /// Reacts only to a change named IsWriteProtected. It copies the device options' write
        /// protection to the input and output parameter of every point.
        /// </summary>
        private void OptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsWriteProtected"))
            {
                // Before any points exist, there is nothing to update.
                if (this.Points != null && this.Points.Count > 0)
                {
                    // Both values of each point take the same protection as the whole device.
                    bool isInputWriteProtected = this.UipTools.Device.Options.IsWriteProtected;

                    foreach (FloatParameterPair point in this.Points)
                    {
                        point.InputValue.DeviceParameter.Access.IsWriteProtected = isInputWriteProtected;
                        point.OutputValue.DeviceParameter.Access.IsWriteProtected = isInputWriteProtected;
                    }
                }
            }
        }
    }
}
