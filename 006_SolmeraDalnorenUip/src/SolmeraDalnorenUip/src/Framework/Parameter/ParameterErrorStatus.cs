namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The error of the last device access of a parameter.
    /// </summary>
    public enum ParameterErrorStatus
    {
        NoError,
        InvalidName,
        CommunicationError,
        DeviceError,

        /// <summary>
        /// The last access succeeded (same as <see cref="NoError"/>).
        /// </summary>
        Success = NoError,

        /// <summary>
        /// The last read of the value failed (a failed read sets <see cref="CommunicationError"/>).
        /// </summary>
        Read = CommunicationError,

        /// <summary>
        /// The last write of the value failed (a failed write sets <see cref="DeviceError"/>).
        /// </summary>
        Write = DeviceError,

        /// <summary>
        /// The last write of the value failed (same as <see cref="Write"/>).
        /// </summary>
        Set = DeviceError,

        /// <summary>
        /// The device did not take the written value (same as <see cref="Write"/>).
        /// </summary>
        EvaluateError = DeviceError,

        /// <summary>
        /// The device refused the written value as invalid (same as <see cref="Write"/>).
        /// </summary>
        Validation = DeviceError
    }
}
