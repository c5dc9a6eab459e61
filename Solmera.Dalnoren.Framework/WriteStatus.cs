namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The outcome of writing one parameter.
    /// </summary>
    public enum WriteStatus
    {
        /// <summary>
        /// Only five distinct values (0 to 4); every later name is an alias. A switch allows one
        /// case per value, and ToString may give any name sharing it. None is also a WriteResult's
        /// status before SetResult.
        /// </summary>
        None,
        Completed,
        Unknown,
        /// <summary>
        /// Names for a missing parameter map here, not to InvalidName; names for a failed write map
        /// to Unknown.
        /// </summary>
        NotSupported,
        InvalidName,

        /// <summary>
        /// The value was written (same as <see cref="Completed"/>).
        /// </summary>
        Ok = Completed,

        /// <summary>
        /// The value was written (same as <see cref="Completed"/>).
        /// </summary>
        Success = Completed,

        /// <summary>
        /// The write failed (same as <see cref="Unknown"/>).
        /// </summary>
        Error = Unknown,

        // Names used by the Fieldbus device and data service.
        /// <summary>The write is not finished yet (same as <see cref="None"/>).</summary>
        Uncompleted = None,
        /// <summary>The write failed (same as <see cref="Unknown"/>).</summary>
        Failure = Unknown,
        /// <summary>The device has no such parameter: nothing was written (same as <see cref="NotSupported"/>).</summary>
        NoOperation = NotSupported,
        /// <summary>The device has no such parameter (same as <see cref="NotSupported"/>).</summary>
        NoSuchParameter = NotSupported,
        /// <summary>The value was written (same as <see cref="Completed"/>).</summary>
        Good = Completed,

        /// <summary>
        /// The value was written (same as <see cref="Completed"/>).
        /// </summary>
        Successful = Completed,

        /// <summary>
        /// The value could not be written (same as <see cref="Unknown"/>).
        /// </summary>
        InvalidWriteValue = Unknown,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// The device did not take the value: same as <see cref="Unknown"/>.
        /// </summary>
        InvalidData = Unknown,

        // Names used by the GARTAREX HART UIP.

        /// <summary>
        /// The value could not be written (same as <see cref="Unknown"/>).
        /// </summary>
        Failed = Unknown
    }
}
