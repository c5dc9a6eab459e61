using System.Globalization;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// Validates texts the device shows on its display (the names and units of the scaled and user defined
    /// variables): they fit the parameter's length and hold only the printable ASCII characters the display
    /// shows. Set as <see cref="ParameterViewModelBase.ValidateValue"/> of such a parameter.
    /// </summary>
    public static class DisplayValidator
    {
        /// <summary>
        /// The first printable ASCII character (space).
        /// </summary>
        private const char FirstDisplayCharacter = ' ';

        /// <summary>
        /// The last printable ASCII character ('~').
        /// </summary>
        private const char LastDisplayCharacter = '~';

        /// <summary>
        /// Validates an entered text; sets or clears the validation error of the parameter.
        /// </summary>
        /// <param name="parameter">The parameter the text is entered for.</param>
        /// <param name="text">The text.</param>
        /// <returns>The text, or null if the display cannot show it.</returns>
        public static object ValidateValue(IParameterViewModel parameter, string text)
        {
            // Null is treated as empty text: it is checked against MinLength and returned as an
            // empty string, not null.
            string value = text ?? string.Empty;

            var limits = parameter?.ValidationInfo as StringParameterValidation;
            // A MaxLength of 0 turns off both length bounds. The bounds are inclusive; for
            // example, with MaxLength 8 a 9 character name is rejected.
            if (limits != null && limits.MaxLength > 0 && (value.Length < limits.MinLength || value.Length > limits.MaxLength))
            {
                SetError(parameter, "STR_ValidationValueIsOutOfRange", null);
                return null;
            }

            foreach (char character in value)
            {
                // Only 0x20 to 0x7E pass, so tabs, line breaks and non-ASCII letters such as 'é'
                // fail. The message names the first bad character.
                if (character < FirstDisplayCharacter || character > LastDisplayCharacter)
                {
                    SetError(parameter, "STR_ValidationDisplayCharacterInvalid", character.ToString(CultureInfo.CurrentCulture));
                    return null;
                }
            }

            // With no parameter the text is still returned, and no error status is touched.
            parameter?.ErrorStatus.Validation.ClearInfo();
            return value;
        }

        private static void SetError(IParameterViewModel parameter, string messageKey, string character)
        {
            if (parameter == null)
            {
                return;
            }

            string message = ResourceManager.FindString(messageKey);
            if (character != null)
            {
                // The message is formatted only for the character error; the length message is
                // used as it is.
                message = string.Format(CultureInfo.CurrentCulture, message, character);
            }

            parameter.ErrorStatus.Validation.SetInfo(message, string.Empty);
        }
    }
}
