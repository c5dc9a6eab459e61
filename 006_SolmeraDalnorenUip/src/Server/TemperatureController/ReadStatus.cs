namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The outcome of reading one parameter.
    /// </summary>
    public enum ReadStatus
    {
        None,
        Completed,
        Unknown,
        NotSupported,
        InvalidName
    }
}
