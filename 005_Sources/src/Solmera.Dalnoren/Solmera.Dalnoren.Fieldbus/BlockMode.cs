namespace Solmera.Dalnoren.Fieldbus
{
    public enum BlockMode : uint
    {
        Auto = 8,
        OutOfService = 128
    }
}
