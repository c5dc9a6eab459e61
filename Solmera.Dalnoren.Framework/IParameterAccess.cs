using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The write access of a parameter.
    /// </summary>
    public interface IParameterAccess : IDisposable
    {
        /// <summary>
        /// Raised when the write protection changes.
        /// </summary>
        event EventHandler<ParameterWriteProtectionChangedEventArgs> WriteProtectionChanged;

        /// <summary>
        /// Gets or sets a value indicating whether the parameter is write protected.
        /// </summary>
        bool IsWriteProtected { get; set; }
    }
}
