/*
 * Holds a parameter's write-protection flag and raises WriteProtectionChanged only when a set
 * really changes it; after Dispose the flag still changes but no event is raised.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The implementation of <see cref="IParameterAccess"/>
    /// </summary>
    public class ParameterAccess : IParameterAccess
    {
        private bool isWriteProtected;
        private bool disposed = false;

        /// <seealso cref="IParameterAccess.WriteProtectionChanged"/>
        public event EventHandler<ParameterWriteProtectionChangedEventArgs> WriteProtectionChanged;

        /// <seealso cref="IParameterAccess.IsWriteProtected"/>
        public bool IsWriteProtected
        {
            get
            {
                return isWriteProtected;
            }
            set
            {
                // Setting the current value again does nothing, so handlers see each change once.
                if (isWriteProtected != value)
                {
                    isWriteProtected = value;

                    if (!disposed)
                    {
                        WriteProtectionChanged?.Invoke(this, new ParameterWriteProtectionChangedEventArgs(value));
                    }
                }
            }
        }

        /// <summary>
        /// Releases all resources used by this ParameterAccess
        /// </summary>
        public void Dispose()
        {
            // Dropping the handlers releases the subscribers, and the disposed flag stops later
            // sets from raising the event.
            WriteProtectionChanged = null;
            disposed = true;
        }
    }
}
