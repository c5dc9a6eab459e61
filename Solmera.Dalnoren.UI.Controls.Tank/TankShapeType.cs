using Solmera.Dalnoren.Framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    /// <summary>
    /// Every name except None repeats one of the base values 0 to 4. Converting a value back to a
    /// name may therefore give any alias, so compare values rather than names.
    /// </summary>
    public enum TankShapeType
    {
        /// <summary>
        /// None is -1, outside the 0 to 4 range, so code that uses the value as an index must check
        /// for it first.
        /// </summary>
        VerticalCylinder = 0,
        HorizontalCylinder = 1,
        SphericalTank = 2,
        CubicalTank = 3,
        Other = 4,

        /// <summary>
        /// No tank shape known (the tank shape parameter holds no number).
        /// </summary>
        None = -1,

        /// <summary>
        /// Same as <see cref="VerticalCylinder"/>.
        /// </summary>
        VerticalCylindric = VerticalCylinder,

        /// <summary>
        /// Same as <see cref="HorizontalCylinder"/>.
        /// </summary>
        HorizontalCylindric = HorizontalCylinder,

        /// <summary>
        /// A horizontal cylinder, the shape with end shapes (same as <see cref="HorizontalCylinder"/>).
        /// </summary>
        Horizontal = HorizontalCylinder,

        /// <summary>
        /// Same as <see cref="SphericalTank"/>.
        /// </summary>
        Spherical = SphericalTank,

        /// <summary>
        /// Same as <see cref="CubicalTank"/>.
        /// </summary>
        Cubical = CubicalTank,

        /// <summary>
        /// An upright tank of constant cross-section with top and bottom shapes: a vertical cylinder (same as <see cref="VerticalCylinder"/>).
        /// </summary>
        Constant = VerticalCylinder,

        /// <summary>
        /// A cubical tank, whose bottom may be pyramidal (same as <see cref="CubicalTank"/>).
        /// </summary>
        Pyramidal = CubicalTank,

        // Names used by the GARTAREX converters.

        /// <summary>
        /// A vertical cylinder, the shape with a top and a bottom shape (same as <see cref="VerticalCylinder"/>).
        /// </summary>
        Cylindrical = VerticalCylinder,

        /// <summary>
        /// A horizontal cylinder, the shape with end shapes (same as <see cref="HorizontalCylinder"/>).
        /// </summary>
        Pipe = HorizontalCylinder,

        /// <summary>
        /// A cubical tank, the shape with a bottom shape of its own (same as <see cref="CubicalTank"/>).
        /// </summary>
        Converging = CubicalTank,

        /// <summary>
        /// A shape without top, bottom or end shapes (same as <see cref="Other"/>).
        /// </summary>
        Cone = Other
    }
}
