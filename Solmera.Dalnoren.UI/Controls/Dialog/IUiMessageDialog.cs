namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// A modal message box.
    /// </summary>
    public interface IUiMessageDialog
    {
        /// <summary>
        /// Shows a message with an OK button and waits until the user closes it.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message text.</param>
        /// <returns>The button pressed.</returns>
        MessageResult ShowModal(string title, string message);

        /// <summary>
        /// Shows a message with details and the given buttons, and waits until the user closes it.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message text.</param>
        /// <param name="details">Details shown below the message (recommended action); may be null or empty.</param>
        /// <param name="buttons">The buttons.</param>
        /// <returns>The button pressed.</returns>
        MessageResult ShowModal(string title, string message, string details, MessageButtonPreset buttons);

        /// <summary>
        /// Shows a message with details, the given buttons and an icon, and waits until the user closes it.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message text.</param>
        /// <param name="details">Details shown below the message (recommended action); may be null or empty.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="icon">The icon.</param>
        /// <returns>The button pressed.</returns>
        MessageResult ShowModal(string title, string message, string details, MessageButtonPreset buttons, MessageIcon icon);
    }
}
