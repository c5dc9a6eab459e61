namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The outcome of reading one parameter.
    /// </summary>
    public enum ReadStatus
    {
        /// <summary>
        /// None is 0, the status of a result not yet read. The base names take 0 to 4 in order, and
        /// every alias below points at one of them, so a member inserted here would change the
        /// aliases.
        /// </summary>
        None,
        /// <summary>
        /// Ok and OK are separate names of this value, kept apart by case.
        /// </summary>
        Completed,
        /// <summary>
        /// Every failure name (Error, NoResponse, CommFailure, InvalidReading and the rest) is this
        /// one value, so a result cannot tell them apart. Likewise, None covers both Uncompleted
        /// and UserDisconnect.
        /// </summary>
        Unknown,
        NotSupported,
        /// <summary>
        /// InvalidName has no alias. The names for a missing parameter (NoSuchParameter,
        /// NotSupportedByDevice) are NotSupported, so a test for either value misses the other.
        /// </summary>
        InvalidName,

        /// <summary>
        /// The value was read (same as <see cref="Completed"/>).
        /// </summary>
        Ok = Completed,

        /// <summary>
        /// The value was read (same as <see cref="Completed"/>).
        /// </summary>
        Success = Completed,

        /// <summary>
        /// The read failed (same as <see cref="Unknown"/>).
        /// </summary>
        Error = Unknown,

        /// <summary>
        /// The device's answer could not be taken as the value (same as <see cref="Unknown"/>).
        /// </summary>
        Error_DataAcquisition = Unknown,

        // Names used by the Fieldbus device and data service.
        /// <summary>The read is not finished yet (same as <see cref="None"/>).</summary>
        Uncompleted = None,
        /// <summary>The read failed (same as <see cref="Unknown"/>).</summary>
        Failure = Unknown,
        /// <summary>The device has no such parameter: nothing was read (same as <see cref="NotSupported"/>).</summary>
        NoOperation = NotSupported,
        /// <summary>The device has no such parameter (same as <see cref="NotSupported"/>).</summary>
        NoSuchParameter = NotSupported,
        /// <summary>The value was read (same as <see cref="Completed"/>).</summary>
        Good = Completed,

        /// <summary>
        /// The value was read (same as <see cref="Completed"/>).
        /// </summary>
        OK = Completed,

        /// <summary>
        /// The value was read (same as <see cref="Completed"/>).
        /// </summary>
        Successful = Completed,

        /// <summary>
        /// The device's answer could not be taken as the value (same as <see cref="Unknown"/>).
        /// </summary>
        InvalidReading = Unknown,

        /// <summary>
        /// The device did not answer the read (same as <see cref="Unknown"/>).
        /// </summary>
        NoResponse = Unknown,

        /// <summary>
        /// The read failed (same as <see cref="Unknown"/>).
        /// </summary>
        FailedBitError = Unknown,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// Same as <see cref="Completed"/>.
        /// </summary>
        Succeeded = Completed,

        /// <summary>
        /// Not read: the user disconnected (same as <see cref="None"/>).
        /// </summary>
        UserDisconnect = None,

        // Names used by the FENVANOR HART UIP.

        /// <summary>
        /// The device refused the read or its answer was no value (same as <see cref="Unknown"/>).
        /// </summary>
        Unallowed = Unknown,

        // Names used by the GARTAREX Fieldbus UIP.

        /// <summary>
        /// The device has no such parameter (same as <see cref="NotSupported"/>).
        /// </summary>
        NotSupportedByDevice = NotSupported,

        // Names used by the GARTAREX HART UIP.

        /// <summary>
        /// The value was read (same as <see cref="Completed"/>).
        /// </summary>
        ResultOk = Completed,
        /// <summary>
        /// The result holds the value read (same as <see cref="Completed"/>).
        /// </summary>
        Value = Completed,
        /// <summary>
        /// The device did not answer the read (same as <see cref="Unknown"/>).
        /// </summary>
        CommFailure = Unknown,
        /// <summary>
        /// The value could not be read (same as <see cref="Unknown"/>).
        /// </summary>
        Failed = Unknown
    }
}
