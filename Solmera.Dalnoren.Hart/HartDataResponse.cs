using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Hart
{
    /// <summary>
    /// The device's reply to a HART command.
    /// </summary>
    public class HartDataResponse : SendDataResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HartDataResponse"/> class, received now.
        /// </summary>
        /// <param name="commandData">The command number and reply data: response code, device status, data.</param>
        /// <param name="status">The status of the exchange.</param>
        public HartDataResponse(HartCommandData commandData, AsyncStatus status)
            : this(commandData, status, DateTime.Now)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HartDataResponse"/> class.
        /// </summary>
        /// <param name="commandData">The command number and reply data: response code, device status, data.</param>
        /// <param name="status">The status of the exchange.</param>
        /// <param name="timestamp">The time the reply was received.</param>
        public HartDataResponse(HartCommandData commandData, AsyncStatus status, DateTime timestamp)
            : base(status, timestamp)
        {
            // The two-argument constructor stamps the local time at construction. Pass a timestamp
            // when the reply time is known earlier.
            this.CommandData = commandData;
        }

        /// <summary>
        /// Gets the command number and reply data: response code, device status, data.
        /// </summary>
        public HartCommandData CommandData { get; }
    }
}
