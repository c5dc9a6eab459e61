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
        HoldingRegisters = Holding
    }
}
