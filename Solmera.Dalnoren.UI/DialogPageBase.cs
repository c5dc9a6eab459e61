using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A device page shown in a modal dialog (UipTools.Dialog.ShowModal) with the buttons it lists.
    /// </summary>
    public abstract class DialogPageBase : DevicePageBase, IDialogPage
    {
        private readonly ObservableCollection<DialogButton> buttons = new ObservableCollection<DialogButton>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogPageBase"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The page that opens the dialog.</param>
        protected DialogPageBase(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
        }

        /// <summary>
        /// Gets the buttons of the dialog.
        /// </summary>
        public IList<DialogButton> Buttons
        {
            get
            {
                // The same collection is returned every time, so buttons are added and removed in
                // place and bindings see the changes.
                return this.buttons;
            }
        }
    }
}
