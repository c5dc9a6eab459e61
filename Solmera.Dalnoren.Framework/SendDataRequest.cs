using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Base of the protocol requests sent over a connection.
    /// </summary>
    public abstract class SendDataRequest
    {
        /// <summary>
        /// Leaves Info null, so readers of Info must allow for that.
        /// </summary>
        protected SendDataRequest(DateTime timestamp)
            : this(timestamp, null)
        {
        }

        /// <summary>
        /// Info is stored as given, null included; the dictionary is not copied.
        /// </summary>
        protected SendDataRequest(DateTime timestamp, Dictionary<string, object> info)
        {
            this.Timestamp = timestamp;
            this.Info = info;
        }

        /// <summary>
        /// Gets the time the request was made.
        /// </summary>
        public DateTime Timestamp { get; }

        /// <summary>
        /// Gets the caller's information attached to the request.
        /// </summary>
        public Dictionary<string, object> Info { get; }
    }
}
