namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Receives the trace messages of the <see cref="Logger"/>.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Writes a trace message.
        /// </summary>
        /// <param name="level">Trace level.</param>
        /// <param name="message">Message.</param>
        void Trace(TraceLevel level, string message);
    }
}
