/*
 * Sets fixed display masks on chosen device parameters, matched by exact name, and refreshes each
 * one it changed.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR
{
    public class R3408DisplayMaskHandler : IAdjustDisplayMask
    {
        public void AdjustDisplayMask(IEnumerable<IParameterViewModel> parameters)
        {
            foreach (var parameter in parameters)
            {
                // Assumed true and cleared only in the default branch, so only parameters that
                // just got a mask are refreshed. For example, "PM_Sip-SQM_FiltTimeConst" gets "F6"
                // and a refresh, while any unlisted name keeps its mask and is not refreshed.
                var refreshNeeded = true;

                // The match is an exact, case-sensitive string comparison on the device parameter
                // name, so a name that differs only in case falls to default.
                switch (parameter.DeviceParameter.Info.Name)
                {
                    // Set all these to F6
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
                        parameter.DisplayMask = "F6";
                        break;

                    // Set all these to F3
                    case "PM_MeasVarStaticInfo-SigStr_MinSpan":
                    case "PM_MeasVarStaticInfo-PercRange1_MinSpan":
                    case "PM_MeasVarStaticInfo-PercRange2_MinSpan":
                    case "PM_MeasVarStaticInfo-IntTemp_MinSpan":
                        parameter.DisplayMask = "F3";
                        break;

                    default:
                        refreshNeeded = false;
                        break;
                }

                if (refreshNeeded)
                {
                    // Runs after the mask assignment, so the refresh sees the new mask.
                    parameter.RefreshValue();
                }
            }
        }
    }
}
