namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The priority of a queued device operation; lower values are served first.
    /// </summary>
    public enum QueuePriority
    {
        /// <summary>
        /// RealTime is 0, so a priority that was never set is served first. The numbers, not the
        /// order of declaration, decide the order of service.
        /// </summary>
        RealTime = 0,
        High = 1,
        Normal = 2,
        Low = 3,
        /// <summary>
        /// Background is the same value as Low, and 3 is the lowest level. Every other name below
        /// aliases one of these four, so a queue cannot tell them apart.
        /// </summary>
        Background = Low,

        /// <summary>
        /// Served before all others (same as <see cref="RealTime"/>).
        /// </summary>
        Immediate = RealTime,

        /// <summary>
        /// A request the caller waits for (same as <see cref="High"/>).
        /// </summary>
        Sync = High,

        /// <summary>
        /// A request the caller waits for (same as <see cref="High"/>).
        /// </summary>
        Blocking = High,

        /// <summary>
        /// A command or read whose outcome the user waits for (same as <see cref="High"/>).
        /// </summary>
        Checksum = High,

        /// <summary>
        /// A command or read whose outcome the user waits for (same as <see cref="High"/>).
        /// </summary>
        PriorityEnlisted = High,

        /// <summary>
        /// Same as <see cref="Normal"/>.
        /// </summary>
        Medium = Normal,

        /// <summary>
        /// A read of raw data from the device's registers (same as <see cref="Normal"/>).
        /// </summary>
        SerialCommunicationInterfaceRead = Normal,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// Same as <see cref="RealTime"/>.
        /// </summary>
        Critical = RealTime,

        /// <summary>
        /// Ahead of all others: same as <see cref="RealTime"/>.
        /// </summary>
        InsertFirst = RealTime,

        /// <summary>
        /// A request the user waits for: same as <see cref="High"/>.
        /// </summary>
        UiHigh = High,

        /// <summary>
        /// A request the user waits for: same as <see cref="High"/>.
        /// </summary>
        UserAndWait = High,

        /// <summary>
        /// A page's refresh: same as <see cref="Normal"/>.
        /// </summary>
        View = Normal,

        // Names used by the GARTAREX HART UIP.

        /// <summary>
        /// Same as <see cref="Normal"/>.
        /// </summary>
        Output = Normal
    }
}
