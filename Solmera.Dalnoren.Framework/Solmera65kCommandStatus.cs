namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The status of a Solmera 65k command; the first values are the device's status codes.
    /// </summary>
    public enum Solmera65kCommandStatus
    {
        /// <summary>
        /// Zero, so default(Solmera65kCommandStatus) and every unset status field read as Success;
        /// Success alone does not prove that a command ran. Many names below share this value (Ok,
        /// OK, Completed, EndOfProcess and others). They are one value, so comparing with any of
        /// them is the same test, and ToString or Enum.GetName of 0 returns only one of these
        /// names, and which one is not defined.
        /// </summary>
        Success = 0,
        /// <summary>
        /// No other name shares this value.
        /// </summary>
        Running = 1,
        /// <summary>
        /// All the device's "command failed" names (Error, Rejected, IncorrectPassword,
        /// CheckSumMismatch and more) have this value. They cannot be told apart by value; the
        /// reason is only in the detailed status. A switch allows one case label per value, so two
        /// aliases of 2 in one switch do not compile. Enum.Parse accepts every alias, but ToString
        /// of the result may give another name of the same value, so stored or logged names are not
        /// stable.
        /// </summary>
        Failed = 2,
        /// <summary>
        /// Shared by ErrorTimeout, TimeExceeded, TimedOut and OperationTimeout. Values 0 to 3 are
        /// the device's own codes, so a raw device code casts straight to this enum. A code from 4
        /// to 99 also casts without error but has no name, and Enum.IsDefined is false for it.
        /// </summary>
        Timeout = 3,
        /// <summary>
        /// From 100 up the values do not come from the device and stay clear of its codes. A new
        /// value must not reuse 0 to 104 unless it is meant as an alias, because a reused number
        /// becomes the same status. CommFailure, where the device did not answer, is shared by
        /// NoBackFromDevice and NoResponse. It is distinct from SendingError (101), which covers a
        /// send failure or a missing or short answer, and from Cancelled (103), which has no alias.
        /// </summary>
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
        WriteError = HardwareFailure,

        /// <summary>
        /// The command completed (same as <see cref="Success"/>).
        /// </summary>
        OK = Success,

        /// <summary>
        /// The command completed (same as <see cref="Success"/>).
        /// </summary>
        NoError = Success,

        /// <summary>
        /// The command completed (same as <see cref="Success"/>).
        /// </summary>
        Complete = Success,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        Failure = Failed,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        Rejected = Failed,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        Reject = Failed,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        DeviceRejected = Failed,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        IncorrectPassword = Failed,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        OperationFailed = Failed,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        CommandFail = Failed,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        TransmitterError = Failed,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        Nack_PermanentFailure = Failed,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        CheckSumMismatch = Failed,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        CommitFailureInvalidMessageParameter = Failed,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        DeviceIdle = Failed,

        /// <summary>
        /// The device reports the command failed, e.g. a wrong password or start code, a rejected value, a failed check; the reason is in the detailed status (same as <see cref="Failed"/>).
        /// </summary>
        NoSession = Failed,

        /// <summary>
        /// The device refused the command with a response code, e.g. busy, write protected, command not implemented or not allowed (same as <see cref="DeviceError"/>).
        /// </summary>
        UnspecifiedError = DeviceError,

        /// <summary>
        /// The device refused the command with a response code, e.g. busy, write protected, command not implemented or not allowed (same as <see cref="DeviceError"/>).
        /// </summary>
        Busy = DeviceError,

        /// <summary>
        /// The device refused the command with a response code, e.g. busy, write protected, command not implemented or not allowed (same as <see cref="DeviceError"/>).
        /// </summary>
        DeviceBusy = DeviceError,

        /// <summary>
        /// The device refused the command with a response code, e.g. busy, write protected, command not implemented or not allowed (same as <see cref="DeviceError"/>).
        /// </summary>
        WriteProtected = DeviceError,

        /// <summary>
        /// The device refused the command with a response code, e.g. busy, write protected, command not implemented or not allowed (same as <see cref="DeviceError"/>).
        /// </summary>
        CommitFailureWriteProtected = DeviceError,

        /// <summary>
        /// The device refused the command with a response code, e.g. busy, write protected, command not implemented or not allowed (same as <see cref="DeviceError"/>).
        /// </summary>
        NoAccessRight = DeviceError,

        /// <summary>
        /// The device refused the command with a response code, e.g. busy, write protected, command not implemented or not allowed (same as <see cref="DeviceError"/>).
        /// </summary>
        UnsupportedCommand = DeviceError,

        /// <summary>
        /// The device refused the command with a response code, e.g. busy, write protected, command not implemented or not allowed (same as <see cref="DeviceError"/>).
        /// </summary>
        CommandNotImplemented = DeviceError,

        /// <summary>
        /// The device refused the command with a response code, e.g. busy, write protected, command not implemented or not allowed (same as <see cref="DeviceError"/>).
        /// </summary>
        ExceptionResponse = DeviceError,

        /// <summary>
        /// The device refused the command with a response code, e.g. busy, write protected, command not implemented or not allowed (same as <see cref="DeviceError"/>).
        /// </summary>
        AccessApproachingTimeout = DeviceError,

        /// <summary>
        /// The device refused the command with a response code, e.g. busy, write protected, command not implemented or not allowed (same as <see cref="DeviceError"/>).
        /// </summary>
        ConfigurationPasswordLimit = DeviceError,

        /// <summary>
        /// The device refused the command with a response code, e.g. busy, write protected, command not implemented or not allowed (same as <see cref="DeviceError"/>).
        /// </summary>
        CommandResponseCodeNotOk = DeviceError,

        /// <summary>
        /// The command could not be sent, or its answer or status could not be read or was too short (same as <see cref="SendingError"/>).
        /// </summary>
        CommandResponseTooShort = SendingError,

        /// <summary>
        /// The command could not be sent, or its answer or status could not be read or was too short (same as <see cref="SendingError"/>).
        /// </summary>
        ReadingDataFailed = SendingError,

        /// <summary>
        /// The command did not finish in time (same as <see cref="Timeout"/>).
        /// </summary>
        TimeExceeded = Timeout,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// Same as <see cref="Success"/>.
        /// </summary>
        Completed = Success,

        /// <summary>
        /// Same as <see cref="Timeout"/>.
        /// </summary>
        TimedOut = Timeout,

        /// <summary>
        /// The device did not answer: same as <see cref="CommFailure"/>.
        /// </summary>
        NoBackFromDevice = CommFailure,

        /// <summary>
        /// The answer could not be read: same as <see cref="SendingError"/>.
        /// </summary>
        CorruptData = SendingError,

        /// <summary>
        /// Same as <see cref="Failed"/>.
        /// </summary>
        CannotComplete = Failed,

        /// <summary>
        /// Same as <see cref="Failed"/>.
        /// </summary>
        CommandFailed = Failed,

        /// <summary>
        /// Same as <see cref="Failed"/>.
        /// </summary>
        ExecutionFailed = Failed,

        /// <summary>
        /// Same as <see cref="Failed"/>.
        /// </summary>
        ExceptionWhileExecuting = Failed,

        /// <summary>
        /// The device did not store the data: same as <see cref="Failed"/>.
        /// </summary>
        NotSaved = Failed,

        /// <summary>
        /// The device did not take the update (checksum): same as <see cref="Failed"/>.
        /// </summary>
        NoUpdateChecksum = Failed,

        /// <summary>
        /// Same as <see cref="DeviceError"/>.
        /// </summary>
        CommandNotAllowed = DeviceError,

        /// <summary>
        /// Same as <see cref="DeviceError"/>.
        /// </summary>
        CommandSpecificError = DeviceError,

        /// <summary>
        /// Same as <see cref="DeviceError"/>.
        /// </summary>
        DeviceSpecificCommandError = DeviceError,

        /// <summary>
        /// The device rejected the command's data: same as <see cref="DeviceError"/>.
        /// </summary>
        InvalidData = DeviceError,

        /// <summary>
        /// Same as <see cref="InvalidData"/>.
        /// </summary>
        IncorrectData = DeviceError,

        /// <summary>
        /// The device cannot run the command in its state: same as <see cref="DeviceError"/>.
        /// </summary>
        InvalidDeviceState = DeviceError,

        /// <summary>
        /// Same as <see cref="InvalidDeviceState"/>.
        /// </summary>
        RequestedTransitionNotPossible = DeviceError,

        /// <summary>
        /// The device refuses the command (access): same as <see cref="DeviceError"/>.
        /// </summary>
        Restricted = DeviceError,

        /// <summary>
        /// Same as <see cref="UnsupportedCommand"/>.
        /// </summary>
        UnrecognizedCommand = DeviceError,

        // Names used by the GARTAREX HART UIP.

        /// <summary>
        /// The device did not answer (same as <see cref="CommFailure"/>).
        /// </summary>
        NoResponse = CommFailure,
        /// <summary>
        /// The command could not be sent (same as <see cref="SendingError"/>).
        /// </summary>
        UnableToSend = SendingError,
        /// <summary>
        /// Same as <see cref="Timeout"/>.
        /// </summary>
        OperationTimeout = Timeout,
        /// <summary>
        /// The device could not carry out the command in its present configuration (same as <see cref="Failed"/>).
        /// </summary>
        FailureFromProperties = Failed,
        /// <summary>
        /// The device's state does not allow the command (same as <see cref="DeviceError"/>).
        /// </summary>
        InternalStateFailure = DeviceError,
        /// <summary>
        /// The command conflicts with the device's state (same as <see cref="DeviceError"/>).
        /// </summary>
        Conflict1 = DeviceError
    }
}
