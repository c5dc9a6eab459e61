namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The data type of a parameter.
    /// </summary>
    public enum ParameterType
    {
        Undefined,
        Float,
        UnsignedInteger,
        Ascii,
        PackedAscii,
        ReverseAscii,
        Date,
        Enumerated,
        Bitfield,
        UInt32 = UnsignedInteger,
        Uint32 = UnsignedInteger,
        Ascii_REV = ReverseAscii,

        /// <summary>
        /// A register holding an enumeration (same as <see cref="Enumerated"/>).
        /// </summary>
        SByte = Enumerated,

        /// <summary>
        /// A register holding bits (same as <see cref="Bitfield"/>).
        /// </summary>
        Byte = Bitfield,

        BitEnumerated = Bitfield
    }
}
