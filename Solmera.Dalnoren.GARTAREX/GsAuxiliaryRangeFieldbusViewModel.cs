/*
 * Fieldbus form of the auxiliary range wizard page. It fills the source selector inherited from
 * the base page with ten entries, which do not include code 7. It also registers a host scratch
 * parameter for display only. The page counts as valid only when that parameter's displayed text
 * parses as an unsigned number with bit 0x200 set.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public class GsAuxiliaryRangeFieldbusViewModel : GsAuxiliaryRangeViewModel
    {
        public GsAuxiliaryRangeFieldbusViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            // These entries replace the Items of the selector registered by the base constructor.
            // The base constructor runs first, so the key already exists at this point.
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
                                      new LocalizedEnumeratedParameterEntry(9, "STR_UserDefinedVariablePercent")
                                  };

            ((ValueWithItemsParameterValidation<uint>)Parameters["PM_MeasVars-POR_SourceDV"].ValidationInfo).Items = selectItems;

            // The value is only read for display. CheckValidity reads its displayed text.
            Parameters.AddParameter("CM_HostData-Scratch_49", ParameterHandling.ReadForDisplay);
        }

        

        /// <summary>
        /// If the text does not parse, validity stays false. Worked examples: "512" gives 512 &amp;
        /// 0x200 = 0x200, so true. "513" is also true. "511" and "0" give false, and so do "" or
        /// "-1", because TryParse fails on them.
        /// </summary>
        protected override bool CheckValidity()
        {
            bool useVariableValue = false;

            uint autoSourceFlag;
            if(uint.TryParse(Parameters["CM_HostData-Scratch_49"].DisplayValue, out autoSourceFlag))
            {
                useVariableValue = ((autoSourceFlag & 0x200) == 0x200);
            }

            return useVariableValue;
        }
    }
}
