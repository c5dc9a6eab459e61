/*
 * Shows an unsigned integer parameter and reads it back from text. The device value is converted
 * to uint and formatted with the display mask when there is one. Entered text is read as
 * hexadecimal when the mask starts with X, and as decimal in the current culture otherwise. It is
 * then checked against a uint range, if the validation info has one. Each failure sets a
 * validation error and returns null, while success clears the validation info and returns the
 * value.
 */
using System;
using System.Globalization;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// An unsigned integer parameter; a display mask "X..." shows and takes the value in hexadecimal.
    /// </summary>
    public class UnsignedIntegerParameterViewModel : ParameterViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnsignedIntegerParameterViewModel"/> class.
        /// </summary>
        /// <param name="parameter">The unsigned integer parameter.</param>
        /// <param name="handling">How the page treats the parameter.</param>
        public UnsignedIntegerParameterViewModel(IParameter parameter, ParameterHandling handling = ParameterHandling.Normal)
            : base(parameter, handling)
        {
            this.RefreshDisplay(true);
        }

        /// <inheritdoc/>
        protected override object ToDisplayDomain(object deviceValue)
        {
            // Accepts other numeric device types; a negative value or one above uint.MaxValue
            // throws an OverflowException.
            return Convert.ToUInt32(deviceValue, CultureInfo.InvariantCulture);
        }

        /// <inheritdoc/>
        protected override string Format(object value)
        {
            uint number = Convert.ToUInt32(value, CultureInfo.InvariantCulture);
            // Example: with the mask "X4", 255 becomes "00FF"; with no mask it becomes "255".
            return string.IsNullOrEmpty(this.DisplayMask)
                ? number.ToString(CultureInfo.CurrentCulture)
                : number.ToString(this.DisplayMask, CultureInfo.CurrentCulture);
        }

        /// <inheritdoc/>
        protected override object Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                this.SetValidationError("STR_ValidationValueCannotBeEmpty", null);
                return null;
            }

            // Only the first character of the mask is checked, case-insensitively, so "x4" and
            // "X8" both mean hexadecimal.
            bool isHex = !string.IsNullOrEmpty(this.DisplayMask) && char.ToUpperInvariant(this.DisplayMask[0]) == 'X';
            uint value;
            // NumberStyles.HexNumber takes no "0x" prefix, so "0x1F" fails while "1F" gives 31. A
            // value that does not fit a uint also makes TryParse return false.
            bool parsed = isHex
                ? uint.TryParse(text.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)
                : uint.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
            if (!parsed)
            {
                this.SetValidationError("STR_ValidationValueDataTypeIsInvalid", null);
                return null;
            }

            var range = this.ValidationInfo as ValueParameterValidation<uint>;
            // The bounds are inclusive: with Min 1 and Max 10, 10 passes and 11 is rejected.
            if (range != null && (value < range.MinValue || value > range.MaxValue))
            {
                this.SetValidationError("STR_ValidationValueIsOutOfRange", "STR_ValidationValueBetweenMinAndMaxUnits", range.MinValue, range.MaxValue, this.DisplayUnit);
                return null;
            }

            // Removes an error left by an earlier invalid entry once a valid value is entered.
            this.ErrorStatus.Validation.ClearInfo();
            return value;
        }
    }
}
