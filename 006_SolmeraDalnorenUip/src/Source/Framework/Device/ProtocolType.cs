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
        /// No protocol known yet (the status bar's start value): same as <see cref="UnSpecified"/>.
        /// </summary>
        Invalid = UnSpecified,

        /// <summary>
        /// Foundation Fieldbus: same as <see cref="Fieldbus"/>.
        /// </summary>
        FF = Fieldbus
    }
}
