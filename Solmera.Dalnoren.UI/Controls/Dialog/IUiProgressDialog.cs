namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// A progress dialog shown while the UIP works (mostly from a worker thread); it blocks the page below it.
    /// </summary>
    public interface IUiProgressDialog
    {
        /// <summary>
        /// Shows the progress dialog without text.
        /// </summary>
        void Show();

        /// <summary>
        /// Shows the progress dialog with a text.
        /// </summary>
        /// <param name="text">The text.</param>
        void Show(string text);

        /// <summary>
        /// Shows the progress dialog with a text and a Cancel button.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="cancelCallback">Called (on the UI thread) when the user presses Cancel; null for no Cancel button.</param>
        void Show(string text, CancelProgressCallback cancelCallback);

        /// <summary>
        /// Changes the text of the progress dialog.
        /// </summary>
        /// <param name="text">The text.</param>
        void UpdateText(string text);

        /// <summary>
        /// Hides the progress dialog at once.
        /// </summary>
        void Hide();

        /// <summary>
        /// Shows the progress as complete and hides the dialog after the given time.
        /// </summary>
        /// <param name="waitTime">Milliseconds to keep showing the complete state.</param>
        void Hide(int waitTime);

        /// <summary>
        /// Ends the progress and hides the dialog after the given time.
        /// </summary>
        /// <param name="closeOnlyIfCancelPressed">
        /// True when the operation finished normally: the dialog shows the complete state and closes after
        /// <paramref name="hideTimerMSec" /> or earlier when the user presses its button. False when it failed or was
        /// cancelled: the dialog shows the stopped state for that time and closes.
        /// </param>
        /// <param name="hideTimerMSec">Milliseconds to keep the dialog shown.</param>
        void Hide(bool closeOnlyIfCancelPressed, int hideTimerMSec);
    }
}
