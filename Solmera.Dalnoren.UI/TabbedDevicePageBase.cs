using System.Collections.Generic;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A device page whose sub pages are shown as tabs; the navigation path's second element selects the tab.
    /// </summary>
    public abstract class TabbedDevicePageBase : DevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TabbedDevicePageBase"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The page that holds this page, or null.</param>
        protected TabbedDevicePageBase(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // CanExecute takes an object, so a parameter that is not an IPage disables the command
            // instead of failing in Execute.
            this.SelectPageCommand = new RelayCommand<IPage>(this.SelectPageCommandExecute, this.SelectPageCommandCanExecute);
        }

        /// <summary>
        /// Gets or sets the index of the tab shown (-1 for none).
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // A current page that is not in Pages also gives -1, since IndexOf returns -1 for
                // a missing item.
                return this.CurrentPage == null ? -1 : this.Pages.IndexOf(this.CurrentPage);
            }

            set
            {
                // Out-of-range indices and re-selecting the tab already shown are ignored, so a
                // binding writing the same index back does not select again.
                if (value >= 0 && value < this.Pages.Count && value != this.SelectedIndex)
                {
                    this.SelectPage(this.Pages[value]);
                }
            }
        }

        /// <summary>
        /// Gets the command that shows the tab given as parameter.
        /// </summary>
        public ICommand SelectPageCommand { get; }

        /// <summary>
        /// Selects the tab the path names (its second element), then navigates.
        /// </summary>
        /// <param name="path">The path from this page's element on.</param>
        /// <param name="isBackAvailable">'True' if the user may navigate back from the page.</param>
        /// <param name="currentPage">The page shown until now, or null.</param>
        /// <param name="history">The navigation history.</param>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            // Example: "Settings\Display" splits into "Settings" and "Display", and the second
            // element names the tab. A null path gives one empty element, so no tab is chosen by
            // name.
            string[] pathItems = (path ?? string.Empty).Split('\\');
            if (pathItems.Length > 1)
            {
                foreach (IPage page in this.Pages)
                {
                    if (page.Name == pathItems[1])
                    {
                        // Unlike SelectPage, no navigate-out confirmation is asked here. If no
                        // name matches, the current page stays as it was.
                        this.CurrentPageInternal = page;
                        break;
                    }
                }
            }

            // Falls back to the first tab when the path names none and none was selected before;
            // with no pages CurrentPage stays null.
            if (this.CurrentPage == null && this.Pages.Count > 0)
            {
                this.CurrentPageInternal = this.Pages[0];
            }

            base.Navigate(path, isBackAvailable, currentPage, history);
        }

        /// <summary>
        /// Selects the first tab if none is selected yet.
        /// </summary>
        protected override void Initialize()
        {
            if (this.CurrentPage == null && this.Pages.Count > 0)
            {
                this.CurrentPageInternal = this.Pages[0];
            }

            base.Initialize();
        }

        /// <summary>
        /// Called after a property changed; keeps the selected index in step with the current page.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        protected override void OnPropertyChanged(string propertyName)
        {
            // SelectedIndex is derived from CurrentPage, so its change must be raised as well for
            // the tab bindings to follow.
            if (propertyName == "CurrentPage")
            {
                this.RaisePropertyChanged("SelectedIndex");
            }

            base.OnPropertyChanged(propertyName);
        }

        private void SelectPage(IPage page)
        {
            // If the shown page refuses to be left, the selection stays; raising SelectedIndex
            // moves a tab control that already changed its selection back to the shown tab.
            if (this.CurrentPage != null && !ReferenceEquals(this.CurrentPage, page) && !this.CurrentPage.CheckNavigateOutConfirmation())
            {
                this.RaisePropertyChanged("SelectedIndex");
                return;
            }

            this.CurrentPage = page;
        }

        private void SelectPageCommandExecute(IPage page)
        {
            if (page != null)
            {
                this.SelectPage(page);
            }
        }

        /// <summary>
        /// Tabs cannot be switched while communication is busy.
        /// </summary>
        private bool SelectPageCommandCanExecute(object page)
        {
            return !this.IsCommunicationBusy && page is IPage;
        }
    }
}
