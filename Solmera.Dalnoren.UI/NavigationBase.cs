using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The navigation of a UIP: resolves paths to pages (through the UIP's page map), shows them on the
    /// root page, and keeps the history (breadcrumbs) for back navigation.
    /// </summary>
    /// <remarks>
    /// A path is a list of elements separated by '\'. Leading elements that name a menu category
    /// ("Overview\PrimaryVariables") become label elements of the history. The next element names the page;
    /// the page's <see cref="IPage.Navigate"/> gets the path from that element on, and reads the rest itself.
    /// </remarks>
    public abstract class NavigationBase
    {
        private NavigationMenu menu;
        private Dispatcher dispatcher;

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationBase"/> class.
        /// </summary>
        protected NavigationBase()
        {
            this.History = new List<PathElement>();
            // A new history: the shown page must confirm leaving, and its old history pages are
            // closed.
            this.NavigateRoot = new RelayCommand<string>(path => this.ExecuteNavigate(path, false));
            // Keeps the current history, so the user can come back to the page shown now.
            this.NavigatePage = new RelayCommand<string>(path => this.ExecuteNavigate(path, true));
            this.NavigateBack = new RelayCommand<string>(s => this.ExecuteNavigateBack(), p => this.CanNavigateBack);
        }

        /// <summary>
        /// Raised after a page has been shown.
        /// </summary>
        public event EventHandler Navigated;

        /// <summary>
        /// Gets the root page (with its status bar).
        /// </summary>
        public IRootPage RootPage { get; private set; }

        /// <summary>
        /// Gets the navigation menu.
        /// </summary>
        public NavigationMenu Menu
        {
            get
            {
                return this.menu;
            }
        }

        /// <summary>
        /// Gets the history of the page shown: the categories and pages of its path, the last one shown.
        /// </summary>
        public List<PathElement> History { get; }

        /// <summary>
        /// Gets the path shown last.
        /// </summary>
        public string CurrentPath { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the page shown may be left by navigating back.
        /// </summary>
        public bool CanNavigateBack
        {
            get
            {
                // Back needs something to return to: at least two elements, the last one opened
                // with back allowed. Category labels count as elements too.
                return this.History.Count > 1 && this.History[this.History.Count - 1].IsBackAvailable;
            }
        }

        /// <summary>
        /// Gets the command that navigates to the path given as parameter, starting a new history (menu).
        /// </summary>
        public ICommand NavigateRoot { get; }

        /// <summary>
        /// Gets the command that navigates to the path given as parameter, keeping the page shown for back navigation.
        /// </summary>
        public ICommand NavigatePage { get; }

        /// <summary>
        /// Gets the command that navigates back.
        /// </summary>
        public ICommand NavigateBack { get; }

        /// <summary>
        /// Gets the UIP tools.
        /// </summary>
        protected UipUiTools UipTools { get; private set; }

        /// <summary>
        /// Sets the root page, the menu and the tools, and loads the root page.
        /// </summary>
        /// <param name="rootPage">The root page.</param>
        /// <param name="menuEntries">The menu entries.</param>
        /// <param name="uipTools">The UIP tools.</param>
        public void Init(RootPageBase rootPage, IEnumerable<MenuEntryBase> menuEntries, UipUiTools uipTools)
        {
            this.RootPage = rootPage;
            this.UipTools = uipTools;
            // Navigation calls from other threads are marshalled to the thread that calls Init.
            // Before Init they run on the caller's thread.
            this.dispatcher = Dispatcher.CurrentDispatcher;

            GeneralUipSettings settings = uipTools?.Settings as GeneralUipSettings;
            // The optional entries are shown at start only for GeneralUipSettings with
            // ShowMoreOptions set.
            this.menu = new NavigationMenu(menuEntries, settings != null && settings.ShowMoreOptions);

            // An already loaded root page is neither loaded nor translated again.
            if (rootPage != null && !rootPage.IsLoaded)
            {
                rootPage.Load();
                rootPage.Translate();
            }
        }

        /// <summary>
        /// Navigates to a path, on the UIP's UI thread (the one that initialized the navigation).
        /// </summary>
        /// <param name="path">The path ('\' separated).</param>
        /// <param name="isBackAvailable">'True' to keep the page shown for back navigation; 'False' to start a new history.</param>
        public void ExecuteNavigate(string path, bool isBackAvailable = false)
        {
            if (this.dispatcher != null && !this.dispatcher.CheckAccess())
            {
                // Invoke is synchronous, so the calling thread waits until the navigation is done.
                this.dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => this.ExecuteNavigate(path, isBackAvailable)));
                return;
            }

            // A null path becomes empty. It splits into one empty element, which is looked up as a
            // page name.
            path = path ?? string.Empty;
            IRootPage root = this.RootPage as IRootPage;
            IPage currentPage = root?.CurrentPage;

            // Only a new history asks the shown page. A back-available navigation keeps that page
            // open, so there is nothing to confirm.
            if (!isBackAvailable && currentPage != null && !currentPage.CheckNavigateOutConfirmation())
            {
                return;
            }

            // Leading category elements become label elements of the history.
            string[] elements = path.Split('\\');
            var categoryElements = new List<PathElement>();
            int index = 0;
            // Stops before the last element, so the last one is always taken as the page, even
            // when it names a category. Example: "Overview\PrimaryVariables" gives one label
            // "Overview", index 1.
            while (index < elements.Length - 1 && this.menu?.FindCategory(elements[index]) != null)
            {
                // A category without an element is skipped, but index still moves past it.
                PathElement category = this.GetPathElement(elements[index], false, null);
                if (category != null)
                {
                    // The breadcrumb of a category leads to the menu entry's path, not to the path
                    // navigated now.
                    category.Path = this.menu.FindCategory(elements[index]).Path;
                    categoryElements.Add(category);
                }

                index++;
            }

            // The page gets its own element and all after it: "Overview\Page\Sub" gives
            // "Page\Sub".
            string pagePath = string.Join("\\", elements.Skip(index));
            PathElement element = this.GetPathElement(elements[index], isBackAvailable, currentPage);
            if (element == null || element.Page == null)
            {
                Logger.Trace(TraceLevel.Error, "Navigation to '{0}' found no page.", path);
                return;
            }

            // The element keeps the full path, categories included, so back navigation restores
            // CurrentPath as it was.
            element.Path = path;
            IPage page = element.Page;

            if (!isBackAvailable)
            {
                // Old pages are closed before the history is cleared, or they could no longer be
                // reached. The new page, the shown page and pages reused by the new labels stay
                // open.
                this.CloseHistory(page, categoryElements);
                this.History.Clear();
                this.History.AddRange(categoryElements);
            }
            else
            {
                // Here the labels are not added to the history, so any pages they hold are closed
                // unless one is the new page.
                foreach (PathElement category in categoryElements)
                {
                    this.ClosePage(category.Page, page);
                }
            }

            this.History.Add(element);
            // The page sees the history with its own element already appended.
            page.Navigate(pagePath, isBackAvailable, currentPage, this.History);

            this.CurrentPath = path;
            // CurrentPath must be set first: ShowPage selects the menu entries by it.
            this.ShowPage(page);

            // A new history replaces the page shown until now: close it after the new page replaced it.
            if (!isBackAvailable && currentPage != null && !ReferenceEquals(currentPage, page))
            {
                // Closed only after the root page has switched away from it. GetPage may return
                // the shown page itself, which must stay open.
                currentPage.Close(true);
            }
        }

        /// <summary>
        /// Navigates back to the page shown before the current one, on the UIP's UI thread.
        /// </summary>
        public void ExecuteNavigateBack()
        {
            if (this.dispatcher != null && !this.dispatcher.CheckAccess())
            {
                this.dispatcher.Invoke(DispatcherPriority.Normal, new Action(this.ExecuteNavigateBack));
                return;
            }

            if (!this.CanNavigateBack)
            {
                return;
            }

            PathElement currentElement = this.History[this.History.Count - 1];
            IPage currentPage = currentElement.Page;
            if (currentPage != null && !currentPage.CheckNavigateBackConfirmation())
            {
                return;
            }

            // The element is removed only after the page agreed to be left.
            this.History.RemoveAt(this.History.Count - 1);
            // Label elements may have no page, so back returns to the last element that has one.
            PathElement previous = this.History.LastOrDefault(e => e.Page != null);
            if (previous == null)
            {
                return;
            }

            this.CurrentPath = previous.Path;
            this.ShowPage(previous.Page);

            // Closed after the previous page replaced it on the root page.
            if (currentPage != null && !ReferenceEquals(currentPage, previous.Page))
            {
                currentPage.Close(true);
            }
        }

        /// <summary>
        /// Closes the pages of the history (when the UIP closes).
        /// </summary>
        public void CloseAll()
        {
            IRootPage root = this.RootPage as IRootPage;
            IPage shown = root?.CurrentPage;
            // Iterates a copy, so History may change inside Close without breaking the loop.
            foreach (PathElement element in this.History.ToList())
            {
                // The page shown on the root page is not closed here.
                if (element.Page != null && !ReferenceEquals(element.Page, shown))
                {
                    element.Page.Close(true);
                }
            }

            this.History.Clear();
        }

        /// <summary>
        /// Creates the page a page name of the UIP stands for (for a page that shows another page inside it).
        /// </summary>
        /// <param name="path">The page name.</param>
        /// <returns>The new page.</returns>
        public IPage CreatePage(string path)
        {
            // No current page is passed, so the shown page cannot be handed back instead of a new
            // one.
            return this.GetPage(path, null);
        }

        /// <summary>
        /// Creates the history element of a path element: its page and its breadcrumb label.
        /// </summary>
        /// <param name="path">The path element (page name or category).</param>
        /// <param name="isBackAvailable">'True' if the user may navigate back from the page.</param>
        /// <param name="currentPage">The page shown until now, or null.</param>
        protected abstract PathElement GetPathElement(string path, bool isBackAvailable, IPage currentPage);

        /// <summary>
        /// Creates the page of a path element (or returns the current page if it is that page).
        /// </summary>
        /// <param name="path">The path element.</param>
        /// <param name="currentPage">The page shown until now, or null.</param>
        protected abstract IPage GetPage(string path, IPage currentPage);

        private void ShowPage(IPage page)
        {
            IRootPage root = this.RootPage as IRootPage;
            if (root == null)
            {
                return;
            }

            // Setting CurrentPage to the same page would not reload it, so it is translated and
            // refreshed here.
            if (ReferenceEquals(root.CurrentPage, page))
            {
                page.Translate();
                page.RefreshValues(null);
            }
            else
            {
                // Shows the page: unloads the old one, loads, translates and refreshes the new one.
                root.CurrentPage = page;
            }

            RootPageBase rootPage = root as RootPageBase;
            if (rootPage != null)
            {
                // The page's own breadcrumbs take precedence over the history.
                List<PathElement> breadcrumbs = page.BreadcrumbsLabels ?? this.History;
                rootPage.Breadcrumbs.Clear();
                for (int i = 0; i < breadcrumbs.Count; i++)
                {
                    PathElement crumb = breadcrumbs[i];
                    // IsLast is recomputed on every show, because the history may have grown or
                    // shrunk.
                    crumb.IsLast = i == breadcrumbs.Count - 1;
                    // An index, once set to a value other than 0, is kept. 0 also stands for "not
                    // set", so the first crumb always gets 0.
                    if (crumb.Index == 0)
                    {
                        crumb.Index = i;
                    }

                    crumb.Label.Translate();
                    rootPage.Breadcrumbs.Add(crumb);
                }
            }

            this.menu?.Select(this.CurrentPath);
            // Raised last, after the breadcrumbs and the menu are up to date.
            this.Navigated?.Invoke(this, EventArgs.Empty);
        }

        private void CloseHistory(IPage keptPage, List<PathElement> newElements)
        {
            IRootPage root = this.RootPage as IRootPage;
            IPage shown = root?.CurrentPage;
            foreach (PathElement element in this.History)
            {
                IPage page = element.Page;
                // Skips the page kept for the new history, the shown page (closed by the caller
                // after the switch) and pages the new labels reuse.
                if (page == null || ReferenceEquals(page, keptPage) || ReferenceEquals(page, shown)
                    || newElements.Any(e => ReferenceEquals(e.Page, page)))
                {
                    continue;
                }

                page.Close(true);
            }

        }

        private void ClosePage(IPage page, IPage keptPage)
        {
            if (page != null && !ReferenceEquals(page, keptPage))
            {
                page.Close(true);
            }
        }
    }
}
