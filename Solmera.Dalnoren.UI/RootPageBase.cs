using System.Collections.ObjectModel;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The root page of a UIP (its UserInterfaceViewModel): the menu, the breadcrumbs, the page shown and the status bar.
    /// </summary>
    public abstract class RootPageBase : DevicePageBase, IRootPage
    {
        private PageBase statusBar;

        /// <summary>
        /// Initializes a new instance of the <see cref="RootPageBase"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        protected RootPageBase(UipUiTools uipTools)
            : base(uipTools, null)
        {
            // Created once and never replaced, so bindings to the collection stay valid.
            this.Breadcrumbs = new ObservableCollection<PathElement>();
        }

        /// <summary>
        /// Gets or sets the status bar page shown below the current page.
        /// </summary>
        public PageBase StatusBar
        {
            get
            {
                return this.statusBar;
            }

            set
            {
                PageBase oldStatusBar = this.statusBar;
                // The old status bar is read before Set replaces the field. It is closed silently
                // only when Set returns true and a previous one existed.
                if (this.Set("StatusBar", ref this.statusBar, value) && oldStatusBar != null)
                {
                    oldStatusBar.Close(true);
                }
            }
        }

        /// <summary>
        /// Gets the navigation menu.
        /// </summary>
        public NavigationMenu Menu
        {
            get
            {
                // Null until the tools and their navigation are available. Translate and the view
                // must allow for a missing menu.
                return this.UipTools?.Navigation?.Menu;
            }
        }

        /// <summary>
        /// Gets the breadcrumbs of the page shown.
        /// </summary>
        public ObservableCollection<PathElement> Breadcrumbs { get; }

        /// <summary>
        /// Translates the root page, the menu, the breadcrumbs and the status bar.
        /// </summary>
        public override void Translate()
        {
            // The base page is translated first, then the menu, the breadcrumb labels, the status
            // bar and the page shown.
            base.Translate();
            this.Menu?.Translate();
            foreach (PathElement element in this.Breadcrumbs)
            {
                element.Label.Translate();
            }

            this.StatusBar?.Translate();
            this.CurrentPage?.Translate();
        }

        /// <summary>
        /// Closes the pages of the navigation history, the status bar, the page shown and the root page.
        /// </summary>
        /// <param name="silentMode">'True' to close without asking the user anything.</param>
        public override void Close(bool silentMode)
        {
            // The history pages are closed before the status bar and the root page. CloseAll
            // receives no silent flag.
            this.UipTools?.Navigation?.CloseAll();
            this.StatusBar?.Close(silentMode);
            base.Close(silentMode);
        }
    }
}
