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
    }
}
