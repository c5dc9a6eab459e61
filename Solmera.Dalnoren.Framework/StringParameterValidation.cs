/*
 * Holds length limits and a default for string parameters. The main constructor enforces 0 ≤ min ≤
 * max, with the default's length inside that range. The setters, the copy constructor and Update
 * copy values without checking them again.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class StringParameterValidation : IParameterValidation
    {
        public StringParameterValidation(int minLength, int maxLength, string defaultValue)
        {
            // The default is checked for null first because its length is read below.
            DefaultValue = defaultValue ?? throw new ArgumentNullException("defaultValue");

            if (minLength < 0)
            {
                throw new ArgumentOutOfRangeException("minLength", "Minimum length cannot be less then zero");
            }

            if (minLength > maxLength)
            {
                throw new ArgumentOutOfRangeException("maxLength", "Maximum length cannot be less then minimum length");
            }

            // Example: min 2, max 5 and default "abc" pass, while default "" fails because 2 > 0.
            if (minLength > defaultValue.Length || defaultValue.Length > maxLength)
            {
                throw new ArgumentOutOfRangeException("defaultValue", "Default length must be between minimum and maximum length");
            }

            MinLength = minLength;
            MaxLength = maxLength;
        }

        public StringParameterValidation(StringParameterValidation info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Copies the values as they stand, with no range checks.
            MinLength = info.MinLength;
            MaxLength = info.MaxLength;
            DefaultValue = info.DefaultValue;
        }

        public int MinLength { get; set; }

        public int MaxLength { get; set; }

        public string DefaultValue { get; set; }

        public object GetDefaultValue()
        {
            return DefaultValue;
        }

        /// <summary>
        /// Returns false and changes nothing when the argument is not a StringParameterValidation,
        /// null included.
        /// </summary>
        public bool Update(IParameterValidation validation)
        {
            bool isUpdated = false;

            var stringParameterValidation = validation as StringParameterValidation;

            if (stringParameterValidation != null)
            {
                MinLength = stringParameterValidation.MinLength;
                MaxLength = stringParameterValidation.MaxLength;
                DefaultValue = stringParameterValidation.DefaultValue;

                isUpdated = true;
            }

            return isUpdated;
        }

        public override string ToString()
        {
            // The format is "min max, default", for example "0 10, abc".
            return MinLength.ToString() + " " + MaxLength.ToString() + ", " + DefaultValue;
        }
    }
}
