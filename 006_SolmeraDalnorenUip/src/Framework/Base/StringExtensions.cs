using System.Globalization;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Parsing helpers for strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Parses a double written in the invariant or the current culture.
        /// </summary>
        public static bool TryParseDouble(this string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }
    }
}
