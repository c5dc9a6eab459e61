/*
 * Carries the new error status to ErrorStatusChanged handlers. ParameterValue creates it after its
 * stored status changes.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class ParameterErrorStatusChangedEventArgs : EventArgs
    {
        public ParameterErrorStatusChangedEventArgs(ParameterErrorStatus errorStatus)
        {
            ErrorStatus = errorStatus;
        }

        public ParameterErrorStatus ErrorStatus { get; }
    }
}
