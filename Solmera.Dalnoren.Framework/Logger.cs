using System;
using System.Globalization;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Formats trace messages and hands them on to the registered <see cref="ILogger"/>.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Gets or sets the logger the messages are handed on to; messages are dropped while it is null.
        /// </summary>
        public static ILogger Implementation { get; set; }

        /// <summary>
        /// Writes a formatted trace message.
        /// </summary>
        /// <param name="level">Trace level.</param>
        /// <param name="format">Message format.</param>
        /// <param name="args">Format arguments.</param>
        public static void Trace(TraceLevel level, string format, params object[] args)
        {
            // Read once into a local, so a concurrent reset to null between the check and the call
            // cannot throw.
            ILogger logger = Implementation;
            if (logger != null)
            {
                // Without arguments the format is passed on as it is, so braces need no escaping.
                // With arguments, a stray brace throws FormatException.
                logger.Trace(level, args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        /// <summary>
        /// Writes a formatted error message followed by the exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="format">Message format.</param>
        /// <param name="args">Format arguments.</param>
        public static void Trace(Exception exception, string format, params object[] args)
        {
            // The exception's ToString, including the stack trace, follows after a space. A null
            // exception adds only the space.
            Trace(TraceLevel.Error, (args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args)) + " " + exception);
        }
    }
}
