/*
 * Adds a list of allowed items to the value validation, as used for enumerated and bitfield
 * parameters. The copy constructor and Update put the entries into a new list, so the entries are
 * shared but the list is not. The main constructor keeps the caller's list reference as given.
 */
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    public class ValueWithItemsParameterValidation<T> : ValueParameterValidation<T>
    {
        private List<ParameterValidationEntry<T>> items;

        public ValueWithItemsParameterValidation(T minValue, T maxValue, T defaultValue,
             List<ParameterValidationEntry<T>> items)
            : base(minValue, maxValue, defaultValue)
        {
            // Assigned to the field directly, so Set is not called during construction.
            this.items = items;
        }

        public ValueWithItemsParameterValidation(ValueWithItemsParameterValidation<T> info)
            : base(info)
        {
            // A new list with the same entries, so adding to or removing from either list leaves
            // the other unchanged.
            Items = new List<ParameterValidationEntry<T>>(info.Items);
        }

        public List<ParameterValidationEntry<T>> Items
        {
            get
            {
                return items;
            }
            set
            {
                Set("Items", ref items, value);
            }
        }

        public override bool Update(IParameterValidation validation)
        {
            bool isUpdated = base.Update(validation);

            if (isUpdated)
            {
                // A plain ValueParameterValidation<T> still updates the bounds and default and
                // returns true, keeping the current items.
                var valueParameterValidation = validation as ValueWithItemsParameterValidation<T>;

                if (valueParameterValidation != null)
                {
                    Items = new List<ParameterValidationEntry<T>>(valueParameterValidation.Items);
                    isUpdated = true;
                }
            }

            return isUpdated;
        }

        public override string ToString()
        {
            return MinValue + " " + MaxValue + " " + DefaultValue + ", Count = " + Items.Count;
        }
    }
}
