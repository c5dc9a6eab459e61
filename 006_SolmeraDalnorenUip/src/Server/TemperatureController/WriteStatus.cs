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
        InvalidName,

        /// <summary>
        /// The value was written (same as <see cref="Completed"/>).
        /// </summary>
        Ok = Completed,

        /// <summary>
        /// The value was written (same as <see cref="Completed"/>).
        /// </summary>
        Success = Completed,

        /// <summary>
        /// The write failed (same as <see cref="Unknown"/>).
        /// </summary>
        Error = Unknown
    }
}
