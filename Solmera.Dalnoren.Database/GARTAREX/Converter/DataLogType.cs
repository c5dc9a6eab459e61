/*
 * Names the kinds of device log a storage holds. For reading a data log, it also names where the
 * cursor lies against the requested range and which way records are read. Unknown is value 0 in
 * both internal enums.
 */
using System;
using System.Xml.Serialization;

namespace Solmera.Dalnoren.Database.GARTAREX.Converter
{
    /// <summary>
    /// DataLogType
    /// </summary>
    public enum DataLogType
    {
        ShortTerm,
        LongTerm,
        AlertLog,
        LiveEcho
    }
}

namespace Solmera.Dalnoren.Database.GARTAREX
{
    /// <summary>
    /// DataLogCursorPosition
    /// </summary>
    internal enum DataLogCursorPosition
    {
        Unknown,
        AboveRange,
        BelowRange,
        InsideRange
    }

    /// <summary>
    /// DataLogReadDirection
    /// </summary>
    internal enum DataLogReadDirection
    {
        Unknown,
        Backward,
        Forward
    }
}
