/*
 * Opens, runs and closes a request channel to a device through an FDI IDeviceAccess. Connect
 * retries InternalConnect, which first takes a lock on the root node and then opens direct access,
 * waiting up to DefaultTimeout for each step, and only then sets IsConnected and starts the queue
 * dispatcher. The dispatcher loop takes queued items one by one, passes each request to the
 * derived ProcessFdiRequestItem (which calls TransferFdiRequest), and completes the item with the
 * response. Disconnect reverses this order: it stops and drains the dispatcher, ends direct
 * access, then releases the lock.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Fdi.DeviceAccess;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fdi
{
    /// <summary>
    /// Base class for all connection objects based on FDI.
    /// </summary>
    public abstract class FdiConnectionBase : ConnectionBase
    {
        #region Data

        /// <summary>
        /// Upper bound on InternalConnect calls made by one Connect call.
        /// </summary>
        private const int MaximumConnectionAttemptsCount = 30;
        /// <summary>
        /// Pause in milliseconds between failed attempts, passed to Thread.Sleep.
        /// </summary>
        private const int ReconnectionDelay = 1000;

        /// <summary>
        /// Never reassigned after construction. InternalConnect and GetIsOnlineFlag check it for
        /// null before use.
        /// </summary>
        private readonly IDeviceAccess deviceAccess;

        #endregion

        #region Constructors

        /// <summary>
        /// C'tor
        /// </summary>
        public FdiConnectionBase(IDeviceAccess deviceAccess)
        {
            this.deviceAccess = deviceAccess;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Implements ConnectionBase.
        /// Connects the device or host.
        /// </summary>
        /// <returns>'True' if the connection was opened successfully. Otherwise - 'False'.</returns>
        public override bool Connect()
        {
            bool isConnected = false;
            // The counter starts at 1 and is incremented after each attempt. With a maximum of 30,
            // attempts 1 to 30 run, and the loop stops once the counter reaches 31.
            int connectionAttemptsCount = 1;

            while (!isConnected && connectionAttemptsCount <= MaximumConnectionAttemptsCount)
            {
                Logger.Trace(TraceLevel.Info, "Starting connection to device, attempt number is {0}", connectionAttemptsCount);

                isConnected = InternalConnect();

                connectionAttemptsCount++;

                // The pause applies only while the device reports online. For an offline device,
                // all 30 attempts run back to back. For an online device that keeps failing, up to
                // 30 one-second pauses are added on top of the timeouts.
                if (!isConnected && IsOnline)
                {
                    Thread.Sleep(ReconnectionDelay);
                }
            }

            return isConnected;
        }

        /// <summary>
        /// Implements ConnectionBase.
        /// Disconnects the device or host.
        /// </summary>
        /// <returns>'True' if the disconnection was successful. Otherwise - 'False'.</returns>
        public override bool Disconnect()
        {
            // Calling Disconnect when already disconnected counts as success.
            if (!IsConnected)
            {
                Logger.Trace(TraceLevel.Warning, "Already disconnected.");

                return true;
            }

            // Clearing IsConnected ends the dispatcher's while loop after its current pass. The
            // WaitOne then blocks until that pass sets QueueDispatcherInactiveFlag, so no item is
            // still being processed when the queue is drained.
            lock (SendDataLock)
            {
                IsConnected = false;

                // wait while queue is proceeded
                QueueDispatcherInactiveFlag.WaitOne();

                // skip all requests in queue
                for (var item = Queue.Dequeue(); item != null; item = Queue.Dequeue())
                {
                    item.Skip(true);
                }
            }

            // close the channel
            try
            {
                IAsyncResult result = null;

                // Direct access is closed before the lock is released, the reverse of the order
                // used in InternalConnect.
                result = deviceAccess.DirectAccess.BeginExitDirectAccess(true, OnComplete, null);

                if (result == null)
                {
                    return false;
                }

                // If the wait times out, the method returns false without calling the matching End
                // method.
                result.AsyncWaitHandle.WaitOne(DefaultTimeout);

                if (!result.IsCompleted)
                {
                    return false;
                }

                deviceAccess.DirectAccess.EndExitDirectAccess(result);

                result = null;

                result = deviceAccess.AccessControl.BeginExitLock(new NodeSpecifier("/", deviceAccess.OnlineAccessAvailable), OnComplete, null);

                if (result == null)
                {
                    return false;
                }

                result.AsyncWaitHandle.WaitOne(DefaultTimeout);

                if (!result.IsCompleted)
                {
                    return false;
                }

                deviceAccess.AccessControl.EndExitLock(result);

                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the Begin or End calls is logged and reported as a failed
                // disconnection.
                Logger.Trace(ex, "Disconnection error.");

                return false;
            }
        }

        #endregion

        #region Non-public methods

        /// <summary>
        /// Processes single FDI request and server's answer.
        /// </summary>
        /// <param name="request">Request.</param>
        /// <returns>Response.</returns>
        protected abstract SendDataResponse ProcessFdiRequestItem(SendDataRequest request);

        /// <summary>
        /// Reopen FDI communication channel(s).
        /// </summary>
        /// <returns></returns>
        internal bool InternalConnect()
        {
            // Returns true at once if already connected, so the dispatcher is not started a second
            // time.
            if (IsConnected)
            {
                Logger.Trace(TraceLevel.Warning, "Already connected.");

                return true;
            }

            // Init connection channel(s).
            try
            {
                IAsyncResult result = null;

                if (deviceAccess == null)
                {
                    Logger.Trace(TraceLevel.Warning, "Connection error.");

                    return false;
                }

                // The root-node lock must be held before direct access is initialised. Both calls
                // use the same "DA" argument.
                result = deviceAccess.AccessControl.BeginInitLock(new NodeSpecifier("/", deviceAccess.OnlineAccessAvailable), "DA", OnComplete, null);

                if (result == null)
                {
                    return false;
                }

                // Same pattern as Disconnect: wait up to DefaultTimeout, and return false without
                // calling End if the call is still running. Exceptions thrown by End are caught
                // below.
                result.AsyncWaitHandle.WaitOne(DefaultTimeout);

                if (!result.IsCompleted)
                {
                    return false;
                }

                deviceAccess.AccessControl.EndInitLock(result);

                result = null;

                result = deviceAccess.DirectAccess.BeginInitDirectAccess("DA", OnComplete, null);

                if (result == null)
                {
                    return false;
                }

                result.AsyncWaitHandle.WaitOne(DefaultTimeout);

                if (!result.IsCompleted)
                {
                    return false;
                }

                deviceAccess.DirectAccess.EndInitDirectAccess(result);

                // IsConnected must be true before the worker starts, because OnQueueDispatcher
                // loops only while IsConnected is set. With the order reversed, the worker would
                // exit at once.
                IsConnected = true;

                QueueDispatcher.RunWorkerAsync();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Trace(ex, "Connection error.");

                // Resets the flag so a failed attempt never leaves the connection marked as open.
                IsConnected = false;

                return false;
            }
        }

        /// <summary>
        /// Processes queue items.
        /// </summary>
        protected override void OnQueueDispatcher(object sender, DoWorkEventArgs args)
        {
            while (IsConnected)
            {
                // The flag is Reset at the start of each pass and Set at the end. Disconnect waits
                // on it to know that no pass is in progress.
                QueueDispatcherInactiveFlag.Reset();

                if (Queue.Count > 0)
                {
                    Logger.Trace(TraceLevel.Debug, "Dispatcher process queue item.");

                    QueueOperationItem<SendDataItem> queueItem = Queue.Dequeue();

                    if (queueItem != null)
                    {
                        // If ProcessFdiRequestItem throws or returns null, the finally block
                        // substitutes GetEmptyResponse(AsyncStatus.Error). Complete(true) runs in
                        // every case, so each dequeued item is finished.
                        bool responseCreated = false;
                        try
                        {
                            SendDataResponse response = ProcessFdiRequestItem(queueItem.InnerItem.Request);

                            if(response != null)
                            {
                              queueItem.InnerItem.Response = response;
                              responseCreated = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Trace(ex, "Sending data error.");
                        }
                        finally
                        {
                            if (!responseCreated)
                            {
                                queueItem.InnerItem.Response = GetEmptyResponse(AsyncStatus.Error);
                            }

                            queueItem.Complete(true);
                        }
                    }
                }
                else
                {
                    Logger.Trace(TraceLevel.Debug, "Dispatcher inactive.");

                    // go to sleep for waiting items
                    Thread.Sleep(50);
                }

                QueueDispatcherInactiveFlag.Set();
            }
        }

        /// <summary>
        /// Communication function with FDI - sends FDI request and returns its response.
        /// </summary>
        /// <param name="request">Request to send.</param>
        /// <returns>Response.</returns>
        protected string TransferFdiRequest(string request)
        {
            // Unlike the connect and disconnect steps, EndTransfer is called whether or not the
            // wait timed out. Any exception it throws reaches the catch in OnQueueDispatcher.
            IAsyncResult result = deviceAccess.DirectAccess.BeginTransfer(request, OnComplete, null);

            result.AsyncWaitHandle.WaitOne(DefaultTimeout);

            return deviceAccess.DirectAccess.EndTransfer(result);
        }

        /// <summary>
        /// Returns actual online state of the DD.
        /// </summary>
        /// <returns>Online state of the DD.</returns>
        protected override bool GetIsOnlineFlag()
        {
            // Reports offline when there is no device access object.
            return deviceAccess != null && deviceAccess.OnlineAccessAvailable;
        }

        /// <summary>
        /// This callback is queried when a requested process has completed asynchronously.
        /// </summary>
        /// <param name="ar">Asynchronous result object.</param>
        protected virtual void OnComplete(IAsyncResult ar)
        {
        }

        #endregion
    }
}
