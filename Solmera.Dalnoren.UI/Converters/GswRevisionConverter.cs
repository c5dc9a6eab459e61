using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Solmera.Dalnoren.UI.Converters
{
    /// <summary>
    /// Converts the device's general software (GSW) revision number (DeviceInfo-ApplSWVerNum) to its text "M.NN":
    /// the major revision (the bits above the low byte) in hexadecimal, a point, and the low byte as two hexadecimal
    /// digits; 0x1D0 gives "1.D0", which without the point is the revision naming the device files ("1D0").
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class GswRevisionConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Converts a revision number (number, or its decimal text) to the revision text.
        /// </summary>
        /// <param name="value">The revision number.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The revision text "M.NN"; an empty string if the value is no revision number.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ulong revision;
            if (!TryGetNumber(value, out revision))
            {
                return string.Empty;
            }

            // Example: 0x1D0 (464) gives 464 >> 8 = 1 and 464 & 0xFF = 0xD0, so "1.D0". The major
            // part is not padded, so 0x1A05 gives "1A.05".
            return string.Format(CultureInfo.InvariantCulture, "{0:X}.{1:X2}", revision >> 8, revision & 0xFF);
        }

        /// <summary>
        /// Converts a revision text "M.NN" (or "MNN") back to the revision number.
        /// </summary>
        /// <param name="value">The revision text.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The revision number as uint; null if the text is no revision.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            text = text.Trim();
            string major;
            string minor;
            // With a point, the text is split there. Without one, the last two characters are the
            // minor part: "1D0" gives "1" and "D0". Text of two characters or fewer without a
            // point is rejected.
            int point = text.IndexOf('.');
            if (point >= 0)
            {
                major = text.Substring(0, point);
                minor = text.Substring(point + 1);
            }
            else if (text.Length > 2)
            {
                major = text.Substring(0, text.Length - 2);
                minor = text.Substring(text.Length - 2);
            }
            else
            {
                return null;
            }

            uint majorNumber;
            uint minorNumber;
            // An empty part fails the parse, as in ".D0". A minor part above 0xFF, such as
            // "1.100", is rejected. "1.5" is read as 0x105, the same as "1.05".
            if (!uint.TryParse(major, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out majorNumber)
                || !uint.TryParse(minor, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out minorNumber)
                || minorNumber > 0xFF)
            {
                return null;
            }

            // The shift drops the top byte of a major part above 0xFFFFFF; it does not throw.
            return (majorNumber << 8) | minorNumber;
        }

        /// <summary>
        /// Returns this converter (for use as a markup extension in XAML).
        /// </summary>
        /// <param name="serviceProvider">Not used.</param>
        /// <returns>This converter.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        private static bool TryGetNumber(object value, out ulong number)
        {
            number = 0;
            if (value == null)
            {
                return false;
            }

            var text = value as string;
            if (text != null)
            {
                // String input is read as decimal, not hex, so "464" gives "1.D0". Negative text
                // fails to parse and gives an empty string.
                return ulong.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
            }

            try
            {
                // Negative numbers throw OverflowException here and give an empty string. Objects
                // that are not convertible throw InvalidCastException. A double is rounded, not
                // truncated.
                number = System.Convert.ToUInt64(value, CultureInfo.InvariantCulture);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }
    }
}
