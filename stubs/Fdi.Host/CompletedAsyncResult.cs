// Stand-in FDI host for tests and the example host (not the vendor's code).

using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Fdi.Host
{
    /// <summary>
    /// An asynchronous operation of the stand-in host; the host does all work at once, so it is complete when returned.
    /// </summary>
    internal sealed class CompletedAsyncResult : IAsyncResult
    {
        private readonly ManualResetEvent waitHandle = new ManualResetEvent(true);
        private readonly object result;
        private readonly Exception error;

        private CompletedAsyncResult(object asyncState, object result, Exception error)
        {
            this.AsyncState = asyncState;
            this.result = result;
            this.error = error;
        }

        /// <summary>
        /// Gets the user state of the operation.
        /// </summary>
        public object AsyncState { get; }

        /// <summary>
        /// Gets a wait handle that is always signaled.
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get { return this.waitHandle; }
        }

        /// <summary>
        /// Gets a value indicating whether the operation completed synchronously (always true).
        /// </summary>
        public bool CompletedSynchronously
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the operation has completed (always true).
        /// </summary>
        public bool IsCompleted
        {
            get { return true; }
        }

        /// <summary>
        /// Runs the operation, keeps its result or exception and calls the callback.
        /// </summary>
        /// <param name="operation">The work to do.</param>
        /// <param name="callback">Called after the work; may be null.</param>
        /// <param name="asyncState">User state of the operation.</param>
        /// <returns>The completed operation.</returns>
        public static IAsyncResult Run(Func<object> operation, AsyncCallback callback, object asyncState)
        {
            object result = null;
            Exception error = null;

            try
            {
                result = operation();
            }
            catch (Exception ex)
            {
                error = ex;
            }

            var asyncResult = new CompletedAsyncResult(asyncState, result, error);

            if (callback != null)
            {
                callback(asyncResult);
            }

            return asyncResult;
        }

        /// <summary>
        /// Ends an operation: returns its result or throws its exception.
        /// </summary>
        /// <param name="asyncResult">The operation returned by <see cref="Run"/>.</param>
        /// <returns>The result of the operation.</returns>
        public static object End(IAsyncResult asyncResult)
        {
            var completed = asyncResult as CompletedAsyncResult;
            if (completed == null)
            {
                throw new ArgumentException("The operation was not started by this host.", nameof(asyncResult));
            }

            if (completed.error != null)
            {
                ExceptionDispatchInfo.Capture(completed.error).Throw();
            }

            return completed.result;
        }
    }
}
