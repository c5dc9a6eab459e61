namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base for chained startup pages. Each page shows progress, refreshes, then navigates to
    /// NavigateAfter; only the page marked IsLast hides the progress dialog.
    /// </summary>
    public abstract class StartupViewModelBase : DevicePageBase
    {
        protected string NavigateAfter { get; } = string.Empty;
        protected bool IsLast { get; } = true;
        protected string NavigateArguments { get; set; } = string.Empty;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="StartupViewModelBase"/> class.
        /// </summary>
        /// <param name="uipTools">UipTools</param>
        /// <param name="parentPage">Parent page</param>
        /// <param name="initInfo">Init info</param>
        public StartupViewModelBase(UipUiTools uipTools, IPage parentPage, StartupInitInfo initInfo)
            : base(uipTools, parentPage)
        {
            // Init title
            this.Label.Reference = initInfo.LabelReference;
            // NavigateAfter and IsLast are get-only and fixed here for the life of the page.
            this.NavigateAfter = initInfo.NavigateAfter;
            this.IsLast = initInfo.IsLast;
        }

        #endregion

        #region DevicePageBase overrides

        /// <summary>
        /// Gets internal name of the page.
        /// </summary>
        public override string Name => "Startup";

        /// <summary>
        /// This is called before the page is displayed to navigate to other page without displaying it.
        /// Inherited from the IPage and implemnted in the PageBase.
        /// </summary>
        /// <param name="path">Path</param>
        /// <param name="isBackAvailable">Is BackButton enabled</param>
        /// <param name="currentPage">Current page</param>
        /// <param name="history">List of visited pages (for internal navigation)</param>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            // Need to check for previous menu ID and optional arguments.
            if (path.Contains("\\"))
            {
                // The text after the first backslash is kept so it can be forwarded to the next
                // startup page.
                this.NavigateArguments = path.Substring(path.IndexOf("\\") + 1);
            }

            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        /// <summary>
        /// Refreshes the data from the device.
        /// Normally it calls device.Parameters.ForceRefresh() inside.
        /// </summary>
        /// <param name="operationCallback">operationCallback</param>
        /// <returns>Result of the base refresh</returns>
        public override bool RefreshValues(Action operationCallback)
        {
            // Progress is shown here and hidden only by the last page, so it stays visible across
            // the whole chain.
            this.UipTools.Dialog.Progress.Show();
            return base.RefreshValues(operationCallback);
        }

        /// <summary>
        /// Callback method of the RefreshValues. Called after RefreshValues is finished.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            string navigatePath = this.NavigateAfter;

            // The last page drops any arguments and navigates to NavigateAfter as it stands.
            if (this.IsLast)
            {
                // Hide animated dialog.
                this.UipTools.Dialog.Progress.Hide();
            }
            else
            {
                // Need to pass arguments from page to page during setup.
                if (!string.IsNullOrEmpty(this.NavigateArguments))
                {
                    // For example, "Next" with arguments "a\b" gives "Next\a\b". The next page
                    // splits at the first backslash and gets "a\b" back.
                    navigatePath = navigatePath + "\\" + this.NavigateArguments;
                }
            }

            this.UipTools.Navigation.ExecuteNavigate(navigatePath);
        }

        #endregion
    }
}
