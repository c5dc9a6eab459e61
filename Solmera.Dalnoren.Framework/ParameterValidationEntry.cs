/*
 * Pairs a value of any type with a name; a null name throws ArgumentNullException, an empty one
 * ArgumentOutOfRangeException, and ToString gives "name, value".
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class ParameterValidationEntry<T>
    {
        public ParameterValidationEntry(T value, string name)
        {
            Name = name ?? throw new ArgumentNullException("name");
            if (Name == string.Empty)
            {
                throw new ArgumentOutOfRangeException("name", "Passed name cannot be empty");
            }

            Value = value;
        }

        public T Value { get; }

        public string Name { get; }

        public override string ToString()
        {
            return Name + ", " + Value;
        }
    }
}
