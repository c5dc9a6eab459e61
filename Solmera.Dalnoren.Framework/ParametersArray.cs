/*
 * Settable implementations of the parameter array and collection contracts; their EntryList
 * properties stay null until assigned. An array entry may reference a parameter whose value picks
 * another entry in the same list, and UpdateValue copies that entry's value.
 */
using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    public class ParametersArray : IParametersArray
    {
        public ParametersArray(string name)
        {
            Name = name;
        }
        public string Name { get; }
        public List<IParametersArrayEntry> EntryList { get; set; }
    }

    public class ParametersArrayEntry : IParametersArrayEntry
    {
        public uint Index { get; set; }
        public object Value { get; set; }
        public IParameter RefIndex { get; set; }
        public void UpdateValue(List<IParametersArrayEntry> entries)
        {
            if(RefIndex != null)
            {
                // Prefers the device value and falls back to the validation default when the
                // device value is null.
                object index = RefIndex.Value.DeviceValue ?? RefIndex.Validation.GetDefaultValue();
                // The index is a list position, not the Index property: a value of 2 copies
                // entries[2].Value, and a position outside the list throws.
                Value = entries[Convert.ToInt32(index)].Value;
            }
        }
    }

    public class ParametersCollection : IParametersCollection
    {
        public ParametersCollection(string name)
        {
            Name = name;
        }
        public string Name { get; }
        public Dictionary<string, IParametersCollectionEntry> EntryList { get; set; }
    }

    public class ParametersCollectionEntry : IParametersCollectionEntry
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

}
