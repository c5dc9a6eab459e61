namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// How the items of a subscription are kept up to date.
    /// </summary>
    public enum SubscriptionMode
    {
        /// <summary>
        /// The subscription manager reads the items at the update rate.
        /// </summary>
        Poll,

        /// <summary>
        /// The items are only reported when they are read by others.
        /// </summary>
        Monitor,

        /// <summary>
        /// The subscription manager reads the items at the update rate (same as <see cref="Poll"/>).
        /// </summary>
        Normal = Poll,

        /// <summary>
        /// The subscription manager reads all items at the update rate (same as <see cref="Poll"/>).
        /// </summary>
        AllImmediate = Poll,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// Same as <see cref="Poll"/>.
        /// </summary>
        Cyclic = Poll,

        /// <summary>
        /// Same as <see cref="Poll"/>.
        /// </summary>
        Periodic = Poll,

        /// <summary>
        /// Same as <see cref="Poll"/>.
        /// </summary>
        Polled = Poll,

        // Names used by the GARTAREX Fieldbus UIP.

        /// <summary>
        /// The items are read at the fixed update rate (same as <see cref="Poll"/>).
        /// </summary>
        FixedRate = Poll,

        /// <summary>
        /// The items are read at the update rate for as long as the subscription lives (same as <see cref="Poll"/>).
        /// </summary>
        Always = Poll,

        /// <summary>
        /// The items are read at the update rate in the background (same as <see cref="Poll"/>).
        /// </summary>
        Background = Poll,

        // Names used by the GARTAREX HART UIP.

        /// <summary>
        /// The values and their statuses are read at the update rate (same as <see cref="Poll"/>).
        /// </summary>
        ValueStatus = Poll,
        /// <summary>
        /// Same as <see cref="Poll"/>.
        /// </summary>
        Enabled = Poll,
        /// <summary>
        /// The items are read again and again at the update rate (same as <see cref="Poll"/>).
        /// </summary>
        Recurring = Poll
    }
}
