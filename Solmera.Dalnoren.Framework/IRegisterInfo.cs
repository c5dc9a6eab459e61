namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Describes a device register.
    /// </summary>
    public interface IRegisterInfo
    {
        /// <summary>
        /// Gets the register type.
        /// </summary>
        RegisterType RegisterType { get; }

        /// <summary>
        /// Gets the register address.
        /// </summary>
        ushort Address { get; }

        /// <summary>
        /// Gets the register access level.
        /// </summary>
        ushort Access { get; }
    }
}
