// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: FdiLogger.

namespace Fdi.Frame
{
    /// <summary>
    /// The host's trace sink.
    /// </summary>
    public interface ITrace
    {
        /// <summary>
        /// Writes one trace event.
        /// </summary>
        /// <param name="eventType">Kind of the event.</param>
        /// <param name="classification">Classification (source) of the event.</param>
        /// <param name="message">The message.</param>
        void TraceEvent(TraceEventTypes eventType, string classification, string message);
    }
}
