namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// How the user closed a file dialog.
    /// </summary>
    public enum FileDialogState
    {
        /// <summary>
        /// The user chose a file.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// The user closed the dialog without choosing a file.
        /// </summary>
        Canceled = 1,

        /// <summary>
        /// The user closed the dialog without choosing a file (other spelling).
        /// </summary>
        Cancelled = Canceled,

        /// <summary>
        /// The user closed the dialog without choosing a file (the name of the dialog button).
        /// </summary>
        Cancel = Canceled,

        /// <summary>
        /// The user closed the dialog without choosing a file (the dialog was aborted).
        /// </summary>
        Abort = Canceled,
    }
}
