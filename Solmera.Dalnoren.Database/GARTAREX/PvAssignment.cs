/*
 * Names what the primary variable stands for, and the classes a tracked echo peak can have. The
 * classes have explicit numbers that match a peak's numeric Class.
 */
using System.Xml.Serialization;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    /// <summary>
    /// PVAssignment
    /// </summary>
    public enum PvAssignment
    {
        /// <summary>
        /// DatabaseManager maps a device PV assignment of 0 to Level and 1 to Distance. A missing
        /// or other value becomes Unknown.
        /// </summary>
        Level,
        Distance,
        Unknown
    }

    /// <summary>
    /// PeakClassification
    /// </summary>
    public enum PeakClassification
    {
        Unknown = 0,
        Irrelevant = 1,
        Surface = 2,
        FalseEcho = 3,
        DoubleBounce = 4,
        SecondarySurface = 5,
        TankBottomEcho = 6,
        BeamBelowSurface = 7,
        BeamAboveSurface = 8,
        LpgPin = 9,
    }
}
