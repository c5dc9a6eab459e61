namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// A button of a dialog page.
    /// </summary>
    public class DialogButton
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogButton" /> class.
        /// </summary>
        /// <param name="label">The (translated) text of the button.</param>
        /// <param name="tag">The name of the <see cref="DialogResult" /> the button closes the dialog with.</param>
        public DialogButton(string label, string tag)
        {
            // Null label and tag become empty strings, so Label and Tag are never null and an
            // empty tag yields DialogResult.None.
            this.Label = label ?? string.Empty;
            this.Tag = tag ?? string.Empty;
        }

        /// <summary>
        /// Gets the text of the button.
        /// </summary>
        public string Label { get; }

        /// <summary>
        /// Gets the tag: the name (or number) of the <see cref="DialogResult" /> the button closes the dialog with.
        /// </summary>
        public string Tag { get; }

        /// <summary>
        /// Gets the dialog result this button stands for.
        /// </summary>
        public DialogResult Result
        {
            get
            {
                DialogResult result;
                // The tag is parsed case-insensitively as a member name or a number, so "ok" and
                // "OK" give the same result. Empty or unknown names give None; a number string
                // parses even if no member has that value.
                return System.Enum.TryParse(this.Tag, true, out result) ? result : DialogResult.None;
            }
        }
    }
}
