using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The result of writing one parameter.
    /// </summary>
    public class WriteResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteResult"/> class for the value to write, not yet written.
        /// </summary>
        public WriteResult(string name, object value)
        {
            // Until SetResult is called, Status stays None, ValueWritten null and Timestamp the
            // default DateTime.
            this.Name = name;
            this.Value = value;
            this.Status = WriteStatus.None;
        }

        /// <summary>
        /// Gets the parameter name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the value to write.
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// Gets the value the device took.
        /// </summary>
        public object ValueWritten { get; private set; }

        /// <summary>
        /// Gets the write status.
        /// </summary>
        public WriteStatus Status { get; private set; }

        /// <summary>
        /// Gets the time of the write.
        /// </summary>
        public DateTime Timestamp { get; private set; }

        /// <summary>
        /// Sets the outcome of the write.
        /// </summary>
        public void SetResult(object valueWritten, WriteStatus status, DateTime timestamp)
        {
            // Each call overwrites the previous outcome; the last call wins.
            this.ValueWritten = valueWritten;
            this.Status = status;
            this.Timestamp = timestamp;
        }

        public override string ToString()
        {
            // Before SetResult, ValueWritten is null, which concatenation prints as empty text,
            // e.g. "Speed, None, ".
            return this.Name + ", " + this.Status + ", " + this.ValueWritten;
        }
    }
}
