/*
 * Carries a write protection flag to event handlers. The flag is fixed at construction.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class ParameterWriteProtectionChangedEventArgs : EventArgs
    {
        public ParameterWriteProtectionChangedEventArgs(bool isWriteProtected)
        {
            IsWriteProtected = isWriteProtected;
        }

        public bool IsWriteProtected { get; }
    }
}
