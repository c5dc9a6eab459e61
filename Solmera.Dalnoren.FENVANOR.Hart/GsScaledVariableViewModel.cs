/*
 * View model for the guided setup page that maps an input variable to a scaled output through a
 * table of up to 50 value pairs. The constructor registers the device parameters, some as
 * read-only, and binds the base class's named parameter properties to them. It then builds the
 * names of the 50 table rows and subscribes to changes of the software options parameter. The base
 * class calls the overrides here: unit handling is chosen by the selected input variable, and the
 * calculation method is forced to a fixed value. CheckValidity and CanMoveToNextPage answer
 * whether the scaled variable may be used and whether the page may be left. Dispose removes the
 * subscription.
 */
namespace Solmera.Dalnoren.FENVANOR.Hart
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Pages;

    /// <summary>
    /// The view model for the GS scaled variable page.
    /// </summary>
    public class GsScaledVariableViewModel : LevelSetupScaledVariableViewModelBase
    {
        /// <summary>
        /// Determines whether this instance is disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="GsScaledVariableViewModel" /> class.
        /// </summary>
        /// <param name="uipTools">The uip tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public GsScaledVariableViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // The PV assignment and the three variable map slots are only read, by CheckValidity,
            // to see whether any of them carries the scaled variable.
            this.Parameters.AddParameter("AoutCtrl-PVAssignment", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_VarMap-V1", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_VarMap-V2", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("CM_VarMap-V3", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.ReadOnly);
            // These parameters are registered without a handling argument, unlike the read-only
            // ones around them.
            this.Parameters.AddParameter("PM_ScaledVar-CalcMethod");
            this.Parameters.AddParameter("CM_Display-ScaledVarName");
            this.Parameters.AddParameter("CM_Display-ScaledVarUnit");
            this.Parameters.AddParameter("PM_ScaledVar-NumberOfScaledValues");
            this.Parameters.AddParameter("PM_ScaledVar-InputVariable");
            this.Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.ReadOnly);
            this.Parameters.AddParameter("ScaledTableStatusLocal", ParameterHandling.ReadOnly);

            // The indexer lookups depend on the AddParameter calls above having registered each
            // name first.
            this.SoftwareOptionsParameter = this.Parameters["DeviceInfo-SwFuncActive"];
            this.ScaledCalcMethodParameter = this.Parameters["PM_ScaledVar-CalcMethod"];
            this.ScaledVarNameParameter = this.Parameters["CM_Display-ScaledVarName"];
            this.ScaledVarUnitParameter = this.Parameters["CM_Display-ScaledVarUnit"];
            this.NumberOfScaledValuesParameter = this.Parameters["PM_ScaledVar-NumberOfScaledValues"];
            this.ScaledInputVariableParameter = this.Parameters["PM_ScaledVar-InputVariable"];
            // Called once ScaledInputVariableParameter is bound, but before UserVarUnitParameter
            // and ScaledTableStatusParameter are assigned.
            this.UpdateUserDefinedInputEntry();
            this.UserVarUnitParameter = this.Parameters["CM_Display-UserVarUnit"];
            this.ScaledTableStatusParameter = this.Parameters["ScaledTableStatusLocal"];

            // The array gives a fixed-size list of 50 row name pairs; device names run from 1 to
            // 50, so for example i = 1 fills slot 0 with ScaledTableVarValue1 and
            // ScaledTableScaledValue1.
            IList<StringPair> scaledTableParametersList = new StringPair[50];
            for (int i = 1; i <= 50; i++)
            {
                scaledTableParametersList[i - 1] = new StringPair("PM_ScaledVar-ScaledTableVarValue" + i.ToString(), "PM_ScaledVar-ScaledTableScaledValue" + i.ToString());
            }

            this.ScaledTableParameters = scaledTableParametersList;

            // Paired with the removal in Dispose; without it the options parameter would keep
            // calling into this instance after disposal.
            this.SoftwareOptionsParameter.PropertyChanged += this.OptionsChanged;
        }

        /// <summary>
        /// Checks the validity.
        /// </summary>
        /// <returns>A boolean indicating whether the parameters are correct.</returns>
        public bool CheckValidity()
        {
            // Code "6" is the scaled variable entry in the PV assignment list; a match in any one
            // of the four slots counts as assigned.
            bool isScaledVarAssigned = this.Parameters["AoutCtrl-PVAssignment"].DisplayValue.Equals("6")
                || this.Parameters["CM_VarMap-V1"].DisplayValue.Equals("6")
                || this.Parameters["CM_VarMap-V2"].DisplayValue.Equals("6")
                || this.Parameters["CM_VarMap-V3"].DisplayValue.Equals("6");

            // Traced through to the return: the result is true only when the scaled variable is
            // assigned and the ScaledVariable option is enabled, unless the calculation method is
            // "0" while the device is write-protected, which forces false. For example, assigned,
            // option enabled, method "1" gives true; the same with method "0" and write protection
            // gives false.
            bool isScaledVariableLicensed = !((R3408DeviceOptions)this.UipTools.Device.Options).IsOptionScaledVariableEnabled;

            if (this.ScaledCalcMethodParameter.DisplayValue.Equals("0") && this.UipTools.Device.Options.IsWriteProtected)
            {
                isScaledVariableLicensed = true;
            }

            return isScaledVarAssigned && !isScaledVariableLicensed;
        }

        /// <summary>
        /// Checks if we're will be able to move to the next page.
        /// </summary>
        /// <returns>Returns a boolean indicating whether we can move to the next page.</returns>
        public bool CanMoveToNextPage()
        {
            // Uses |= rather than returning early, so every point is visited; only OutOfRangeHigh
            // blocks, and other error statuses are not checked here.
            bool hasPointErrors = false;
            foreach (var velPoint in this.PointParameters.Parameters)
            {
                hasPointErrors |= (velPoint.Value.DeviceParameter.Value.ErrorStatus == ParameterErrorStatus.OutOfRangeHigh);
            }

            // Besides point errors, the page also stays put while communication is busy or when a
            // validation or status read error is flagged.
            return !hasPointErrors && !this.IsCommunicationBusy && !this.HasValidationError && !this.HasStatusErrorRead;
        }

        /// <summary>
        /// Checks the variable assignment.
        /// </summary>
        protected override void CheckVariableAssignment()
        {
            // A new helper is made on each call. The options are cast to R3408DeviceOptions first,
            // so any other options type throws InvalidCastException.
            PaidParameterHelper paidParameterHelper = new PaidParameterHelper();
            paidParameterHelper.CheckVariableAssignment(this.ScaledInputVariableParameter, (IFieldDeviceOptions)(R3408DeviceOptions)this.UipTools.Device.Options);
        }

        /// <summary>
        /// Updates the points' units according to ScaledInputVariableParameter.Value.
        /// </summary>
        protected override void UpdatePointsUnits()
        {
            // Cases either link the points to unit parameters (constant unit text cleared first)
            // or unlink them and show fixed unit text instead; matching is on the string display
            // value.
            switch (this.ScaledInputVariableParameter.DisplayValue)
            {
                case "0":
                case "1":   // Level or Ullage
                    {
                        // Level and Ullage share length units: presentation follows the chosen
                        // presentation length unit, while the device side is set from the
                        // LengthUnit_m parameter.
                        this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                        this.SetUnitsForPoints(this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter, this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter);

                        this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                        this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);

                        break;
                    }

                // Same pattern as length, using the presentation velocity unit and the
                // VelocityUnit_m/s parameter.
                case "2":   // Velocity
                    {
                        this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                        this.SetUnitsForPoints(this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter, this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter);

                        this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                        this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);

                        break;
                    }

                // No unit conversion; the points just show the localized millivolt label.
                case "3":
                    {
                        this.SetUnitsForPoints(null, null);
                        this.SetDeviceParameterConstantUnitForPoints(ResourceManager.FindString("STR_mV"));

                        break;
                    }

                // Same pattern as length, using the presentation volume unit and the VolumeUnit_m3
                // parameter.
                case "4":   // Volume
                    {
                        this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                        this.SetUnitsForPoints(this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter, this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter);

                        this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                        this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);

                        break;
                    }

                // Codes 7 and 8 show a fixed percent sign with no unit conversion.
                case "7":
                case "8":
                    {
                        this.SetUnitsForPoints(null, null);
                        this.SetDeviceParameterConstantUnitForPoints("%");

                        break;
                    }

                // Only the device unit is linked, to the user-defined unit, with no presentation
                // unit; the scaled input unit parameters are left unchanged.
                case "9":   // User-defined
                    {
                        this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                        this.SetUnitsForPoints(this.UserVarUnitParameter.DeviceParameter, null);

                        break;
                    }

                // Same pattern as length, using the presentation temperature unit and the
                // TemperatureUnit_C parameter.
                case "10":  // Temperature
                    {
                        this.SetDeviceParameterConstantUnitForPoints(string.Empty);
                        this.SetUnitsForPoints(this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter, this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter);

                        this.UnitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                        this.UnitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.UnitParameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);

                        break;
                    }

                // Codes 11 and 5 show no unit at all.
                case "11":
                case "5":
                    {
                        this.SetUnitsForPoints(null, null);
                        this.SetDeviceParameterConstantUnitForPoints(string.Empty);

                        break;
                    }

                // Any other value, including an empty one, shows the literal text "UOM".
                default:
                    {
                        this.SetUnitsForPoints(null, null);
                        this.SetDeviceParameterConstantUnitForPoints("UOM");

                        break;
                    }
            }
        }

        /// <summary>
        /// Updates the software options.
        /// </summary>
        protected override void UpdateSoftwareOptions()
        {
        }

        /// <summary>
        /// Refreshes the calculation method.
        /// </summary>
        protected override void RefreshCalcMethod()
        {
            // Sets "1" on every refresh, whatever the current method is.
            this.ScaledCalcMethodParameter.DisplayValue = "1";
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The base runs on every call. The unsubscribe happens once, and only when disposing
            // is true; a call with false leaves disposed unset, so a later Dispose(true) still
            // unsubscribes.
            base.Dispose(disposing);
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.SoftwareOptionsParameter.PropertyChanged -= this.OptionsChanged;
                    this.disposed = true;
                }
            }
        }

        /// <summary>
        /// Checks the software options.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Lock the points when write protected.
            if (e.PropertyName.Equals("IsWriteProtected") && this.Points != null && this.Points.Count > 0)
            {
                // The flag is read from the device options, not from the sender. It is then
                // applied to both the input and output value of every point.
                bool isWriteProtected = this.UipTools.Device.Options.IsWriteProtected;
                foreach (FloatParameterPair point in this.Points)
                {
                    point.InputValue.DeviceParameter.Access.IsWriteProtected = isWriteProtected;
                    point.OutputValue.DeviceParameter.Access.IsWriteProtected = isWriteProtected;
                }
            }
        }
    }
}
