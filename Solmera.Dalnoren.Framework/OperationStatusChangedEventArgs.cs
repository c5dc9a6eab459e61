/*
 * Carries a snapshot of an operation's progress and result to StatusChanged handlers; both are
 * fixed at construction.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class OperationStatusChangedEventArgs : EventArgs
    {
        public OperationStatusChangedEventArgs(int progress, OperationResult result)
        {
            Progress = progress;
            Result = result;
        }

        public int Progress { get; }

        public OperationResult Result { get; }
    }
}
