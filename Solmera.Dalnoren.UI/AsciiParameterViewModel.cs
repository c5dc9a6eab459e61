using System;
using System.Globalization;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A text parameter (ASCII, packed or reversed ASCII), checked against its length limits.
    /// </summary>
    internal sealed class AsciiParameterViewModel : ParameterViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsciiParameterViewModel"/> class.
        /// </summary>
        /// <param name="parameter">The text parameter.</param>
        /// <param name="handling">How the page treats the parameter.</param>
        public AsciiParameterViewModel(IParameter parameter, ParameterHandling handling)
            : base(parameter, handling)
        {
            this.RefreshDisplay(true);
        }

        /// <inheritdoc/>
        protected override string Format(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture).TrimEnd('\0', ' ');
        }

        /// <inheritdoc/>
        protected override object Parse(string text)
        {
            var limits = this.ValidationInfo as StringParameterValidation;
            if (limits != null && limits.MaxLength > 0 && (text.Length < limits.MinLength || text.Length > limits.MaxLength))
            {
                this.SetValidationError("STR_ValidationValueIsOutOfRange", null);
                return null;
            }

            this.ErrorStatus.Validation.ClearInfo();
            return text;
        }
    }
}
