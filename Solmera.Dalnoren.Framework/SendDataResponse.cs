using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Base of the protocol responses received over a connection.
    /// </summary>
    public abstract class SendDataResponse
    {
        /// <summary>
        /// Both values are stored as given; the timestamp comes from the caller and is not read
        /// from the clock here.
        /// </summary>
        protected SendDataResponse(AsyncStatus status, DateTime timestamp)
        {
            this.Status = status;
            this.Timestamp = timestamp;
        }

        /// <summary>
        /// Gets the status of the exchange.
        /// </summary>
        public AsyncStatus Status { get; }

        /// <summary>
        /// Gets the time the response was received.
        /// </summary>
        public DateTime Timestamp { get; }
    }
}
