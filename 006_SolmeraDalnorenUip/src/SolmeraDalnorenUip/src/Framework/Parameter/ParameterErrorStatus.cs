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
        DeviceError
    }
}
