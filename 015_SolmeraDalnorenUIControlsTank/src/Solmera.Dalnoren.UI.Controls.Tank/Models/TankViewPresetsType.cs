using Solmera.Dalnoren.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    public enum TankViewPresetsType
    {
        ConfigureFewer = 0,
        ConfigureMore = 1,
        ConfigureLevelRange = 2,
        ConfigureProduct = 3,
        ShowOnlyTank = 4,
        ShowTankWithVariables = 5,
        VerifyLevel = 6,
        SmartEchoLevel = 7,
        SmartEchoLevelTest = 8,
        PercRangeLevel = 9,

        /// <summary>
        /// The geometry page's first view, before "more options" (same as <see cref="ConfigureFewer"/>).
        /// </summary>
        PipeWidthDepthHeight = ConfigureFewer,

        /// <summary>
        /// The geometry page's view with more options (same as <see cref="ConfigureMore"/>).
        /// </summary>
        Height = ConfigureMore,

        /// <summary>
        /// The verify level page (same as <see cref="VerifyLevel"/>).
        /// </summary>
        ValidateLevelInStillpipe = VerifyLevel,

        /// <summary>
        /// The verify level page at its level offset step (same as <see cref="VerifyLevel"/>).
        /// </summary>
        ValidateLevelOffsetInStillpipe = VerifyLevel
    }
}
