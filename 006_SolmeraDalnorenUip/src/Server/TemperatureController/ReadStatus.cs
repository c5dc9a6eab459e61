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
        InvalidName,

        /// <summary>
        /// The value was read (same as <see cref="Completed"/>).
        /// </summary>
        Ok = Completed,

        /// <summary>
        /// The value was read (same as <see cref="Completed"/>).
        /// </summary>
        Success = Completed,

        /// <summary>
        /// The read failed (same as <see cref="Unknown"/>).
        /// </summary>
        Error = Unknown,

        /// <summary>
        /// The device's answer could not be taken as the value (same as <see cref="Unknown"/>).
        /// </summary>
        Error_DataAcquisition = Unknown
    }
}
