namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The loading state of a field device.
    /// </summary>
    public enum FieldDeviceState
    {
        Initialized,
        Loading,
        Ready
    }
}
