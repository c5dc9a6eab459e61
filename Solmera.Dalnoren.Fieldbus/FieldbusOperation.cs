/*
 * Lists the three operations a Fieldbus request can name: Read, Write and GetOd.
 */
namespace Solmera.Dalnoren.Fieldbus
{
    public enum FieldbusOperation
    {
        Read,
        Write,
        GetOd
    }
}
