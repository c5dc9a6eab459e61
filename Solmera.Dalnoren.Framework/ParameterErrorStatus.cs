namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The error of the last device access of a parameter.
    /// </summary>
    public enum ParameterErrorStatus
    {
        /// <summary>
        /// NoError is 0, the value of a status that was never set. The four base names take 0 to 3
        /// in order, and every alias below points at one of them, so a member inserted here would
        /// change what the aliases mean.
        /// </summary>
        NoError,
        InvalidName,
        /// <summary>
        /// Every read-failure name (Read, ReadError, DeviceReadError, ReadStatus, Old) is this one
        /// value, so a status cannot tell which of them happened.
        /// </summary>
        CommunicationError,
        /// <summary>
        /// Many names share one value, so ToString may print any name of that value, and a switch
        /// may list only one name per value.
        /// </summary>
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
        Validation = DeviceError,

        /// <summary>
        /// The value is above the highest value allowed (a validation error: same as <see cref="Validation"/>).
        /// </summary>
        OutOfRangeHigh = Validation,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// The value could not be read: same as <see cref="CommunicationError"/>.
        /// </summary>
        ReadError = CommunicationError,

        /// <summary>
        /// Same as <see cref="ReadError"/>.
        /// </summary>
        DeviceReadError = CommunicationError,

        /// <summary>
        /// Same as <see cref="ReadError"/>.
        /// </summary>
        ReadStatus = CommunicationError,

        /// <summary>
        /// The value is not the device's current one (its last read failed): same as <see cref="CommunicationError"/>.
        /// </summary>
        Old = CommunicationError,

        /// <summary>
        /// The device did not take the value: same as <see cref="DeviceError"/>.
        /// </summary>
        WriteError = DeviceError,

        /// <summary>
        /// Same as <see cref="WriteError"/>.
        /// </summary>
        DeviceWriteError = DeviceError,

        /// <summary>
        /// Same as <see cref="WriteError"/>.
        /// </summary>
        WriteStatus = DeviceError,

        /// <summary>
        /// The device reports the value bad: same as <see cref="DeviceError"/>.
        /// </summary>
        Bad = DeviceError,

        /// <summary>
        /// The device has no such parameter: same as <see cref="InvalidName"/>.
        /// </summary>
        Missing = InvalidName,

        // Names used by the GARTAREX HART UIP.

        /// <summary>
        /// The value is out of the allowed range (same as <see cref="Validation"/>).
        /// </summary>
        IsOutOfRange = Validation
    }
}
