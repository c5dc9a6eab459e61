namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The loading state of a field device.
    /// </summary>
    public enum FieldDeviceState
    {
        /// <summary>
        /// The values are 0, 1 and 2, and every alias below equals Ready. A switch may list only
        /// one name per value, and ToString of 2 may return any of the alias names.
        /// </summary>
        Initialized,
        Loading,
        Ready,

        /// <summary>
        /// The device information is loaded (same as <see cref="Ready"/>).
        /// </summary>
        Loaded = Ready,

        /// <summary>
        /// The device information is loaded (same as <see cref="Ready"/>).
        /// </summary>
        Online = Ready,

        /// <summary>
        /// The device information is loaded (same as <see cref="Ready"/>).
        /// </summary>
        Available = Ready,

        /// <summary>
        /// The device information is loaded and the device waits for requests (same as <see cref="Ready"/>).
        /// </summary>
        Idle = Ready,

        /// <summary>
        /// The device information of the device's firmware is loaded (same as <see cref="Ready"/>).
        /// </summary>
        FirmwareIdentified = Ready
    }
}
