/*
 * An operation over a list of items: each request element is wrapped in a QueueOperationItem given
 * ValidateItems as its callback, and Items and Priority are what PrioritizedQueue.Enqueue reads.
 * ValidateItems recomputes progress and completes the operation once every item has finished,
 * while Cancel and an optional one-shot timer skip all items and complete it early. These three
 * paths hold OperationLock and queue the callback to the thread pool, and the first completion
 * wins. Response returns the request list whatever the result.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Solmera.Dalnoren.Framework
{
    public class QueueOperation<T> : Operation
    {
        private readonly Timer timer;
        private bool aborted;
        private bool disposed;

        public QueueOperation(List<T> request, QueuePriority priority, int timeout, AsyncCallback callback, object asyncState)
            : base(request, callback, asyncState)
        {
            aborted = false;

            Items = new List<QueueOperationItem<T>>();
            for (int i = 0; i < request.Count; i++)
            {
                Items.Add(new QueueOperationItem<T>(request[i], ValidateItems));
            }

            // A timeout of 0 or less, or int.MaxValue, means no timer; otherwise the period -1
            // makes it fire once after timeout milliseconds.
            if (timeout > 0 && timeout != int.MaxValue)
            {
                timer = new Timer(OnTimeout, null, timeout, -1);
            }

            Priority = priority;
        }

        public List<T> Response
        {
            get
            {
                return (List<T>)InnerResponse;
            }
        }

        public List<QueueOperationItem<T>> Items { get; }

        public QueuePriority Priority { get; }

        /// <summary>
        /// Progress counts only successful items, e.g. 2 of 3 gives 200 / 3 = 66. Once all items
        /// have finished, the operation is Completed only at 100, so any unsuccessful item makes it
        /// Aborted, as does an empty item list.
        /// </summary>
        public void ValidateItems()
        {
            lock (OperationLock)
            {
                bool isCompleted = true;
                int successCount = 0;
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Completed)
                    {
                        if (Items[i].Success)
                        {
                            successCount++;
                        }
                    }
                    else
                    {
                        isCompleted = false;
                    }
                }

                int progress;
                if (Items.Count != 0)
                {
                    progress = (successCount * 100) / Items.Count;
                }
                else
                {
                    progress = 0;
                }

                Status.SetProgress(progress);

                if (isCompleted && progress < 100)
                {
                    InternalComplete(null, OperationResult.Aborted, true);
                }
                else if (isCompleted)
                {
                    InternalComplete(null, OperationResult.Completed, true);
                }
            }
        }

        public override void Cancel()
        {
            lock (OperationLock)
            {
                AbortOperation();
                InternalComplete(null, OperationResult.Aborted, true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing && timer != null)
            {
                timer.Dispose();
            }

            disposed = true;
        }

        /// <summary>
        /// Takes no lock itself; ValidateItems, Cancel and OnTimeout call it while holding
        /// OperationLock. The response argument is ignored in favour of the request list, and the
        /// timer is stopped so it cannot fire after completion.
        /// </summary>
        protected override bool InternalComplete(object response, OperationResult result, bool isAsyncCallback)
        {
            if (Completed)
            {
                return false;
            }
            Completed = true;

            Status.SetResult(result);
            InnerResponse = InnerRequest;

            if (timer != null)
            {
                timer.Change(-1, -1);
            }

            if (OperationEvent != null)
            {
                OperationEvent.Set();
            }

            if (Callback != null)
            {
                if (isAsyncCallback)
                {
                    ThreadPool.QueueUserWorkItem(
                        delegate
                        {
                            InvokeCallback();
                        });
                }
                else
                {
                    InvokeCallback();
                }
            }

            return true;
        }

        /// <summary>
        /// The aborted flag lets this run once, so a Cancel after a timeout does not skip the items
        /// again.
        /// </summary>
        private void AbortOperation()
        {
            if (!aborted)
            {
                for (int i = Items.Count - 1; i >= 0; i--)
                {
                    Items[i].Skip(false);
                }
                aborted = true;
            }
        }

        private void OnTimeout(object state)
        {
            lock (OperationLock)
            {
                AbortOperation();
                InternalComplete(null, OperationResult.TimeoutElapsed, true);
            }
        }
    }
}
