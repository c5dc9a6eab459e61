namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The field bus protocol of a device.
    /// </summary>
    public enum ProtocolType
    {
        UnSpecified,
        Hart,
        Fieldbus,

        /// <summary>
        /// No device connected (the status bar before a device is): same as <see cref="UnSpecified"/>.
        /// </summary>
        NotConnected = UnSpecified,

        /// <summary>
        /// Foundation Fieldbus: same as <see cref="Fieldbus"/>.
        /// </summary>
        FF = Fieldbus
    }
}
