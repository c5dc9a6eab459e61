namespace Solmera.Dalnoren.Fieldbus
{
    /// <summary>
    /// Holds a value of a value type in a reference, so that a field holding it can be volatile and
    /// null until the value is known (the message data session id of a Fieldbus device).
    /// </summary>
    /// <typeparam name="T">The value type held.</typeparam>
    public sealed class ValueTypeWrapper<T> where T : struct
    {
        /// <summary>
        /// Initializes a new instance holding <paramref name="value"/>.
        /// </summary>
        /// <param name="value">The value held.</param>
        public ValueTypeWrapper(T value)
        {
            // The value is fixed for the life of the instance, so a new value means a new wrapper
            // and swapping the reference replaces the whole value at once.
            this.Value = value;
        }

        /// <summary>
        /// Gets the value held.
        /// </summary>
        public T Value { get; }
    }
}
