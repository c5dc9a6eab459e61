namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Represents device command in SOLMERA 6.5k protocol.
    /// </summary>
    public class Solmera65kCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Solmera65kCommand"/> class.
        /// </summary>
        /// <param name="name">Command name.</param>
        /// <param name="commandNumber">Command number.</param>
        /// <param name="firstArgType">First argument of the command.</param>
        /// <param name="firstArgDefault">First argument default value.</param>
        /// <param name="secondArgType">Second argument of the command.</param>
        /// <param name="secondArgDefault">Second argument default value.</param>
        public Solmera65kCommand(
            string name,
            uint commandNumber,
            string firstArgType,
            string firstArgDefault,
            string secondArgType,
            string secondArgDefault)
        {
            // Values are stored as given with no validation, so null or empty type and default
            // strings pass through unchanged.
            Name = name;
            CommandNumber = commandNumber;
            // Each argument is a pair of a type string and a default string. The pairs stay tied
            // to their position, first then second, whatever order the properties are declared in.
            FirstArgType = firstArgType;
            FirstArgDefault = firstArgDefault;
            SecondArgType = secondArgType;
            SecondArgDefault = secondArgDefault;
        }

        /// <summary>
        /// Gets the command name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the command number.
        /// </summary>
        public uint CommandNumber { get; }
        
        /// <summary>
        /// Gets the first argument of the command.
        /// </summary>
        public string FirstArgType { get; }

        /// <summary>
        /// Gets the second argument of the command.
        /// </summary>
        public string SecondArgType { get; }

        /// <summary>
        /// Gets the first argument default value.
        /// </summary>
        public string FirstArgDefault { get; }

        /// <summary>
        /// Gets the second argument default value.
        /// </summary>
        public string SecondArgDefault { get; }
    }
}
