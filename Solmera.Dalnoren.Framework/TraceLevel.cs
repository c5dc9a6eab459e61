namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Severity of a trace message.
    /// </summary>
    public enum TraceLevel
    {
        /// <summary>
        /// Declared from most to least severe, so Critical is 0. The aliases below share the value
        /// of Debug or Info, and ToString may give any name sharing a value.
        /// </summary>
        Critical,
        Error,
        Warning,
        Info,
        Debug,

        /// <summary>
        /// Service details such as the 65k commands sent (same as <see cref="Debug"/>).
        /// </summary>
        Service = Debug,

        /// <summary>
        /// Data exchanged with the device (same as <see cref="Debug"/>).
        /// </summary>
        Data = Debug,

        /// <summary>Details (same as <see cref="Debug"/>).</summary>
        Detail = Debug,
        /// <summary>Details (same as <see cref="Debug"/>).</summary>
        Verbose = Debug,

        /// <summary>Debug messages of the user interface (same as <see cref="Debug"/>).</summary>
        UiDebug = Debug,

        /// <summary>Notable events (same as <see cref="Info"/>).</summary>
        Notification = Info
    }
}
