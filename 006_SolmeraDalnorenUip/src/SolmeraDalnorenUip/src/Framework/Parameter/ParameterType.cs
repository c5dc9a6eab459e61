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
        Bitfield
    }
}
