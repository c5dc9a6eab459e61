namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The outcome of writing one parameter.
    /// </summary>
    public enum WriteStatus
    {
        None,
        Completed,
        Unknown,
        NotSupported,
        InvalidName
    }
}
