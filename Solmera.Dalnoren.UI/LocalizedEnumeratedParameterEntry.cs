using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// An entry of an enumerated parameter whose name is a string table key: <see cref="Label"/> is its text.
    /// </summary>
    public class LocalizedEnumeratedParameterEntry : ParameterValidationEntry<uint>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedEnumeratedParameterEntry"/> class.
        /// </summary>
        /// <param name="value">The value of the entry.</param>
        /// <param name="reference">The string table key of its text.</param>
        public LocalizedEnumeratedParameterEntry(uint value, string reference)
            : base(value, reference)
        {
            // The string table key is also the entry's name, so name and text key stay equal.
            this.Label = new LocalizedString(reference);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedEnumeratedParameterEntry"/> class whose text
        /// is given apart from its name.
        /// </summary>
        /// <param name="value">The value of the entry.</param>
        /// <param name="name">The name of the entry.</param>
        /// <param name="label">The text of the entry.</param>
        public LocalizedEnumeratedParameterEntry(uint value, string name, LocalizedString label)
            : base(value, name)
        {
            // Without a label, the name serves as the string table key, as in the first
            // constructor.
            this.Label = label ?? new LocalizedString(name);
        }

        /// <summary>
        /// Gets the text of the entry.
        /// </summary>
        public LocalizedString Label { get; }
    }

    /// <summary>
    /// A bit of a bit field parameter whose name is a string table key: <see cref="Label"/> is its text.
    /// </summary>
    public class LocalizedBitfieldParameterEntry : ParameterValidationEntry<uint>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedBitfieldParameterEntry"/> class.
        /// </summary>
        /// <param name="mask">The mask of the bit.</param>
        /// <param name="reference">The string table key of its text.</param>
        public LocalizedBitfieldParameterEntry(uint mask, string reference)
            : base(mask, reference)
        {
            // The mask is the entry's value; the key is both its name and its text key.
            this.Label = new LocalizedString(reference);
        }

        /// <summary>
        /// Gets the text of the bit.
        /// </summary>
        public LocalizedString Label { get; }
    }
}
