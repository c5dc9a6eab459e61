namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// A parameter name with the value to write to it.
    /// </summary>
    public class WriteSpecifier
    {
        /// <summary>
        /// Neither argument is checked; a null name or value is kept as given.
        /// </summary>
        public WriteSpecifier(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
