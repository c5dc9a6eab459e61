namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Where a device file is read from: the device folder on disk or the UIP assembly's resources.
    /// </summary>
    public enum DeviceFileLocationType
    {
        /// <summary>
        /// Every alias below shares one of these two values, so a switch over this enum can only
        /// have an Internal and an External case. Adding a case label for an alias next to its base
        /// value does not compile, because the label is a duplicate.
        /// </summary>
        Internal,
        External,

        /// <summary>
        /// The files that come with the application (the UIP assembly's resources): same as <see cref="Internal"/>.
        /// </summary>
        Application = Internal,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// The files that come with the application: same as <see cref="Internal"/>.
        /// </summary>
        BuiltIn = Internal,

        /// <summary>
        /// The file of the connected device's revision: same as <see cref="External"/>.
        /// </summary>
        PhysicalDevice = External,

        // Names used by the GARTAREX HART UIP.

        /// <summary>
        /// The file of the connected device type's revision: same as <see cref="External"/>.
        /// </summary>
        DeviceTypeFile = External,
        /// <summary>
        /// The files that come with the application: same as <see cref="Internal"/>.
        /// </summary>
        MemorySystemAndFileSystem = Internal,
        /// <summary>
        /// The files that come with the application: same as <see cref="Internal"/>.
        /// </summary>
        SpecialCharDefined = Internal
    }
}
