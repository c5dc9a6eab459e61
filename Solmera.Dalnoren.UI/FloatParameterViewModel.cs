/*
 * Shows a float parameter in its presentation unit and turns entered text back into a device
 * value. ToDisplayDomain and ToDeviceDomain convert through the unit converter only while
 * CanConvert holds; otherwise the value passes through unchanged and DisplayUnit falls back to the
 * base unit text. Format and Parse both use the current culture and the mask from GetDisplayMask.
 * Parse checks the range in the device unit by converting the entered value first, then reports
 * the limits converted back into the display unit.
 */
using System;
using System.Globalization;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A float parameter, shown in its presentation unit: the device value is converted from the device unit
    /// into the presentation unit for display, and an entered value back into the device unit.
    /// </summary>
    public class FloatParameterViewModel : ParameterViewModelBase
    {
        /// <summary>
        /// Used only when no DisplayMask is set and the converter gives no mask for the unit: three
        /// decimals, so 2.5 is shown as "2.500" (with the culture's decimal separator).
        /// </summary>
        private const string DefaultDisplayMask = "F3";

        /// <summary>
        /// Initializes a new instance of the <see cref="FloatParameterViewModel"/> class.
        /// </summary>
        /// <param name="parameter">The float parameter.</param>
        /// <param name="presentationUnit">The parameter that holds the unit to show the value in, or null.</param>
        /// <param name="handling">How the page treats the parameter.</param>
        /// <param name="unitConverter">The converter between device and presentation units, or null.</param>
        public FloatParameterViewModel(IParameter parameter, IParameter presentationUnit, ParameterHandling handling, IUnitConverter unitConverter)
            : base(parameter, handling)
        {
            this.UnitConverter = unitConverter;
            this.PresentationUnit = presentationUnit;
            this.RefreshDisplay(true);
            // A local parameter that is still uninitialized after the first refresh is marked
            // initialized here, so its starting value counts as shown.
            if (!this.IsInitialized && this.IsLocal)
            {
                this.MarkInitialized();
            }
        }

        /// <inheritdoc/>
        public override string DisplayUnit
        {
            get
            {
                if (this.CanConvert())
                {
                    return this.GetUnitText(this.PresentationUnit, false);
                }

                return base.DisplayUnit;
            }
        }

        /// <inheritdoc/>
        protected override object ToDisplayDomain(object deviceValue)
        {
            float value = Convert.ToSingle(deviceValue, CultureInfo.InvariantCulture);
            if (this.CanConvert())
            {
                // Converts from the device parameter's unit code to the code held by the
                // presentation unit parameter; the result is narrowed back to float.
                value = (float)this.UnitConverter.ConvertValueToPresentationUnit(value, this.GetProtocolUnit(), this.GetPresentationUnitCode());
            }

            return value;
        }

        /// <inheritdoc/>
        protected override object ToDeviceDomain(object value)
        {
            float shown = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            if (this.CanConvert())
            {
                // Reverse direction of ToDisplayDomain, so the written value is in the device
                // unit.
                return (float)this.UnitConverter.ConvertValueFromPresentationUnit(shown, this.GetPresentationUnitCode(), this.GetProtocolUnit());
            }

            return shown;
        }

        /// <inheritdoc/>
        protected override string Format(object value)
        {
            float number = Convert.ToSingle(value, CultureInfo.InvariantCulture);
            return number.ToString(this.GetDisplayMask(), CultureInfo.CurrentCulture);
        }

        /// <inheritdoc/>
        protected override object Parse(string text)
        {
            // Returning null marks the text as invalid; the validation error explains why.
            if (string.IsNullOrWhiteSpace(text))
            {
                this.SetValidationError("STR_ValidationValueCannotBeEmpty", "STR_ValidationEnterFloatValue");
                return null;
            }

            float value;
            // TryParse can accept NaN and infinity texts, so these are rejected separately.
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) || float.IsNaN(value) || float.IsInfinity(value))
            {
                this.SetValidationError("STR_ValidationValueDataTypeIsInvalid", "STR_ValidationEnterFloatValue");
                return null;
            }

            // The range is checked only when the validation is a float range, and in the device
            // unit, because the limits are compared against the converted value.
            var range = this.ValidationInfo as ValueParameterValidation<float>;
            if (range != null)
            {
                float deviceValue = Convert.ToSingle(this.ToDeviceDomain(value), CultureInfo.InvariantCulture);
                if (deviceValue < range.MinValue || deviceValue > range.MaxValue)
                {
                    // The limits are converted for the message; Math.Min and Math.Max put them
                    // back in order if the conversion reverses it, e.g. converted limits 50 and
                    // -10 are shown as "-10" to "50".
                    float min = Convert.ToSingle(this.ToDisplayDomain(range.MinValue), CultureInfo.InvariantCulture);
                    float max = Convert.ToSingle(this.ToDisplayDomain(range.MaxValue), CultureInfo.InvariantCulture);
                    this.SetValidationError(
                        "STR_ValidationValueIsOutOfRange",
                        "STR_ValidationValueBetweenMinAndMaxUnits",
                        Math.Min(min, max).ToString(this.GetDisplayMask(), CultureInfo.CurrentCulture),
                        Math.Max(min, max).ToString(this.GetDisplayMask(), CultureInfo.CurrentCulture),
                        this.DisplayUnit);
                    return null;
                }
            }

            // Clears a previous error so it no longer shows once a valid value is entered.
            this.ErrorStatus.Validation.ClearInfo();
            return value;
        }

        private bool CanConvert()
        {
            // All five conditions must hold; if any is missing, no conversion is done and values
            // stay in the device unit.
            IParameter deviceUnit = this.DeviceParameter.Unit.DeviceUnit;
            return this.UnitConverter != null
                && this.PresentationUnit != null
                && this.PresentationUnit.Value.DeviceValue != null
                && deviceUnit != null
                && deviceUnit.Value.DeviceValue != null;
        }

        private uint GetProtocolUnit()
        {
            return Convert.ToUInt32(this.DeviceParameter.Unit.DeviceUnit.Value.DeviceValue, CultureInfo.InvariantCulture);
        }

        private UnitCode GetPresentationUnitCode()
        {
            return (UnitCode)Convert.ToUInt32(this.PresentationUnit.Value.DeviceValue, CultureInfo.InvariantCulture);
        }

        private string GetDisplayMask()
        {
            // Precedence: an explicit DisplayMask, then the converter's mask for the presentation
            // unit, then the default.
            if (!string.IsNullOrEmpty(this.DisplayMask))
            {
                return this.DisplayMask;
            }

            if (this.CanConvert())
            {
                string mask = this.UnitConverter.GetUnitBasedDisplayMask(this.GetPresentationUnitCode());
                if (!string.IsNullOrEmpty(mask))
                {
                    return mask;
                }
            }

            return DefaultDisplayMask;
        }
    }
}
