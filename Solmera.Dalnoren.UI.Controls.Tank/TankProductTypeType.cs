/*
 * Tells whether the tank holds a liquid or a solid product, with 0 for liquid and 1 for solid.
 */
using Solmera.Dalnoren.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    public enum TankProductTypeType
    {
        Liquid = 0,
        Solid = 1
    }
}
