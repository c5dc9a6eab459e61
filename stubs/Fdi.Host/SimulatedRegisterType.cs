// Simulated HART device of the stand-in FDI host, for tests and the example host (not the vendor's code).

namespace Fdi.Host
{
    /// <summary>
    /// The two register spaces of the simulated Solmera HART device.
    /// </summary>
    public enum SimulatedRegisterType
    {
        /// <summary>
        /// Input registers: read only (command 210).
        /// </summary>
        Input,

        /// <summary>
        /// Holding registers: read (command 211) and written (command 212).
        /// </summary>
        Holding,
    }
}
