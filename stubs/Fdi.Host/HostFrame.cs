// Stand-in FDI host for tests and the example host (not the vendor's code).

using System.Collections.Generic;
using Fdi.Frame;

namespace Fdi.Host
{
    /// <summary>
    /// The stand-in host's frame; it also takes the trace events of the UIP (for FdiLogger).
    /// </summary>
    public class HostFrame : IFrame, ITrace
    {
        private readonly List<string> messages = new List<string>();

        /// <summary>
        /// Gets a copy of the trace messages received so far ("Type classification: message").
        /// </summary>
        public IList<string> Messages
        {
            get
            {
                lock (this.messages)
                {
                    return this.messages.ToArray();
                }
            }
        }

        /// <summary>
        /// Keeps one trace event.
        /// </summary>
        /// <param name="eventType">Kind of the event.</param>
        /// <param name="classification">Classification (source) of the event.</param>
        /// <param name="message">The message.</param>
        public void TraceEvent(TraceEventTypes eventType, string classification, string message)
        {
            lock (this.messages)
            {
                this.messages.Add(eventType + " " + classification + ": " + message);
            }
        }
    }
}
