namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Represents monitored object that got update.
    /// </summary>
    public class DataChangeNotification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataChangeNotification"/> class.
        /// </summary>
        /// <param name="name">Datachange name.</param>
        /// <param name="value">Datachange value.</param>
        public DataChangeNotification(string name, object value)
        {
            // Both values are stored as given, with no null check, and cannot change after
            // construction.
            this.Name = name;
            this.Value = value;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public object Value { get; }
    }
}
