namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;

    /// <summary>
    /// The container page of a UIP (page "Container"): it shows, as its one tab, the page that the element
    /// after "Container" of the navigation path names ("Container\Hart"); the UIP's navigation creates it.
    /// </summary>
    public class ButtonsContainerViewModel : TabbedDevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonsContainerViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public ButtonsContainerViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Container";
        }

        /// <summary>
        /// Gets the name of this view model.
        /// </summary>
        public override string Name
        {
            get { return "Container"; }
        }

        /// <summary>
        /// Shows the page the second element of the path names, and takes its label for the page and its
        /// breadcrumb.
        /// </summary>
        /// <param name="path">The path from this page's element on.</param>
        /// <param name="isBackAvailable">'True' if the user may navigate back from the page.</param>
        /// <param name="currentPage">The page shown until now, or null.</param>
        /// <param name="history">The navigation history.</param>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            // A null path counts as empty. "Container\Hart" splits into "Container" and "Hart"; a
            // path with only "Container" leaves the shown pages as they are.
            string[] levels = (path ?? string.Empty).Split('\\');
            if (levels.Length > 1 && this.UipTools.Navigation != null)
            {
                IPage page = this.UipTools.Navigation.CreatePage(levels[1]);
                // An unknown page name also keeps the current tab.
                if (page != null)
                {
                    // Earlier pages are closed before being dropped, so only one tab is ever held.
                    foreach (IPage shown in this.Pages)
                    {
                        shown.Close(true);
                    }

                    this.Pages.Clear();
                    this.Pages.Add(page);
                    this.CurrentPageInternal = page;
                    this.Label.Reference = page.Label.Reference;
                    if (history != null && history.Count > 0)
                    {
                        // The last history element is this page's breadcrumb; it takes the shown
                        // page's label.
                        history[history.Count - 1].Label.Reference = page.Label.Reference;
                    }
                }
            }

            // Runs after the pages are set, so the base navigation sees the new page.
            base.Navigate(path, isBackAvailable, currentPage, history);
        }
    }
}
