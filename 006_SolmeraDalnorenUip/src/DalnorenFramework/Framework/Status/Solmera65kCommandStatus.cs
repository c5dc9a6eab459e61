namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The status of a Solmera 65k command; the first values are the device's status codes.
    /// </summary>
    public enum Solmera65kCommandStatus
    {
        Success = 0,
        Running = 1,
        Failed = 2,
        Timeout = 3,
        CommFailure = 100,

        /// <summary>
        /// The command could not be sent, or the device's answer to it was missing or too short.
        /// </summary>
        SendingError = 101,

        /// <summary>
        /// The device refused the command with a response code (in the detailed status).
        /// </summary>
        DeviceError = 102,

        /// <summary>
        /// The command was cancelled before its outcome was known.
        /// </summary>
        Cancelled = 103,

        /// <summary>
        /// The device's communication reported an error for the command (error class in the detailed status).
        /// </summary>
        HardwareFailure = 104,

        /// <summary>
        /// Same as <see cref="Success"/>.
        /// </summary>
        Ok = Success,

        /// <summary>
        /// Same as <see cref="Success"/>.
        /// </summary>
        Succeeded = Success,

        /// <summary>
        /// The device reports the command failed (same as <see cref="Failed"/>).
        /// </summary>
        Error = Failed,

        /// <summary>
        /// Same as <see cref="Timeout"/>.
        /// </summary>
        ErrorTimeout = Timeout,

        /// <summary>
        /// Same as <see cref="SendingError"/>.
        /// </summary>
        ErrorDevice = SendingError,

        /// <summary>
        /// Same as <see cref="DeviceError"/>.
        /// </summary>
        ErrorCommand = DeviceError,

        /// <summary>
        /// The device finished processing the command (same as <see cref="Success"/>).
        /// </summary>
        EndOfProcess = Success,

        /// <summary>
        /// The answer to the command or its status could not be read (same as <see cref="SendingError"/>).
        /// </summary>
        ReadError = SendingError,

        /// <summary>
        /// The device reported an error class for the written command (same as <see cref="HardwareFailure"/>).
        /// </summary>
        WriteError = HardwareFailure
    }
}
