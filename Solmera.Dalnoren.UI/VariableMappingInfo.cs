namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A device variable a page can act on (for example simulate): its name, its index in the device's
    /// variable mapping, and the parameters that hold its value and its status.
    /// </summary>
    public class VariableMappingInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VariableMappingInfo"/> class.
        /// </summary>
        /// <param name="name">The name of the variable ("Level", "Distance", ...).</param>
        /// <param name="index">The index of the variable in the device's variable mapping.</param>
        /// <param name="valueParameter">The name of the parameter holding its value.</param>
        /// <param name="statusParameter">The name of the parameter holding its status.</param>
        public VariableMappingInfo(string name, uint index, string valueParameter, string statusParameter)
        {
            // The values are stored as given, with no check for null or empty names. They never
            // change afterwards.
            this.Name = name;
            this.Index = index;
            this.ValueParameter = valueParameter;
            this.StatusParameter = statusParameter;
        }

        /// <summary>
        /// Gets the name of the variable.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the index of the variable in the device's variable mapping.
        /// </summary>
        public uint Index { get; }

        /// <summary>
        /// Gets the name of the parameter holding the variable's value.
        /// </summary>
        public string ValueParameter { get; }

        /// <summary>
        /// Gets the name of the parameter holding the variable's status.
        /// </summary>
        public string StatusParameter { get; }
    }
}
