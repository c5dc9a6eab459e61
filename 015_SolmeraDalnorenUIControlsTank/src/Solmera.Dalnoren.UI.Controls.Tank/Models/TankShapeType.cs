using Solmera.Dalnoren.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    public enum TankShapeType
    {
        VerticalCylinder = 0,
        HorizontalCylinder = 1,
        SphericalTank = 2,
        CubicalTank = 3,
        Other = 4,
    }
}
