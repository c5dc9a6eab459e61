namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// A parameter tied to a device register.
    /// </summary>
    public interface IRegister : IParameter
    {
        /// <summary>
        /// Gets the register description.
        /// </summary>
        IRegisterInfo RegisterInfo { get; }
    }
}
