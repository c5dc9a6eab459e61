using Solmera.Dalnoren.Framework;
using System;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Handles reading and writing of required variables
    /// in guided setup for verifying level. Available only for HART variants,
    /// HART specific.
    /// </summary>
    public class GsVerifyLevelHartViewModel : GsVerifyLevelViewModel
    {
        /// <summary>
        /// Re-entry guard shared by both refresh methods; an overlapping call returns without
        /// running its callback.
        /// </summary>
        private bool isRefreshing;

        internal GsVerifyLevelHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional) : base(uipTools, parentPage, isOptional)
        {
        }

        /// <summary>
        /// Gets value determining if percent label will be shown at tank indicator control.
        /// </summary>
        public bool IsRangePercentLabelShown
        {
            // The HART page always shows the percent label.
            get { return true; /* always show percent for HART */ }
        }

        /// <summary>
        /// Parameter that provides information for deciding it printed process variable is LEVEL or ULLAGE.
        /// </summary>
        internal IParameterViewModel PrimaryVariableParameter { get; set; }

        /// <summary>
        /// Parameter for lower LEVEL range value.
        /// </summary>
        internal IParameterViewModel LevelLowerRangeParameter { get; set; }
        /// <summary>
        /// Parameter for upper LEVEL range value.
        /// </summary>
        internal IParameterViewModel LevelUpperRangeParameter { get; set; }

        /// <summary>
        /// Parameter for lower ULLAGE range value.
        /// </summary>
        internal IParameterViewModel UllageLowerRangeParameter { get; set; }
        /// <summary>
        /// Parameter for upper ULLAGE range value.
        /// </summary>
        internal IParameterViewModel UllageUpperRangeParameter { get; set; }

        #region PageBase methods

        /// <summary>
        /// Updates the information about actual device level.
        /// Updates the information about detected surface echoes.
        /// </summary>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            if (isRefreshing) { return; }
            isRefreshing = true;
            UipTools.Dialog.Progress.Show();
            try
            {
            // Range values are invalidated on both refresh paths, before the actual-level update
            // and the base refresh.
            InvalidateRangeParameters();
            UpdateActualLevel(true);
            // The cast requires UipTools to be the framework UipTools type. Any other type throws
            // InvalidCastException here, and the finally block still hides the progress dialog.
            if(!((Solmera.Dalnoren.Framework.UipTools)UipTools).Device.Options.IsWriteProtected)
            {
                UpdateEchoesListTask();
            }

            base.RefreshValuesSync(operationCallback);
            }
            finally
            {
            UipTools.Dialog.Progress.Hide();
            isRefreshing = false;
            }
        }

        /// <summary>
        /// Updates the information about detected surface echoes.
        /// </summary>
        protected override void ForceRefreshValuesSync(Action operationCallback)
        {
            if (isRefreshing) { return; }
            isRefreshing = true;
            UipTools.Dialog.Progress.Show();
            try
            {
            InvalidateRangeParameters();
            if (!((Solmera.Dalnoren.Framework.UipTools)UipTools).Device.Options.IsWriteProtected)
            {
                UpdateEchoesListTask();
            }
            base.ForceRefreshValuesSync(operationCallback);
            }
            finally
            {
            UipTools.Dialog.Progress.Hide();
            // Reset in the finally block so that an exception does not leave every later refresh
            // blocked.
            isRefreshing = false;
            }
        }
        #endregion

        /// <summary>
        /// Only a display value that parses to 1 selects ullage; null, unparsable text or any other
        /// number selects level. For example, "1" uses the ullage pair and "0" uses the level pair.
        /// </summary>
        protected override void UpdatePvRangeInfo()
        {
            bool usesUllage = false;
            int valueInt;

            if ((PrimaryVariableParameter.DisplayValue != null) &&
                int.TryParse(PrimaryVariableParameter.DisplayValue, out valueInt) && (valueInt == 1))
            {
                usesUllage = true;
            }

            IsPvDistance = usesUllage;

            double pvRange0 = 0.0;
            double pvRange100 = 0.0;
            
            // select appropriate range parameters to be used
            var rangeLower = LevelLowerRangeParameter;
            var rangeUpper = LevelUpperRangeParameter;
            if(IsPvDistance)
            {
                rangeLower = UllageLowerRangeParameter;
                rangeUpper = UllageUpperRangeParameter;
            }

            // get range values, floats only
            var valObject = rangeLower.ValidatedDisplayValueConverted;
            float lValue, lValue2;
            if (valObject is float)
            {
                lValue = (float)valObject;
                pvRange0 = lValue;
            }
            valObject = rangeUpper.ValidatedDisplayValueConverted;
            if (valObject is float)
            {
                lValue2 = (float)valObject;
                pvRange100 = lValue2;
            }

            Range0 = pvRange0;
            Range100 = pvRange100;
        }

        /// <summary>
        /// All four are invalidated because the pair in use depends on the primary variable, which
        /// can change between refreshes. Each range property must be set before a refresh, or a
        /// NullReferenceException is thrown here.
        /// </summary>
        private void InvalidateRangeParameters()
        {
            LevelLowerRangeParameter.DeviceParameter.Value.Invalidate();
            LevelUpperRangeParameter.DeviceParameter.Value.Invalidate();
            UllageLowerRangeParameter.DeviceParameter.Value.Invalidate();
            UllageUpperRangeParameter.DeviceParameter.Value.Invalidate();
        }
    }
}
