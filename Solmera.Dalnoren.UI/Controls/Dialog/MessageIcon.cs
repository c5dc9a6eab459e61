namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// The icon a message dialog shows beside its text.
    /// </summary>
    public enum MessageIcon
    {
        /// <summary>
        /// No icon.
        /// </summary>
        None = 0,

        /// <summary>
        /// Information icon.
        /// </summary>
        Information = 1,

        /// <summary>
        /// Information icon (short name).
        /// </summary>
        Info = Information,

        /// <summary>
        /// Question icon.
        /// </summary>
        Question = 2,

        /// <summary>
        /// Warning icon.
        /// </summary>
        Warning = 3,

        /// <summary>
        /// Error icon.
        /// </summary>
        Error = 4,

        /// <summary>
        /// Critical error icon (shown as an error).
        /// </summary>
        Critical = Error,

        /// <summary>
        /// Bad state icon (shown as an error).
        /// </summary>
        Bad = Error,
    }
}
