// Stand-in for the FDI host interface (not the vendor's code), written from its callers in this repository.
// Callers: FdiLogger; UserInterfaceBase (TraceLevel property).

namespace Fdi.Frame
{
    /// <summary>
    /// Kinds of trace events.
    /// </summary>
    public enum TraceEventTypes
    {
        /// <summary>
        /// Fatal error.
        /// </summary>
        Critical = 1,

        /// <summary>
        /// Recoverable error.
        /// </summary>
        Error = 2,

        /// <summary>
        /// Warning.
        /// </summary>
        Warning = 4,

        /// <summary>
        /// Information.
        /// </summary>
        Information = 8,
    }
}
