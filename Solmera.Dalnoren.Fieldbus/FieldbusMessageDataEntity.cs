using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
    /// <summary>
    /// One register's outcome: the register, its value, and whether processing it failed.
    /// </summary>
    public class FieldbusMessageDataEntity
    {
        /// <summary>
        /// Internal, so only code in this assembly creates these.
        /// </summary>
        internal FieldbusMessageDataEntity(IRegister register, object value, bool isError)
        {
            Register = register;
            Value = value;
            IsError = isError;
        }

        /// <summary>
        /// Gets register being processed.
        /// </summary>
        public IRegister Register { get; }

        /// <summary>
        /// Gets value depending on register being processed.
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// Gets true if any error has occured during register processing.
        /// </summary>
        public bool IsError { get; }
    }
}
