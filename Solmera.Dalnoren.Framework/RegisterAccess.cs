namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The flags of a register's access level (<see cref="IRegisterInfo.Access"/>): the first value of a
    /// register line ("HREG_Entry=0,...", "IREG_Entry=0,...") of the device INI files.
    /// </summary>
    public static class RegisterAccess
    {
        /// <summary>
        /// A register read and written as usual.
        /// </summary>
        public const ushort Normal = 0x0000;

        /// <summary>
        /// A register the device only passes through for reading: it belongs to no backup of the device's
        /// configuration.
        /// </summary>
        public const ushort TransparentReadOnly = 0x0001;
    }
}
