/*
 * Gives twelve keys for tank dimensions and level values, numbered 0 through 11 with no gaps.
 */
using Solmera.Dalnoren.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    /// <summary>
    /// It has no access modifier, so only its own assembly can use it.
    /// </summary>
    enum TankDataKeys
    {
        Width = 0,
        Height = 1,
        ReferenceHeight = 2,
        TopShapeHeight = 3,
        BottomShapeHeight = 4,
        EndShapeWidth = 5,
        BottomOffset = 6,
        Level = 7,
        AdjustedLevel = 8,
        PercRangeLevel = 9,
        Range0 = 10,
        Range100 = 11,
    }
}
