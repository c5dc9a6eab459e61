namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The result of a modal dialog page (<see cref="Controls.Dialog.IUiDialogService.ShowModal" />), and the
    /// selection values the wizard pages give their answer buttons.
    /// </summary>
    /// <remarks>
    /// A dialog page's button carries the name of one of these values as its tag; the dialog closes with it.
    /// The wizard pages compare a selected button value with <see cref="Keep" /> (write protection: "No, keep"),
    /// <see cref="Trim" /> (volume by tank dimensions) and <see cref="Strap" /> (volume by strapping table).
    /// </remarks>
    public enum DialogResult
    {
        /// <summary>
        /// The dialog was closed without a button.
        /// </summary>
        None = 0,

        /// <summary>
        /// The OK button.
        /// </summary>
        Ok = 1,

        /// <summary>
        /// The Cancel button.
        /// </summary>
        Cancel = 2,

        /// <summary>
        /// "No, keep" selection (button value 1).
        /// </summary>
        Keep = 1,

        /// <summary>
        /// Volume calculation by tank dimensions (button value 1).
        /// </summary>
        Trim = 1,

        /// <summary>
        /// Volume calculation by strapping table (button value 2).
        /// </summary>
        Strap = 2,
    }
}
