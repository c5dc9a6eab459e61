/*
 * Holds one operation's result and progress and announces each change through StatusChanged on a
 * thread-pool thread. The result is fixed by the first value other than Undefined, and progress
 * stays within 0 to 100.
 */
using System;
using System.Threading;

namespace Solmera.Dalnoren.Framework
{
    public class OperationStatus
    {
        private readonly object osLock = new object();

        public OperationStatus()
        {
            Result = OperationResult.Undefined;
            Progress = 0;
        }

        public event EventHandler<OperationStatusChangedEventArgs> StatusChanged;

        public OperationResult Result { get; private set; }

        public int Progress { get; private set; }

        internal void SetResult(OperationResult result)
        {
            lock (osLock)
            {
                if (result != OperationResult.Undefined && Result == OperationResult.Undefined)
                {
                    Result = result;

                    RaiseStatusChanged();
                }
            }
        }

        internal void SetProgress(int progress)
        {
            int newProgress = 0;
            // Clamps the value, e.g. 150 becomes 100 and -5 becomes 0; the event is raised only
            // when the clamped value differs.
            if (progress < 0)
            {
                newProgress = 0;
            }
            else if (progress > 100)
            {
                newProgress = 100;
            }
            else
            {
                newProgress = progress;
            }

            if (Progress != newProgress)
            {
                Progress = newProgress;
                RaiseStatusChanged();
            }
        }

        private void RaiseStatusChanged()
        {
            if (StatusChanged != null)
            {
                // The arguments are built when the work item runs, so they carry the Progress and
                // Result of that moment, which can be newer than the change that queued it.
                ThreadPool.QueueUserWorkItem(
                    delegate
                    {
                        StatusChanged?.Invoke(this, new OperationStatusChangedEventArgs(Progress, Result));
                    });
            }
        }
    }
}
