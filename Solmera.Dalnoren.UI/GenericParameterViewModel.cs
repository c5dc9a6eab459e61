using System;
using System.Globalization;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A value of the page itself (a password, a start code, a current to set), held in a local parameter
    /// of the type of its default value and validated by the page's own rule.
    /// </summary>
    public class GenericParameterViewModel : ParameterViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericParameterViewModel"/> class.
        /// </summary>
        /// <param name="name">The name of the value.</param>
        /// <param name="defaultValue">The value it starts with; its type is the type of the value.</param>
        /// <param name="validateValue">The validation of an entered text: gives the value, or null when the
        /// text is not valid (and sets the validation information).</param>
        public GenericParameterViewModel(string name, object defaultValue, Func<IParameterViewModel, string, object> validateValue)
            : base(CreateParameter(name, defaultValue), ParameterHandling.Local)
        {
            // The validation is kept before the first display refresh, and stays for every later
            // entered text.
            this.ValidateValue = validateValue;
            // A null default leaves the local parameter unset, and CreateParameter gives it type
            // Undefined.
            if (defaultValue != null)
            {
                this.DeviceParameter.Value.SetDeviceValue(defaultValue);
            }

            this.RefreshDisplay(true);
            this.MarkInitialized();
        }

        /// <inheritdoc/>
        protected override object Parse(string text)
        {
            object current = this.DeviceValue;
            // The type of the value now held decides the parsing: a null or string value takes the
            // text unchanged.
            if (current == null || current is string)
            {
                return text;
            }

            try
            {
                // The current culture applies, so a float may read "1,5" or "1.5" by language; for
                // a uint "-1" throws OverflowException.
                return Convert.ChangeType(text, current.GetType(), CultureInfo.CurrentCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                // Only these three failures count as invalid input; any other exception reaches
                // the caller.
                this.SetValidationError("STR_ValidationValueDataTypeIsInvalid", null);
                return null;
            }
        }

        private static IParameter CreateParameter(string name, object defaultValue)
        {
            // Defaults of any other type, or null, give an Undefined parameter, for example an int
            // or a double.
            ParameterType type = ParameterType.Undefined;
            if (defaultValue is float)
            {
                type = ParameterType.Float;
            }
            else if (defaultValue is uint)
            {
                type = ParameterType.UnsignedInteger;
            }
            else if (defaultValue is DateTime)
            {
                type = ParameterType.Date;
            }
            else if (defaultValue is string)
            {
                type = ParameterType.Ascii;
            }

            return ParameterFactory.Create(name, type);
        }
    }
}
