using System;
using System.Globalization;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A date parameter, shown and entered as a short date of the current culture.
    /// </summary>
    public class DateParameterViewModel : ParameterViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DateParameterViewModel"/> class.
        /// </summary>
        /// <param name="parameter">The date parameter.</param>
        /// <param name="handling">How the page treats the parameter.</param>
        public DateParameterViewModel(IParameter parameter, ParameterHandling handling = ParameterHandling.Normal)
            : base(parameter, handling)
        {
            // The first display is filled while the object is being built, so the field shows the
            // device value before any edit.
            this.RefreshDisplay(true);
        }

        /// <inheritdoc/>
        protected override object ToDisplayDomain(object deviceValue)
        {
            return Convert.ToDateTime(deviceValue, CultureInfo.CurrentCulture);
        }

        /// <inheritdoc/>
        protected override string Format(object value)
        {
            return ((DateTime)value).ToString("d", CultureInfo.CurrentCulture);
        }

        /// <inheritdoc/>
        protected override object Parse(string text)
        {
            DateTime value;
            // Empty or blank text is rejected, not taken as "no date". Parsing uses the same
            // culture as Format, so a shown short date parses back to the same day.
            if (string.IsNullOrWhiteSpace(text) || !DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
            {
                this.SetValidationError("STR_ValidationValueDataTypeIsInvalid", null);
                return null;
            }

            var range = this.ValidationInfo as ValueParameterValidation<DateTime>;
            // The range applies only when MaxValue is above MinValue, so equal bounds turn the
            // check off. Both bounds are inclusive.
            if (range != null && range.MaxValue > range.MinValue && (value < range.MinValue || value > range.MaxValue))
            {
                // The bounds are shown as short dates, like the entered value, and with empty
                // units.
                this.SetValidationError(
                    "STR_ValidationValueIsOutOfRange",
                    "STR_ValidationValueBetweenMinAndMaxUnits",
                    this.Format(range.MinValue),
                    this.Format(range.MaxValue),
                    string.Empty);
                return null;
            }

            // The error is cleared only after both checks pass.
            this.ErrorStatus.Validation.ClearInfo();
            return value;
        }
    }
}
