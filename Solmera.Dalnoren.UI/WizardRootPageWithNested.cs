namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A wizard whose pages may be wizards themselves; the steps of a nested wizard count as steps of this one.
    /// </summary>
    public abstract class WizardRootPageWithNested : WizardRootPageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WizardRootPageWithNested"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The page that holds the wizard.</param>
        protected WizardRootPageWithNested(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
        }

        /// <summary>
        /// Moves on; a nested wizard that moves within itself counts one step.
        /// </summary>
        /// <returns>'True' when the last page is done.</returns>
        public override bool MoveToNextPage()
        {
            // A nested wizard moves through its own pages and writes its own changes; each move
            // within it counts as one step here.
            WizardRootPageBase nested = this.CurrentPage as WizardRootPageBase;
            if (nested != null)
            {
                if (!nested.MoveToNextPage())
                {
                    // The nested wizard's moves never touch this index, so it is counted here.
                    // Example: from step 2, a move inside the nested wizard gives step 3.
                    this.StepIndex++;
                    return false;
                }
            }
            else
            {
                IWizardPage page = this.CurrentPage as IWizardPage;
                if (page != null && !page.MoveToNextPage())
                {
                    return false;
                }
            }

            // Unlike WizardRootPageBase, no changes are written here before the switch.
            if (this.CurrentPageIndex < this.Pages.Count - 1)
            {
                this.SwitchToNextPage();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Moves back; a nested wizard that moves within itself counts one step back.
        /// </summary>
        /// <returns>'True' when the wizard is at its first page.</returns>
        public override bool MoveToPreviousPage()
        {
            WizardRootPageBase nested = this.CurrentPage as WizardRootPageBase;
            if (nested != null)
            {
                if (!nested.MoveToPreviousPage())
                {
                    // This mirrors MoveToNextPage: a move back inside the nested wizard counts one
                    // step back here.
                    this.StepIndex--;
                    return false;
                }
            }
            else
            {
                IWizardPage page = this.CurrentPage as IWizardPage;
                if (page != null && !page.MoveToPreviousPage())
                {
                    return false;
                }
            }

            if (this.CurrentPageIndex > 0)
            {
                this.SwitchToPreviousPage();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts the steps of the nested wizards when the derived wizard did not set the step count.
        /// </summary>
        protected override void Initialize()
        {
            if (this.StepCount == 0)
            {
                // Pages [A, a nested wizard with 3 pages, B] give 1 + 3 + 1 = 5. The nested
                // wizard's Pages.Count is used, not its StepCount, and wizards nested deeper are
                // not expanded.
                int count = 0;
                foreach (IPage page in this.Pages)
                {
                    WizardRootPageBase nested = page as WizardRootPageBase;
                    count += nested != null ? nested.Pages.Count : 1;
                }

                this.StepCount = count;
            }

            // Because the count is now non-zero, the base keeps it instead of using the number of
            // pages.
            base.Initialize();
        }
    }
}
