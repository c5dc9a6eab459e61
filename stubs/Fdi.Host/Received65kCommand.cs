// A 65k command received by a simulated device of the stand-in FDI host, for tests and the example host (not the vendor's code).

namespace Fdi.Host
{
    /// <summary>
    /// A Solmera "65k" command the simulated device received (a write of holding registers 65000, 65002, 65004).
    /// </summary>
    public class Received65kCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Received65kCommand"/> class.
        /// </summary>
        /// <param name="command">The 65k command number (register 65000).</param>
        /// <param name="parameter1">The first parameter (register 65002).</param>
        /// <param name="parameter2">The second parameter (register 65004).</param>
        public Received65kCommand(uint command, uint parameter1, uint parameter2)
        {
            this.Command = command;
            this.Parameter1 = parameter1;
            this.Parameter2 = parameter2;
        }

        /// <summary>
        /// Gets the 65k command number.
        /// </summary>
        public uint Command { get; }

        /// <summary>
        /// Gets the first parameter.
        /// </summary>
        public uint Parameter1 { get; }

        /// <summary>
        /// Gets the second parameter.
        /// </summary>
        public uint Parameter2 { get; }
    }
}
