namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    using System.Collections.Generic;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Pages;

    /// <summary>
    /// ViewModel for Verify Level of the Fieldbus device
    /// </summary>
    public class VerifyLevelViewModel : Solmera.Dalnoren.GARTAREX.VerifyLevelViewModel
    {
        /// <summary>
        /// Initializes a new instance of the VerifyLevelViewModel class
        /// </summary>
        /// <param name="uipTools">A reference to a UIP toolset</param>
        /// <param name="parentPage">The parent page of this page.</param>
        public VerifyLevelViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Five echoes, indexed 0 to 4. The array has a fixed size, so the loop bound must stay
            // equal to its length.
            IList<EchoParameters> echoParameters = new EchoParameters[5];
            for (int i = 0; i < 5; i++)
            {
                // Echo i reads the parameters with suffix _i. For example, i = 2 gives
                // PM_VerifyLevelInfo-vlEchoID_2, PM_VerifyLevelInfo-vlEchoLevel_2 and
                // PM_VerifyLevelInfo-vlEchoAmpl_2.
                echoParameters[i] = new EchoParameters($"PM_VerifyLevelInfo-vlEchoID_{i}", $"PM_VerifyLevelInfo-vlEchoLevel_{i}", $"PM_VerifyLevelInfo-vlEchoAmpl_{i}");
            }

            // This is the only page this constructor adds, and it has this view model as its
            // parent.
            this.Pages.Add(new GsVerifyLevelFieldbusViewModelBuilder(this.UipTools, this, true)
                .SetEchoParameters(echoParameters)
                .SetAntennaParameters("PM_Tank-AntennaType", "PM_Tank-AntennaExtensionLength")
                .SetDeviceControlInformation(DeviceControlTransmitterHeadType.Fieldbus, new DeviceControlInformationProvider())
                .SetLevelParameters("CM_DvValues-Level_Value", "CM_DvValues-Level_Status", "PM_Tank-UserLevelOffset")
                .SetReferenceHeightParameter("PM_Tank-ReferenceHeight")
                .SetStatusMasks(0x10000000u, 0x10u) /* Masks for Measurement Status */
                .SetTankBottomParameters("PM_Tank-BottomOffset", "PM_Tank-TankBottomShape", "PM_Tank-BottomShapeHeight")
                .SetTankEndShapeParameters("PM_Tank-TankEndShape", "PM_Tank-EndShapeLength")
                .SetTankShapeParameters("PM_Tank-TankShape", "PM_Tank-TankShapeHeight", "PM_Tank-TankShapeWidth")
                .SetTopShapeParameters("PM_Tank-TankTopShape", "PM_Tank-TopShapeHeight")
                .SetTypeParameters("PM_Tank-MountingType", "PM_Tank-ProductType")
                .Build());

            // Set up Step Count
            this.StepCount = 1;
            // A single step at index 0, matching the single page added above.
            this.StepIndex = 0;

            // First Page to see
            this.CurrentPageInternal = this.Pages[0];
        }
    }
}
