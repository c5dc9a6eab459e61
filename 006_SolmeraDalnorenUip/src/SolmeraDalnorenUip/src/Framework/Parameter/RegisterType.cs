namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The kind of a device register.
    /// </summary>
    public enum RegisterType
    {
        Input,
        Holding,
        InputRegisters = Input,
        HoldingRegisters = Holding,

        /// <summary>
        /// A holding register (same as <see cref="Holding"/>).
        /// </summary>
        HoldingRegister = Holding,

        /// <summary>
        /// A register that can be read and written: a holding register (same as <see cref="Holding"/>).
        /// </summary>
        Rw = Holding
    }
}
