/*
 * Builds the single page of the HART verify-level view: five echo parameter triples are named,
 * then passed together with antenna, tank geometry, level, range, primary variable and status-mask
 * settings to a builder whose result becomes the only entry in Pages. The base class owns Pages,
 * StepCount, StepIndex and CurrentPageInternal, and these are set only after the page has been
 * added.
 */
namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using System.Collections.Generic;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Pages;

    /// <summary>
    /// ViewModel for Verify Level
    /// </summary>
    public class VerifyLevelViewModel : VerifyLevelViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the VerifyLevelViewModel class
        /// </summary>
        /// <param name="uipTools">A reference to a UIP toolset</param>
        /// <param name="parentPage">The parent page of this page.</param>
        public VerifyLevelViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // The array has a fixed size of five, so calling Add through the IList would throw
            // NotSupportedException; entries can only be assigned by index.
            IList<EchoParameters> echoParameters = new EchoParameters[5];
            // The loop bound must match the array length: a smaller bound leaves null entries, a
            // larger one throws IndexOutOfRangeException.
            for (int i = 0; i < 5; i++)
            {
                // The index becomes the suffix of each name, so i = 2 gives
                // "PM_VerifyLevelInfo-vlEchoID_2", "PM_VerifyLevelInfo-vlEchoLevel_2" and
                // "PM_VerifyLevelInfo-vlEchoAmpl_2".
                echoParameters[i] = new EchoParameters("PM_VerifyLevelInfo-vlEchoID_" + i.ToString(), "PM_VerifyLevelInfo-vlEchoLevel_" + i.ToString(), "PM_VerifyLevelInfo-vlEchoAmpl_" + i.ToString());
            }

            // Each Set call returns the builder, so the chain can run in any order until Build
            // creates the page.
            this.Pages.Add(new GsVerifyLevelHartViewModelBuilder(this.UipTools, this, true)
                .SetEchoParameters(echoParameters)
                .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.WithPush, new DeviceControlInformationProvider())
                .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status", "PM_Tank-UserLevelOffset")
                .SetLevelRangeParameters("PM_RangeInfo-LevelAtLRV", "PM_RangeInfo-LevelAtURV")
                .SetPrimaryVariableParameter("AoutCtrl-PVAssignment")
                .SetReferenceHeightParameter("PM_Tank-ReferenceHeight")
                .SetStatusMasks(0x10000000u, 0x10u) /* Masks for Measurement Status */
                .SetTankBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
                .SetTankEndShapeParameters("PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
                .SetTankShapeParameters("PM_Tank-TankShape", "PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth")
                .SetTopShapeParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
                .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
                .SetUllageRangeParameters("PM_RangeInfo-UllageAtLRV", "PM_RangeInfo-UllageAtURV")
                .Build());

            // Set up Step Count
            this.StepCount = 1;
            // One step at index zero matches the single page in Pages; Pages[0] below exists only
            // because the Add above has already run.
            this.StepIndex = 0;

            // First Page to see
            this.CurrentPageInternal = this.Pages[0];
        }
    }
}
