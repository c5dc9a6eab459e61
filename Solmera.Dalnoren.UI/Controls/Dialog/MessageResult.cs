namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// The button the user closed a message dialog with.
    /// </summary>
    public enum MessageResult
    {
        /// <summary>
        /// The dialog was closed without pressing a button (or could not be shown).
        /// </summary>
        None = 0,

        /// <summary>
        /// The OK button.
        /// </summary>
        Ok = 1,

        /// <summary>
        /// The OK button (upper-case name).
        /// </summary>
        OK = Ok,

        /// <summary>
        /// The Cancel button.
        /// </summary>
        Cancel = 2,

        /// <summary>
        /// The Yes button.
        /// </summary>
        Yes = 3,

        /// <summary>
        /// The No button.
        /// </summary>
        No = 4,

        /// <summary>
        /// The Abort button.
        /// </summary>
        Abort = 5,

        /// <summary>
        /// The Retry button.
        /// </summary>
        Retry = 6,

        /// <summary>
        /// The Ignore button.
        /// </summary>
        Ignore = 7,

        /// <summary>
        /// The Close button.
        /// </summary>
        Close = 8,

        /// <summary>
        /// The Accept button.
        /// </summary>
        Accept = 9,

        /// <summary>
        /// The Done button.
        /// </summary>
        Done = 10,
    }
}
