namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The field bus protocol of a device.
    /// </summary>
    public enum ProtocolType
    {
        UnSpecified,
        Hart,
        Fieldbus
    }
}
