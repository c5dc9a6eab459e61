using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Base of the connections: queues the requests by priority; a derived class opens the channel
    /// and dispatches the queue.
    /// </summary>
    public abstract class ConnectionBase : IConnection
    {
        #region Constructors

        protected ConnectionBase()
        {
            this.SendDataLock = new object();
            this.Queue = new PrioritizedQueue<SendDataItem>();
            // The flag starts set, so before any item is handled a wait on it returns at once.
            this.QueueDispatcherInactiveFlag = new ManualResetEvent(true);
            this.QueueDispatcher = new BackgroundWorker();
            // The worker is only wired here; nothing in this class starts it.
            this.QueueDispatcher.DoWork += this.OnQueueDispatcher;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the time in milliseconds to wait for the channel.
        /// </summary>
        public int DefaultTimeout { get; set; } = 30000;

        /// <seealso cref="IConnection.IsConnected"/>
        public bool IsConnected { get; protected set; }

        /// <seealso cref="IConnection.IsOnline"/>
        public bool IsOnline
        {
            get
            {
                return this.GetIsOnlineFlag();
            }
        }

        protected object SendDataLock { get; }

        protected PrioritizedQueue<SendDataItem> Queue { get; }

        protected BackgroundWorker QueueDispatcher { get; }

        /// <summary>
        /// Gets the flag that is set while the dispatcher handles no item.
        /// </summary>
        protected ManualResetEvent QueueDispatcherInactiveFlag { get; }

        #endregion

        #region Public methods

        /// <seealso cref="IConnection.Connect"/>
        public abstract bool Connect();

        /// <seealso cref="IConnection.Disconnect"/>
        public abstract bool Disconnect();

        /// <seealso cref="IConnection.BeginSendData"/>
        public IAsyncResult BeginSendData(List<SendDataRequest> requests, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            // A null list throws, but an empty one is accepted.
            if (requests == null)
            {
                throw new ArgumentNullException("requests");
            }

            var items = new List<SendDataItem>();
            foreach (SendDataRequest request in requests)
            {
                items.Add(new SendDataItem(request));
            }

            var operation = new QueueOperation<SendDataItem>(items, priority, int.MaxValue, callback, asyncState);

            // For every caller that takes SendDataLock, the connected check and the enqueue happen
            // as one step.
            lock (this.SendDataLock)
            {
                // A closed connection or a refused enqueue cancels the operation instead of
                // throwing, so the caller still gets an operation back.
                if (!this.IsConnected || !this.Queue.Enqueue(operation))
                {
                    Logger.Trace(TraceLevel.Warning, "Request not queued: the connection is closed.");
                    operation.Cancel();
                }
                else if (items.Count == 0)
                {
                    // With no items the dispatcher has nothing to finish, so the operation is
                    // validated here instead.
                    operation.ValidateItems();
                }
            }

            return operation;
        }

        /// <seealso cref="IConnection.EndSendData"/>
        public List<SendDataResponse> EndSendData(IAsyncResult asyncResult)
        {
            var operation = asyncResult as QueueOperation<SendDataItem>;
            if (operation == null)
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            // This blocks with no timeout until the operation is signalled.
            operation.AsyncWaitHandle.WaitOne();

            var responses = new List<SendDataResponse>();
            foreach (QueueOperationItem<SendDataItem> item in operation.Items)
            {
                // There is one response per item, in order. An item left without a response gets
                // an Error response, so the list never holds null.
                responses.Add(item.InnerItem.Response ?? this.GetEmptyResponse(AsyncStatus.Error));
            }

            return responses;
        }

        #endregion

        #region Non-public methods

        /// <summary>
        /// Takes the queued items and sends them while the connection is open.
        /// </summary>
        protected abstract void OnQueueDispatcher(object sender, DoWorkEventArgs args);

        /// <summary>
        /// Returns the online state of the device.
        /// </summary>
        protected abstract bool GetIsOnlineFlag();

        /// <summary>
        /// Creates a response that carries only a status.
        /// </summary>
        protected abstract SendDataResponse GetEmptyResponse(AsyncStatus status);

        #endregion
    }
}
