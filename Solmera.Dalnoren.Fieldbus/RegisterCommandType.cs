namespace Solmera.Dalnoren.Fieldbus
{
    /// <summary>
    /// Byte-based, so a message's command byte casts straight to it. The aliases share values with
    /// the names above, so ToString on such a value may return either name.
    /// </summary>
    public enum RegisterCommandType : byte
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0x00,

        /// <summary>
        /// Read Holding Registers: Reads data from holding registers or Parameters
        /// </summary>
        ReadHoldingRegisters = 0x03,

        /// <summary>
        /// Read Input Registers: Reads data from input registers or analog measurements
        /// </summary>
        ReadInputRegisters = 0x04,

        /// <summary>
        /// Reprogram: Performs a system reprogram, initiated by Host program.
        /// </summary>
        Reprogram = 0x0D,

        /// <summary>
        /// Write Holding Registers: Write data to Holding Registers
        /// </summary>
        WriteHoldingRegisters = 0x10,

        /// <summary>
        /// Same as <see cref="Undefined"/>.
        /// </summary>
        NONE = Undefined,

        /// <summary>
        /// Same as <see cref="Reprogram"/>.
        /// </summary>
        Reprogramming = Reprogram,

        /// <summary>
        /// Write Multiple Registers (0x10): same as <see cref="WriteHoldingRegisters"/>.
        /// </summary>
        WriteMultipleRegisters = WriteHoldingRegisters,

        /// <summary>
        /// Same as <see cref="WriteHoldingRegisters"/>.
        /// </summary>
        WriteMultipleHoldingRegisters = WriteHoldingRegisters
    }
}
