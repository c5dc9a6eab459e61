namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// The dialogs a UIP page can show (<c>UipUiTools.Dialog</c>): message boxes, the progress dialog and modal dialog pages.
    /// </summary>
    public interface IUiDialogService
    {
        /// <summary>
        /// Gets the message dialog.
        /// </summary>
        IUiMessageDialog Message { get; }

        /// <summary>
        /// Gets the progress dialog.
        /// </summary>
        IUiProgressDialog Progress { get; }

        /// <summary>
        /// Shows a dialog page modally and waits until the user closes it with one of its buttons.
        /// </summary>
        /// <param name="page">The dialog page.</param>
        /// <returns>The result named by the tag of the button the user pressed; <see cref="DialogResult.None" /> if closed otherwise.</returns>
        DialogResult ShowModal(IDialogPage page);

        /// <summary>
        /// Hides every dialog this service shows (the progress dialog and any open modal dialog).
        /// </summary>
        void Hide();
    }
}
