using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// A communication channel to a device that queues requests by priority.
    /// </summary>
    public interface IConnection
    {
        /// <summary>
        /// Gets a value indicating whether the channel is open.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets a value indicating whether the device can be reached.
        /// </summary>
        bool IsOnline { get; }

        /// <summary>
        /// Opens the channel.
        /// </summary>
        bool Connect();

        /// <summary>
        /// Closes the channel.
        /// </summary>
        bool Disconnect();

        /// <summary>
        /// Queues the requests.
        /// </summary>
        IAsyncResult BeginSendData(List<SendDataRequest> requests, QueuePriority priority, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Waits for the requests and returns one response for each.
        /// </summary>
        List<SendDataResponse> EndSendData(IAsyncResult asyncResult);
    }
}
