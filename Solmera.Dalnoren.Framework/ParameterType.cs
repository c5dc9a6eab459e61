namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The data type of a parameter.
    /// </summary>
    public enum ParameterType
    {
        /// <summary>
        /// Undefined is 0, the type of a value that was never set. The base names take 0 to 8 in
        /// order.
        /// </summary>
        Undefined,
        Float,
        UnsignedInteger,
        Ascii,
        PackedAscii,
        ReverseAscii,
        Date,
        Enumerated,
        /// <summary>
        /// Bitfield is 8, the last implicit value. SignedInteger is pinned to 9 below, so a base
        /// member added after this line would also get 9 and alias it.
        /// </summary>
        Bitfield,
        /// <summary>
        /// Some names here differ only by case (UInt32, Uint32, Uint, uint32). C# keeps them apart,
        /// and all of them are the same value.
        /// </summary>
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

        /// <summary>
        /// Several names share each value, so ToString may print any of them, and a switch may list
        /// only one name per value. SByte, Byte, Int32 and String are register kinds here, not the
        /// .NET types, and SByte and Int32 mean Enumerated.
        /// </summary>
        BitEnumerated = Bitfield,

        // Names used by the Fieldbus device, data service and register messages.
        /// <summary>Same as <see cref="UnsignedInteger"/> (device file type "Uint").</summary>
        Uint = UnsignedInteger,
        /// <summary>Same as <see cref="Enumerated"/> (device file type "Enum").</summary>
        Enum = Enumerated,
        /// <summary>Same as <see cref="Enumerated"/>: a Fieldbus block parameter holding an enumeration.</summary>
        Integer8 = Enumerated,
        /// <summary>Same as <see cref="UnsignedInteger"/>.</summary>
        Unsigned = UnsignedInteger,
        /// <summary>A register holding an enumeration (same as <see cref="Enumerated"/>, like <see cref="SByte"/>).</summary>
        Int32 = Enumerated,
        /// <summary>Same as <see cref="UnsignedInteger"/>.</summary>
        uint32 = UnsignedInteger,
        /// <summary>A register holding bits (same as <see cref="Bitfield"/>, like <see cref="Byte"/>).</summary>
        BitField16 = Bitfield,
        /// <summary>Same as <see cref="PackedAscii"/>.</summary>
        PackedAsciiString = PackedAscii,
        /// <summary>Same as <see cref="Ascii"/>.</summary>
        AsciiString = Ascii,

        /// <summary>
        /// A signed integer register. The device files of these devices declare their integers as <see cref="UnsignedInteger"/>.
        /// </summary>
        SignedInteger = 9,

        /// <summary>
        /// Same as <see cref="Float"/>.
        /// </summary>
        FloatParameter = Float,

        /// <summary>
        /// Same as <see cref="UnsignedInteger"/>.
        /// </summary>
        UnsignedIntegerParameter = UnsignedInteger,

        /// <summary>
        /// An integer register: the integers of these devices are unsigned (same as <see cref="UnsignedInteger"/>).
        /// </summary>
        Integer = UnsignedInteger,

        /// <summary>
        /// Same as <see cref="SignedInteger"/>.
        /// </summary>
        IntegerParameter = SignedInteger,

        /// <summary>
        /// Same as <see cref="Ascii"/>.
        /// </summary>
        String = Ascii,

        /// <summary>
        /// Same as <see cref="Ascii"/>.
        /// </summary>
        StringParameter = Ascii,

        /// <summary>
        /// Same as <see cref="PackedAscii"/>.
        /// </summary>
        PackedStringParameter = PackedAscii,

        /// <summary>
        /// Same as <see cref="ReverseAscii"/>.
        /// </summary>
        ReverseStringParameter = ReverseAscii,

        /// <summary>
        /// Same as <see cref="ReverseAscii"/>.
        /// </summary>
        ReverseAsciiFormat = ReverseAscii,

        /// <summary>
        /// Same as <see cref="Date"/>.
        /// </summary>
        DateParameter = Date,

        /// <summary>
        /// Same as <see cref="Enumerated"/>.
        /// </summary>
        EnumeratedParameter = Enumerated,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// A float value: same as <see cref="Float"/>.
        /// </summary>
        ValueParameter = Float,

        /// <summary>
        /// The float values a proof test page computes and shows: same as <see cref="Float"/>.
        /// </summary>
        ReadOnly = Float,

        /// <summary>
        /// A float value shown with its unit: same as <see cref="Float"/>.
        /// </summary>
        CNPFloat = Float,

        /// <summary>
        /// A value of the register's own width (an address or a count): same as <see cref="UnsignedInteger"/>.
        /// </summary>
        Native = UnsignedInteger
    }
}
