using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// An immutable description of a parameter: a constructor sets all four values once.
    /// </summary>
    public class ParameterInfo : IParameterInfo
    {
        public ParameterInfo(string name, ParameterClass parameterClass, ParameterType parameterType, ushort size)
        {
            Name = name ?? throw new ArgumentNullException("name");

            // Only the exact empty string is refused; a name made of spaces is accepted.
            if (Name == string.Empty)
            {
                throw new ArgumentOutOfRangeException("name", "Passed info cannot be empty");
            }

            ParameterClass = parameterClass;
            ParameterType = parameterType;
            Size = size;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterInfo"/> class for a parameter without a register
        /// of its own (a value a page keeps): its size is 0.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="parameterClass">The class of the parameter.</param>
        /// <param name="parameterType">The type of its value.</param>
        public ParameterInfo(string name, ParameterClass parameterClass, ParameterType parameterType)
            : this(name, parameterClass, parameterType, 0)
        {
        }

        /// <summary>
        /// The four values are copied as they are, and the name is not checked again here.
        /// </summary>
        public ParameterInfo(IParameterInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            Name = info.Name;
            ParameterClass = info.ParameterClass;
            ParameterType = info.ParameterType;
            Size = info.Size;
        }

        public string Name { get; }

        public ushort Size { get; }

        public ParameterClass ParameterClass { get; }

        public ParameterType ParameterType { get; }

        public override string ToString()
        {
            // Type comes before class here, the reverse of the constructor's order.
            return String.Format("{0}, {1}, {2}, {3}", Name, ParameterType, ParameterClass, Size);
        }
    }
}
