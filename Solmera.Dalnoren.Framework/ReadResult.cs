using System;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The result of reading one parameter.
    /// </summary>
    public class ReadResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadResult"/> class for the parameter, not yet read.
        /// </summary>
        public ReadResult(string name)
        {
            // The name is not checked and may be null.
            this.Name = name;
            // Until SetResult runs, Value stays null and Timestamp holds DateTime.MinValue.
            this.Status = ReadStatus.None;
        }

        /// <summary>
        /// Gets the parameter name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the value read.
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Gets the read status.
        /// </summary>
        public ReadStatus Status { get; private set; }

        /// <summary>
        /// Gets the time of the read.
        /// </summary>
        public DateTime Timestamp { get; private set; }

        /// <summary>
        /// Sets the outcome of the read.
        /// </summary>
        public void SetResult(object value, ReadStatus status, DateTime timestamp)
        {
            // Each call overwrites all three, and nothing checks that the status fits the value.
            this.Value = value;
            this.Status = status;
            this.Timestamp = timestamp;
        }

        public override string ToString()
        {
            // A null Value prints as nothing after the last comma.
            return this.Name + ", " + this.Status + ", " + this.Value;
        }
    }
}
