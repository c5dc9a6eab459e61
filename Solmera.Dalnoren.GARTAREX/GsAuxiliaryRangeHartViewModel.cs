/*
 * HART form of the auxiliary range wizard page. It fills the inherited source selector with eleven
 * entries, code 7 included. It also registers four assignment parameters for display only. The
 * page counts as valid when the displayed text of any one of those four parameters is exactly "8".
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public class GsAuxiliaryRangeHartViewModel : GsAuxiliaryRangeViewModel
    {
        public GsAuxiliaryRangeHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            // This list differs from the fieldbus page only in the extra entry for code 7.
            var selectItems = new List<ParameterValidationEntry<uint>>
                                  {
                                      new LocalizedEnumeratedParameterEntry(11, "STR_none"),
                                      new LocalizedEnumeratedParameterEntry(0, "STR_LevelPercent"),
                                      new LocalizedEnumeratedParameterEntry(1, "STR_DistancePercent"),
                                      new LocalizedEnumeratedParameterEntry(4, "STR_VolumePercent"),
                                      new LocalizedEnumeratedParameterEntry(6, "STR_ScaledVariablePercent"),
                                      new LocalizedEnumeratedParameterEntry(10, "STR_ElectronicsTemperaturePercent"),
                                      new LocalizedEnumeratedParameterEntry(5, "STR_SignalQualityPercent"),
                                      new LocalizedEnumeratedParameterEntry(2, "STR_LevelRatePercent"),
                                      new LocalizedEnumeratedParameterEntry(3, "STR_SignalStrengthPercent"),
                                      new LocalizedEnumeratedParameterEntry(7, "STR_PvPercentOfRange"),
                                      new LocalizedEnumeratedParameterEntry(9, "STR_UserDefinedVariablePercent")
                                  };

            ((ValueWithItemsParameterValidation<uint>) Parameters["PM_MeasVars-POR_SourceDV"].ValidationInfo).Items = selectItems;

            // These four parameters are read only for display, as inputs to CheckValidity.
            Parameters.AddParameter("AoutCtrl-PVAssignment", ParameterHandling.ReadForDisplay);
            Parameters.AddParameter("CM_VarMap-V1", ParameterHandling.ReadForDisplay);
            Parameters.AddParameter("CM_VarMap-V2", ParameterHandling.ReadForDisplay);
            Parameters.AddParameter("CM_VarMap-V3", ParameterHandling.ReadForDisplay);
        }

        /// <summary>
        /// The comparison is an ordinal string match that stops at the first hit. For example, PV
        /// "0" and V1 "8" gives true. Text such as "08" or " 8" does not match, and if all four
        /// differ the result is false.
        /// </summary>
        protected override bool CheckValidity()
        {
            return Parameters["AoutCtrl-PVAssignment"].DisplayValue.Equals("8") ||
                   Parameters["CM_VarMap-V1"].DisplayValue.Equals("8") ||
                   Parameters["CM_VarMap-V2"].DisplayValue.Equals("8") ||
                   Parameters["CM_VarMap-V3"].DisplayValue.Equals("8");
        }
    }
}
