namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Where a parameter lives: in the device or only in the UIP.
    /// </summary>
    public enum ParameterClass
    {
        Device,
        Local
    }
}
