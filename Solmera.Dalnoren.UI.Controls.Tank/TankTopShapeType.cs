using Solmera.Dalnoren.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    /// <summary>
    /// Dish aliases Dome, and Conical has no counterpart among the end shapes.
    /// </summary>
    public enum TankTopShapeType
    {
        Dome = 0,
        Flat = 1,
        Conical = 2,

        /// <summary>
        /// A dished top: same as <see cref="Dome"/>.
        /// </summary>
        Dish = Dome
    }
}
