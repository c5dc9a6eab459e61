using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Parsing and file name helpers for strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Parses a double written in the invariant or the current culture.
        /// </summary>
        public static bool TryParseDouble(this string text, out double value)
        {
            // The invariant culture is tried first, so "1.5" is 1.5 under every culture. "1,5"
            // fails the invariant try, because Float allows no thousands separator, and then reads
            // as 1.5 under a culture with a decimal comma. A null text gives false and 0.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// Replaces every character that a file name may not hold (<see cref="Path.GetInvalidFileNameChars"/>)
        /// with the given character, so that a tag or serial number can be part of a file name.
        /// </summary>
        /// <param name="text">The text; null gives an empty string.</param>
        /// <param name="replacement">The character put in place of each forbidden one.</param>
        /// <returns>The text with the forbidden characters replaced.</returns>
        public static string ReplaceForbiddenCharsForFileName(this string text, char replacement)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            char[] forbidden = Path.GetInvalidFileNameChars();
            var result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                // One character replaces one, so the length is kept. The replacement itself is not
                // checked, and the forbidden set depends on the platform.
                result.Append(Array.IndexOf(forbidden, c) >= 0 ? replacement : c);
            }

            return result.ToString();
        }
    }
}
