/*
 * Tells whether an alert change left the alert cleared (0) or set (1).
 */
using System.Xml.Serialization;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    /// <summary>
    /// AlertChangeDirection
    /// </summary>
    public enum AlertChangeDirection
    {
        Cleared,
        Set,
    }
}
