namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The kind of a device register.
    /// </summary>
    public enum RegisterType
    {
        /// <summary>
        /// Input is 0, so a register type that was never set is Input. Every name below is Input or
        /// Holding, so a switch needs only these two.
        /// </summary>
        Input,
        Holding,
        /// <summary>
        /// The read-only names (ReadOnly, Slave) are Input, and the writable ones (Rw, ReadWrite,
        /// Parameter) are Holding.
        /// </summary>
        InputRegisters = Input,
        HoldingRegisters = Holding,

        /// <summary>
        /// A holding register (same as <see cref="Holding"/>).
        /// </summary>
        HoldingRegister = Holding,

        /// <summary>
        /// A register that can be read and written: a holding register (same as <see cref="Holding"/>).
        /// </summary>
        Rw = Holding,

        /// <summary>
        /// A register that can only be read: an input register (same as <see cref="Input"/>).
        /// </summary>
        ReadOnly = Input,

        /// <summary>
        /// A register that can be read and written: a holding register (same as <see cref="Holding"/>).
        /// </summary>
        ReadWrite = Holding,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// Same as <see cref="Input"/>.
        /// </summary>
        InputRegister = Input,

        /// <summary>
        /// Same as <see cref="Input"/>.
        /// </summary>
        RegisterInput = Input,

        /// <summary>
        /// Same as <see cref="Holding"/>.
        /// </summary>
        Holding_Register = Holding,

        /// <summary>
        /// A configuration parameter: a holding register (same as <see cref="Holding"/>).
        /// </summary>
        Parameter = Holding,

        // Names used by the GARTAREX HART UIP.

        /// <summary>
        /// A register the device only reports (written to the "[IREG]" section): same as <see cref="Input"/>.
        /// </summary>
        Slave = Input
    }
}
