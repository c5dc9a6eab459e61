using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Solmera.Dalnoren.UI.Converters
{
    /// <summary>
    /// Gives the tag to show for a device from its tag and long tag (values: tag, long tag): the long tag when it is set,
    /// else the tag; trimmed of blanks and of the NUL padding of packed strings.
    /// </summary>
    public class TagContentConverter : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Converts tag and long tag to the tag to show.
        /// </summary>
        /// <param name="values">The tag and (optional) the long tag.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The tag to show; an empty string if neither is set.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A binding with no values shows an empty tag.
            if (values == null || values.Length == 0)
            {
                return string.Empty;
            }

            // The long tag is optional; with a single value, only the tag is used.
            string longTag = values.Length > 1 ? Clean(values[1]) : string.Empty;
            // A long tag that is only blanks or NUL padding counts as unset, and the tag is used
            // instead.
            if (!string.IsNullOrEmpty(longTag))
            {
                return longTag;
            }

            return Clean(values[0]);
        }

        /// <summary>
        /// Not supported: the tag shown cannot be split back.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetTypes">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Nothing.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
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

        private static string Clean(object value)
        {
            var text = value as string;
            // Any non-string value gives an empty string, including the unset value of a binding
            // that has not resolved yet.
            if (text == null || ReferenceEquals(value, System.Windows.DependencyProperty.UnsetValue))
            {
                return string.Empty;
            }

            // Only the ends are trimmed, so NULs inside the text are kept: "AB\0\0" gives "AB".
            return text.Trim('\0', ' ', '\t');
        }
    }
}
