using System.Globalization;
using System.Linq;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A localized string made by a composite format ("{0} (12)") whose arguments are localized strings:
    /// its <see cref="LocalizedString.Value"/> is the format applied to the arguments' texts.
    /// </summary>
    public class LocalizedStringFormat : LocalizedString
    {
        private readonly LocalizedString[] arguments;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedStringFormat"/> class.
        /// </summary>
        /// <param name="format">The composite format, or a string table key of one.</param>
        /// <param name="arguments">The localized strings put into the format.</param>
        public LocalizedStringFormat(string format, params LocalizedString[] arguments)
            : base(format)
        {
            // The base constructor already ran Lookup while the arguments were still null, so it
            // got the unformatted text; this Translate applies the format.
            this.arguments = arguments ?? new LocalizedString[0];
            this.Translate();
        }

        /// <summary>
        /// Applies the format to the texts of the arguments, translated again.
        /// </summary>
        /// <returns>The text.</returns>
        protected override string Lookup()
        {
            // True only during the base constructor call.
            if (this.arguments == null)
            {
                return base.Lookup();
            }

            foreach (LocalizedString argument in this.arguments.Where(a => a != null))
            {
                // Arguments are translated first so their texts follow the current language too.
                argument.Translate();
            }

            // A null argument gives empty text and keeps its index: "{0} ({1})" with a null and
            // "x" gives " (x)".
            object[] texts = this.arguments.Select(a => (object)(a == null ? string.Empty : a.Value)).ToArray();
            // string.Format throws FormatException if the format names an index past the number of
            // arguments.
            return string.Format(CultureInfo.CurrentCulture, base.Lookup(), texts);
        }
    }
}
