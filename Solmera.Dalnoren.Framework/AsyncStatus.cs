namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The outcome of a request sent over a connection.
    /// </summary>
    public enum AsyncStatus
    {
        /// <summary>
        /// Ok and Successful share this value, so they compare equal and a switch can case only one
        /// of the three.
        /// </summary>
        Success,
        Error,

        /// <summary>
        /// Same as <see cref="Success"/>.
        /// </summary>
        Ok = Success,

        /// <summary>
        /// Same as <see cref="Success"/>.
        /// </summary>
        Successful = Success
    }
}
