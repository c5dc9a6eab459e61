using System.Collections.Generic;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// The display mask handler for the GARTAREX
    /// </summary>
    public class R5408DisplayMaskHandler : IAdjustDisplayMask
    {
        /// <summary>
        /// Adjust display masks for parameters (the pages that take an <see cref="IAdjustDisplayMask"/>, e.g. all parameters)
        /// </summary>
        /// <param name="parameters">Device parameters</param>
        void IAdjustDisplayMask.AdjustDisplayMask(IEnumerable<IParameterViewModel> parameters)
        {
            // The explicit interface member forwards to the static method, so callers with no
            // handler instance get the same masks.
            AdjustDisplayMask(parameters);
        }

        /// <summary>
        /// Adjust display masks for parameters
        /// </summary>
        /// <param name="parameters">Device parameters</param>
        public static void AdjustDisplayMask(IEnumerable<IParameterViewModel> parameters)
        {
            // Only the parameter names listed below get a mask. Every other parameter keeps its
            // current mask and is not refreshed.
            foreach (IParameterViewModel parameterViewModel in parameters)
            {
                // Check if we should refresh the display value
                bool refresh = true;

                // Determine the processing and adjustment that needs to be applied
                switch (parameterViewModel.DeviceParameter.Info.Name)
                {
                    case "PM_Echo-ET_CeaseVelocity":
                    case "PM_Echo-EVLV_MovingEchoLim":
                    case "PM_DistCorr-DistTempCorrTbl.Corr0":
                    case "PM_DistCorr-DistTempCorrTbl.Corr1":
                    case "PM_DistCorr-DistTempCorrTbl.Corr2":
                    case "PM_DistCorr-DistTempCorrTbl.Corr3":
                    case "PM_DistCorr-DistTempCorrTbl.Corr4":
                    case "PM_DistCorr-DistTempCorrTbl.Corr5":
                    case "PM_DistCorr-DistTempCorrTbl.Corr6":
                    case "PM_DistCorr-DistTempCorrTbl.Corr7":
                    case "PM_DistCorr-DistTempCorrTbl.Corr8":
                    case "PM_DistCorr-DistTempCorrTbl.Corr9":
                    case "PM_Tracker-EchoDistFiltFactor":
                    case "PM_Sip-SQM_FiltTimeConst":
                        // "F6" asks for six decimal places.
                        parameterViewModel.DisplayMask = "F6";
                        break;
                    case "PM_MeasVarStaticInfo-SigStr_MinSpan":
                    case "PM_MeasVarStaticInfo-PercRange1_MinSpan":
                    case "PM_MeasVarStaticInfo-PercRange2_MinSpan":
                    case "PM_MeasVarStaticInfo-IntTemp_MinSpan":
                        // "F3" asks for three decimal places for these minimum-span values.
                        parameterViewModel.DisplayMask = "F3";
                        break;
                    default:
                        // Unlisted parameters skip the refresh, so only values whose mask changed
                        // are re-read for display.
                        refresh = false;
                        break;
                }

                // Refresh display value
                if (refresh)
                {
                    // Refresh after the mask is set so the shown value uses the new format.
                    parameterViewModel.RefreshValue();
                }
            }
        }
    }
}
