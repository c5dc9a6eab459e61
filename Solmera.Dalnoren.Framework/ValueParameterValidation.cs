/*
 * Holds a minimum, maximum and default of type T without checking their order. Update copies from
 * another validation of the same T, subclasses included. Undefined parameters use T = object with
 * all three values null.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class ValueParameterValidation<T> : ObservableObject, IParameterValidation
    {
        public ValueParameterValidation(T minValue, T maxValue, T defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            DefaultValue = defaultValue;
        }

        public ValueParameterValidation(ValueParameterValidation<T> info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            MinValue = info.MinValue;
            MaxValue = info.MaxValue;
            DefaultValue = info.DefaultValue;
        }

        public T MinValue { get; set; }

        public T MaxValue { get; set; }

        public T DefaultValue { get; set; }

        public object GetDefaultValue()
        {
            return DefaultValue;
        }

        public virtual bool Update(IParameterValidation validation)
        {
            bool isUpdated = false;

            // A ValueWithItemsParameterValidation of the same T qualifies. A different T, such as
            // float against uint, gives null and returns false.
            var valueParameterValidation = validation as ValueParameterValidation<T>;

            if (valueParameterValidation != null)
            {
                MinValue = valueParameterValidation.MinValue;
                MaxValue = valueParameterValidation.MaxValue;
                DefaultValue = valueParameterValidation.DefaultValue;

                isUpdated = true;
            }

            return isUpdated;
        }

        public override string ToString()
        {
            // Null members appear as empty text in the joined string.
            return MinValue + " " + MaxValue + " " + DefaultValue;
        }
    }
}
