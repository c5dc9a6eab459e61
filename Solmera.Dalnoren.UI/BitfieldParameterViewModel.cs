using System;
using System.Collections.Generic;
using System.Globalization;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A bit field parameter: <see cref="IParameterViewModel.DisplayValue"/> is the number,
    /// <see cref="DisplayValueText"/> the texts of the bits set (the validation's entries are bit masks).
    /// </summary>
    public class BitfieldParameterViewModel : ParameterViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BitfieldParameterViewModel"/> class.
        /// </summary>
        /// <param name="parameter">The bit field parameter.</param>
        /// <param name="handling">How the page treats the parameter.</param>
        public BitfieldParameterViewModel(IParameter parameter, ParameterHandling handling = ParameterHandling.Normal)
            : base(parameter, handling)
        {
            this.RefreshDisplay(true);
        }

        /// <inheritdoc/>
        public override string DisplayValueText
        {
            get
            {
                var items = this.ValidationInfo as ValueWithItemsParameterValidation<uint>;
                if (!(this.ValidatedDisplayValue is uint) || items == null || items.Items == null || items.Items.Count == 0)
                {
                    return this.DisplayValue;
                }

                uint value = (uint)this.ValidatedDisplayValue;
                var texts = new List<string>();
                foreach (ParameterValidationEntry<uint> entry in items.Items)
                {
                    if (entry != null && entry.Value != 0 && (value & entry.Value) == entry.Value)
                    {
                        var localized = entry as LocalizedBitfieldParameterEntry;
                        texts.Add(localized != null ? localized.Label.Value : ResourceManager.FindString(entry.Name));
                    }
                }

                return texts.Count > 0 ? string.Join(", ", texts) : this.DisplayValue;
            }
        }

        /// <inheritdoc/>
        protected override object ToDisplayDomain(object deviceValue)
        {
            return Convert.ToUInt32(deviceValue, CultureInfo.InvariantCulture);
        }

        /// <inheritdoc/>
        protected override object Parse(string text)
        {
            uint value;
            if (string.IsNullOrWhiteSpace(text) || !uint.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                this.SetValidationError("STR_ValidationValueDataTypeIsInvalid", null);
                return null;
            }

            this.ErrorStatus.Validation.ClearInfo();
            return value;
        }
    }
}
