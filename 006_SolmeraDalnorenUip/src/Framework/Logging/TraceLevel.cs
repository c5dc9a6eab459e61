namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Severity of a trace message.
    /// </summary>
    public enum TraceLevel
    {
        Critical,
        Error,
        Warning,
        Info,
        Debug
    }
}
