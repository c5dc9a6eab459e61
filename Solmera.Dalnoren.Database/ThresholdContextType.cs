/*
 * Distinguishes two kinds of threshold context, numbered 0 and 1.
 */
using System.Xml.Serialization;

namespace Solmera.Dalnoren.Database
{
    /// <summary>
    /// ThresholdContextType
    /// </summary>
    public enum ThresholdContextType
    {
        ThresholdContext = 0,
        ThresholdContext2 = 1
    }
}
