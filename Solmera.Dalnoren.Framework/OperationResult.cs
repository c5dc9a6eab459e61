namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The outcome of an <see cref="Operation"/>.
    /// </summary>
    public enum OperationResult
    {
        /// <summary>
        /// Undefined is 0, the value of an unset field. Completed is 1, Aborted 2, TimeoutElapsed 3
        /// and Error 4. Busy is set to the next value, 5.
        /// </summary>
        Undefined,
        Completed,
        /// <summary>
        /// Aliases share one value. A switch can list only one name per value, and ToString may
        /// give any of the names.
        /// </summary>
        Success = Completed,
        Ok = Completed,
        Aborted,
        TimeoutElapsed,
        Error,

        /// <summary>Same as <see cref="Completed"/>.</summary>
        Good = Completed,
        /// <summary>Same as <see cref="Completed"/>.</summary>
        Successful = Completed,

        /// <summary>
        /// The device was busy and did not carry out the operation; it may be tried again later.
        /// </summary>
        Busy = 5,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// Same as <see cref="Completed"/>.
        /// </summary>
        Succeeded = Completed,

        /// <summary>
        /// Same as <see cref="Aborted"/>.
        /// </summary>
        Cancelled = Aborted,

        /// <summary>
        /// Same as <see cref="Error"/>.
        /// </summary>
        Failed = Error
    }
}
