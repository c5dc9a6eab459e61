/*
 * Tracks one asynchronous request as an IAsyncResult. The first call to InternalComplete, reached
 * through Complete, Cancel or a derived class, stores the response, records the result in Status,
 * signals any wait handle and then runs the callback. In this class all completion state is read
 * and written under OperationLock, while the callback runs after the lock is released. Operations
 * are chained with SetChild, and the base Cancel walks down Child links so that only the innermost
 * operation is aborted.
 */
using System;
using System.Threading;

namespace Solmera.Dalnoren.Framework
{
    public abstract class Operation : IAsyncResult, IDisposable
    {
        private readonly object asyncState;
        private bool disposed;

        public Operation(object request, AsyncCallback callback, object asyncState)
        {
            InnerRequest = request;
            Callback = callback;
            this.asyncState = asyncState;
            Synchronous = false;
            Completed = false;
            OperationLock = new object();
            Status = new OperationStatus();
        }

        public Operation Parent { get; private set; }

        public Operation Child { get; private set; }

        public object AsyncState
        {
            get
            {
                lock (OperationLock)
                {
                    return asyncState;
                }
            }
        }

        /// <summary>
        /// Created lazily under the same lock as InternalComplete and starting in the Completed
        /// state, so a handle obtained after completion is already signaled and one obtained before
        /// is set by InternalComplete.
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (OperationLock)
                {
                    if (OperationEvent == null)
                    {
                        OperationEvent = new ManualResetEvent(Completed);
                    }
                    return OperationEvent;
                }
            }
        }

        public bool CompletedSynchronously
        {
            get
            {
                lock (OperationLock)
                {
                    return Synchronous;
                }
            }
        }

        public bool IsCompleted
        {
            get
            {
                lock (OperationLock)
                {
                    return Completed;
                }
            }
        }

        public OperationStatus Status { get; }

        protected AsyncCallback Callback { get; set; }

        protected bool Synchronous { get; set; }

        protected bool Completed { get; set; }

        protected ManualResetEvent OperationEvent { get; set; }

        protected object OperationLock { get; set; }

        protected object InnerRequest { get; set; }

        protected object InnerResponse { get; set; }

        /// <summary>
        /// An operation with a child is not completed here itself; only the innermost one becomes
        /// Aborted, and its callback is queued to the thread pool.
        /// </summary>
        public virtual void Cancel()
        {
            if (Child != null)
            {
                Child.Cancel();
            }
            else
            {
                InternalComplete(null, OperationResult.Aborted, true);
            }
        }

        /// <summary>
        /// Passes false for isAsyncCallback, so the callback runs on the caller's thread before
        /// this returns; returns false if already completed.
        /// </summary>
        public virtual bool Complete(object response, OperationResult result)
        {
            return InternalComplete(response, result, false);
        }

        /// <summary>
        /// Links both ways: Child lets Cancel reach the child, Parent lets the child find this
        /// operation; child must not be null.
        /// </summary>
        public void SetChild(Operation child)
        {
            Child = child;
            child.Parent = this;
        }

        /// <summary>
        /// Begins an operation as the child of this one. The child's callback runs once the child knows this parent,
        /// also when the child completes before <paramref name="beginChild"/> returns.
        /// </summary>
        /// <param name="beginChild">Begins the child operation with the callback it is given.</param>
        /// <param name="childCallback">The callback of the child operation.</param>
        public void SetChild(Func<AsyncCallback, IAsyncResult> beginChild, AsyncCallback childCallback)
        {
            // Both the child's callback and the SetChild call below must finish before
            // childCallback runs, and whichever decrements last makes the call; if the child
            // completes inside beginChild the count goes 2 to 1 there and 1 to 0 after SetChild,
            // using the stored childResult.
            int pendingSteps = 2;
            IAsyncResult childResult = null;
            Operation child = beginChild(ar =>
            {
                childResult = ar;
                if (Interlocked.Decrement(ref pendingSteps) == 0)
                {
                    childCallback(ar);
                }
            }) as Operation;
            SetChild(child);
            if (Interlocked.Decrement(ref pendingSteps) == 0)
            {
                childCallback(childResult);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the wait handle needs releasing, and only if AsyncWaitHandle created it; repeated
        /// calls return early.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing && OperationEvent != null)
            {
                OperationEvent.Dispose();
            }

            disposed = true;
        }

        /// <summary>
        /// Later calls return false and change nothing, so the first result wins.
        /// </summary>
        protected virtual bool InternalComplete(object response, OperationResult result, bool isAsyncCallback)
        {
            lock (OperationLock)
            {
                if (Completed)
                {
                    return false;
                }
                Completed = true;
                InnerResponse = response;

                Status.SetResult(result);

                if (OperationEvent != null)
                {
                    OperationEvent.Set();
                }
            }

            // The callback never runs while OperationLock is held; isAsyncCallback picks a
            // thread-pool thread or the current one.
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

        protected void InvokeCallback()
        {
            if (Callback != null)
            {
                Callback(this);
            }
        }
    }
}
