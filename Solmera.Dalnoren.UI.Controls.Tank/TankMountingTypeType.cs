using Solmera.Dalnoren.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    /// <summary>
    /// FreeSpace and Pressurized both equal Nozzle, and Pipe and Stilling both equal StillPipe. A
    /// switch may list only one name per value, because two case labels with equal values do not
    /// compile.
    /// </summary>
    public enum TankMountingTypeType
    {
        Nozzle = 0,
        StillPipe = 1,
        Chamber = 2,
        Bracket = 3,

        /// <summary>
        /// Mounted on a nozzle, measuring in the tank's free space (same as <see cref="Nozzle"/>).
        /// </summary>
        FreeSpace = Nozzle,

        /// <summary>
        /// Same as <see cref="StillPipe"/>.
        /// </summary>
        Pipe = StillPipe,

        /// <summary>
        /// Same as <see cref="StillPipe"/>.
        /// </summary>
        Stilling = StillPipe,

        /// <summary>
        /// A bridle (chamber): same as <see cref="Chamber"/>.
        /// </summary>
        Bridal = Chamber,

        /// <summary>
        /// Mounted on the tank (nozzle), neither in a pipe nor in a chamber: same as <see cref="Nozzle"/>.
        /// </summary>
        Pressurized = Nozzle
    }
}
