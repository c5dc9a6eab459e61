using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Hart
{
    /// <summary>
    /// A HART command to send to the device.
    /// </summary>
    public class HartDataRequest : SendDataRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HartDataRequest"/> class, made now.
        /// </summary>
        /// <param name="commandData">The command number and request data.</param>
        public HartDataRequest(HartCommandData commandData)
            : base(DateTime.Now)
        {
            // The timestamp is the local time when the request object is built, not when it is
            // sent.
            this.CommandData = commandData;
        }

        /// <summary>
        /// Gets the command number and request data.
        /// </summary>
        public HartCommandData CommandData { get; }
    }
}
