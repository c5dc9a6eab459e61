/*
 * Verify-level page with one sub-page, built from five echo parameter sets plus the level, tank
 * shape, range and primary variable parameters named below. It reports a single step at index 0
 * and opens on that sub-page.
 */
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    public class VerifyLevelViewModel : VerifyLevelViewModelBase
    {
        public VerifyLevelViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Five echo sets, indices 0 to 4. Set i names the ID, level and amplitude parameters
            // ending in _i; for i = 2 the level parameter is PM_VerifyLevelInfo-vlEchoLevel_2.
            var echoParameters = new EchoParameters[5];

            for (int i = 0; i < 5; i++)
            {
                echoParameters[i] = new EchoParameters(
                    "PM_VerifyLevelInfo-vlEchoID_" + i,
                    "PM_VerifyLevelInfo-vlEchoLevel_" + i,
                    "PM_VerifyLevelInfo-vlEchoAmpl_" + i
                    );
            }

            // The antenna gets null as its second parameter, as in DeviceInformationViewModel, and
            // the status masks are passed as the two literal values 0x10000000 and 0x00000010.
            Pages.Add(new GsVerifyLevelHartViewModelBuilder(UipTools, this, true)
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.RotatedLm, new DeviceControlInformationProvider())
                .SetEchoParameters(echoParameters)
                .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status", "PM_Tank-UserLevelOffset")
                .SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
                .SetReferenceHeightParameter("PM_Tank-ReferenceHeight")
                .SetStatusMasks(0x10000000, 0x00000010)
                .SetTankBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
                .SetTankEndShapeParameters("PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
                .SetTankShapeParameters("PM_Tank-TankShape", "PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth")
                .SetTopShapeParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
                .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
                .SetAntennaParameters("PM_Tank-AntennaType", null)
                .SetUllageRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
                .SetPrimaryVariableParameter("AoutCtrl-PVAssignment")
                .Build());

            // One step at index 0, matching the single sub-page added above.
            StepCount = 1;
            StepIndex = 0;

            CurrentPageInternal = Pages[0];
        }
    }
}
