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
        CommFailure = 100
    }
}
