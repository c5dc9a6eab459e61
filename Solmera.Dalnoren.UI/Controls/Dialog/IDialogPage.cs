using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Controls.Dialog
{
    /// <summary>
    /// A page shown in a modal dialog by <see cref="IUiDialogService.ShowModal" />.
    /// </summary>
    /// <remarks>
    /// The dialog loads and translates the page as the root view does and shows the page's view (<see cref="PageViews" />)
    /// with the page as its data context, and a row of the page's buttons below it.
    /// </remarks>
    public interface IDialogPage
    {
        /// <summary>
        /// Gets the buttons of the dialog; each closes the dialog with the <see cref="DialogResult" /> its tag names.
        /// </summary>
        IList<DialogButton> Buttons { get; }
    }
}
