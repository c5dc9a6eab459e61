using System;
using System.Globalization;
using System.Linq;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// An enumerated parameter: <see cref="IParameterViewModel.DisplayValue"/> is the number of the entry,
    /// <see cref="DisplayValueText"/> its text from the string table.
    /// </summary>
    public class EnumeratedParameterViewModel : ParameterViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumeratedParameterViewModel"/> class.
        /// </summary>
        /// <param name="parameter">The enumerated parameter.</param>
        /// <param name="handling">How the page treats the parameter.</param>
        public EnumeratedParameterViewModel(IParameter parameter, ParameterHandling handling = ParameterHandling.Normal)
            : base(parameter, handling)
        {
            // The pages take the entries as localized ones (their labels from the string table)
            var items = this.ValidationInfo as ValueWithItemsParameterValidation<uint>;
            // The list is rebuilt only when some non-null entry is not yet localized. A fully
            // localized list is left as the same instance, and null entries are kept as they are.
            if (items?.Items != null && items.Items.Any(entry => entry != null && !(entry is LocalizedEnumeratedParameterEntry)))
            {
                // The whole list is replaced, not its entries, keeping each value, name and order;
                // FindEntryText then reads the label of each entry.
                items.Items = items.Items
                    .Select(entry => entry == null || entry is LocalizedEnumeratedParameterEntry ? entry : new LocalizedEnumeratedParameterEntry(entry.Value, entry.Name))
                    .ToList();
            }

            // This runs after the entries are converted, so the first display text already comes
            // from the localized labels.
            this.RefreshDisplay(true);
        }

        /// <inheritdoc/>
        public override string DisplayValueText
        {
            get
            {
                // The raw number is shown when the validated value is not a uint or has no entry.
                if (this.ValidatedDisplayValue is uint)
                {
                    string text = FindEntryText(this.ValidationInfo, (uint)this.ValidatedDisplayValue);
                    if (text != null)
                    {
                        return text;
                    }
                }

                return this.DisplayValue;
            }
        }

        /// <summary>
        /// Gives the text (from the string table) of the entry of a value, or null if the validation has no
        /// such entry.
        /// </summary>
        /// <param name="validation">The validation of an enumerated parameter.</param>
        /// <param name="value">The value.</param>
        /// <returns>The text, or null.</returns>
        internal static string FindEntryText(IParameterValidation validation, uint value)
        {
            var items = validation as ValueWithItemsParameterValidation<uint>;
            if (items == null || items.Items == null)
            {
                return null;
            }

            // When two entries share a value, the first one wins.
            ParameterValidationEntry<uint> entry = items.Items.FirstOrDefault(item => item != null && item.Value == value);
            if (entry == null)
            {
                return null;
            }

            var localized = entry as LocalizedEnumeratedParameterEntry;
            // Entries that were never converted are looked up by their name in the string table.
            return localized != null ? localized.Label.Value : ResourceManager.FindString(entry.Name);
        }

        /// <inheritdoc/>
        protected override object ToDisplayDomain(object deviceValue)
        {
            // A negative or too large device value makes Convert throw OverflowException rather
            // than wrap.
            return Convert.ToUInt32(deviceValue, CultureInfo.InvariantCulture);
        }

        /// <inheritdoc/>
        protected override object Parse(string text)
        {
            uint value;
            // Only whole numbers in the invariant culture pass, so text like "2.0" or "1,000" is
            // rejected.
            if (string.IsNullOrWhiteSpace(text) || !uint.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                this.SetValidationError("STR_ValidationValueDataTypeIsInvalid", null);
                return null;
            }

            var items = this.ValidationInfo as ValueWithItemsParameterValidation<uint>;
            // A missing or empty entry list accepts any uint; otherwise the value must match an
            // entry.
            if (items != null && items.Items != null && items.Items.Count > 0 && !items.Items.Any(item => item != null && item.Value == value))
            {
                this.SetValidationError("STR_ValidationValueIsOutOfRange", null);
                return null;
            }

            // The error is cleared only on success, so a failed entry's message stays until a
            // valid value is parsed.
            this.ErrorStatus.Validation.ClearInfo();
            return value;
        }
    }
}
