using System.Globalization;

namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// Validations of the values the user enters in the password and start code fields of the dialog pages
    /// (for <see cref="GenericParameterViewModel" />): each gives the value, or null after setting the validation
    /// information of the parameter.
    /// </summary>
    public static class ValidationRules
    {
        /// <summary>
        /// The number of digits of a password PIN code.
        /// </summary>
        public const int PasswordPinCodeLength = 4;

        /// <summary>
        /// The number of hexadecimal digits of a start code.
        /// </summary>
        public const int StartCodeHexLength = 16;

        /// <summary>
        /// Validates a password PIN code: exactly four decimal digits (0000 to 9999).
        /// </summary>
        /// <param name="parameter">The parameter the text was entered in.</param>
        /// <param name="text">The text entered.</param>
        /// <returns>The code as <see cref="uint" />; null if the text is no valid PIN code.</returns>
        public static object ValidatePasswordPinCode(IParameterViewModel parameter, string text)
        {
            // The hint is built before any check because both error cases show it; the range is
            // given as text and the units are left empty.
            var recommendedAction = string.Format(
                CultureInfo.CurrentCulture,
                ResourceManager.FindString("STR_ValidationValueBetweenMinAndMaxUnits"),
                "0000",
                "9999",
                string.Empty);

            // Null, empty and whitespace-only text all count as empty, and this check comes before
            // Trim so that Trim never sees null.
            if (string.IsNullOrWhiteSpace(text))
            {
                SetError(parameter, "STR_ValidationValueCannotBeEmpty", recommendedAction);
                return null;
            }

            // Blanks around the code are accepted and dropped, so " 0042 " gives 42.
            text = text.Trim();
            // Leading zeros count toward the four digits: "0042" is valid and "42" is not. IsAll
            // rejects signs, blanks and letters, which a length check alone would let through.
            if (text.Length != PasswordPinCodeLength || !IsAll(text, false))
            {
                SetError(parameter, "STR_ValidationValueDataTypeIsInvalid", recommendedAction);
                return null;
            }

            ClearError(parameter);
            // This parse cannot fail, because the text is exactly four ASCII digits and 9999 fits
            // a uint.
            return uint.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Validates a start code: one to sixteen hexadecimal digits.
        /// </summary>
        /// <param name="parameter">The parameter the text was entered in.</param>
        /// <param name="text">The text entered.</param>
        /// <returns>The code as <see cref="ulong" />; null if the text is no valid start code.</returns>
        public static object ValidateStartCodeHex16(IParameterViewModel parameter, string text)
        {
            var recommendedAction = string.Format(
                CultureInfo.CurrentCulture,
                ResourceManager.FindString("STR_ValidationValueBetweenMinAndMaxUnits"),
                "0",
                "FFFFFFFFFFFFFFFF",
                string.Empty);

            if (string.IsNullOrWhiteSpace(text))
            {
                SetError(parameter, "STR_ValidationValueCannotBeEmpty", recommendedAction);
                return null;
            }

            text = text.Trim();
            // At most sixteen hex digits always fit a ulong ("FFFFFFFFFFFFFFFF" is
            // ulong.MaxValue), so the parse below cannot overflow. A "0x" prefix is rejected
            // because 'x' is no hex digit.
            if (text.Length > StartCodeHexLength || !IsAll(text, true))
            {
                SetError(parameter, "STR_ValidationValueDataTypeIsInvalid", recommendedAction);
                return null;
            }

            ClearError(parameter);
            return ulong.Parse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// This accepts only ASCII 0-9 (and a-f/A-F when hexadecimal). It gives true for empty
        /// text, but callers only pass trimmed, non-blank text.
        /// </summary>
        private static bool IsAll(string text, bool hexadecimal)
        {
            foreach (char c in text)
            {
                bool isDigit = c >= '0' && c <= '9';
                bool isHexLetter = (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
                if (!isDigit && !(hexadecimal && isHexLetter))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With a null parameter or ErrorStatus the validation still fails, but no message is
        /// shown.
        /// </summary>
        private static void SetError(IParameterViewModel parameter, string messageKey, string recommendedAction)
        {
            if (parameter != null && parameter.ErrorStatus != null)
            {
                parameter.ErrorStatus.Validation.SetInfo(ResourceManager.FindString(messageKey), recommendedAction);
            }
        }

        private static void ClearError(IParameterViewModel parameter)
        {
            if (parameter != null && parameter.ErrorStatus != null)
            {
                parameter.ErrorStatus.Validation.ClearInfo();
            }
        }
    }
}
