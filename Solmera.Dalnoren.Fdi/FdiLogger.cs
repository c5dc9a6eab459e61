/*
 * Forwards framework log messages to an FDI ITrace, tagging each with the classification string
 * given at construction. Framework trace levels are mapped to FDI event types, and anything the
 * ITrace throws is swallowed.
 */
using Fdi.Frame;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fdi
{
    /// <summary>
    /// Implements logger interface.
    /// Uses FDI tracing.
    /// </summary>
    public class FdiLogger : ILogger
    {
        /// <summary>
        /// Passed unchanged with every event.
        /// </summary>
        private readonly string classification;
        private readonly ITrace trace;

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="trace">Fdi engine base interface ITrace.</param>
        /// <param name="classification">Classification.</param>
        public FdiLogger(ITrace trace, string classification)
        {
            this.trace = trace;
            this.classification = classification;
        }

        /// <summary>
        /// Implements ILogger.
        /// </summary>
        /// <param name="level">Trace level.</param>
        /// <param name="message">Message.</param>
        public void Trace(TraceLevel level, string message)
        {
            // convert to FdiEngine traceEvent

            TraceEventTypes traceEvent = TraceEventTypes.Information;

            // With no ITrace, messages are dropped silently.
            if (trace != null)
            {
                // Levels without a case, such as TraceLevel.Debug, keep the Information default.
                // So a Debug message is traced as Information.
                switch (level)
                {
                    case TraceLevel.Error:
                        traceEvent = TraceEventTypes.Error;
                        break;
                    case TraceLevel.Info:
                        traceEvent = TraceEventTypes.Information;
                        break;
                    case TraceLevel.Warning:
                        traceEvent = TraceEventTypes.Warning;
                        break;
                    case TraceLevel.Critical:
                        traceEvent = TraceEventTypes.Critical;
                        break;
                }

                // The empty catch keeps logging from ever throwing into the caller.
                try
                {
                    trace.TraceEvent(traceEvent, classification, message);
                }
                catch
                {
                }
            }
        }
    }
}
