namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A page of a wizard: it may have steps of its own and tells the wizard when it may move on.
    /// </summary>
    public abstract class WizardPageBase : DevicePageBase, IWizardPage
    {
        private int stepIndex;
        /// <summary>
        /// A count of 1 means a page without steps of its own is done on its first MoveToNextPage,
        /// because 0 &lt; 0 is false.
        /// </summary>
        private int stepCount = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardPageBase"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The wizard that holds the page.</param>
        /// <param name="isOptional">'True' if the wizard may skip the page.</param>
        protected WizardPageBase(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage)
        {
            this.IsOptional = isOptional;
        }

        /// <summary>
        /// Gets a value indicating whether the wizard may skip the page.
        /// </summary>
        public bool IsOptional { get; }

        /// <summary>
        /// Gets or sets the index of the page's own step shown (0 for the first).
        /// </summary>
        public int StepIndex
        {
            get
            {
                return this.stepIndex;
            }

            protected set
            {
                this.Set("StepIndex", ref this.stepIndex, value);
            }
        }

        /// <summary>
        /// Gets or sets the number of the page's own steps (1 by default).
        /// </summary>
        public int StepCount
        {
            get
            {
                return this.stepCount;
            }

            protected set
            {
                this.Set("StepCount", ref this.stepCount, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the wizard passes over the page: it is optional and
        /// <see cref="CheckValidity"/> says that it does not apply.
        /// </summary>
        public bool IsSkipped
        {
            get
            {
                // This is the same test that gates CanMoveToNextPage. An optional page that fails
                // it is passed over instead of blocking the wizard, while a required page is never
                // skipped.
                return this.IsOptional && !this.CheckValidity();
            }
        }

        /// <summary>
        /// Whether the wizard may move on: no operation running and the entered values are valid.
        /// </summary>
        public virtual bool CanMoveToNextPage()
        {
            return !this.IsCommunicationBusy && this.CheckValidity();
        }

        /// <summary>
        /// Whether the wizard may move back: no operation running.
        /// </summary>
        public virtual bool CanMoveToPreviousPage()
        {
            return !this.IsCommunicationBusy;
        }

        /// <summary>
        /// Goes to the page's next step; returns 'True' when the page is done.
        /// </summary>
        public virtual bool MoveToNextPage()
        {
            // With StepCount 3 the index goes 0→1→2, and the third call returns true without
            // changing it. A count of 0 or less returns true at once.
            if (this.StepIndex < this.StepCount - 1)
            {
                this.StepIndex++;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Goes to the page's previous step; returns 'True' when the wizard should show its previous page.
        /// </summary>
        public virtual bool MoveToPreviousPage()
        {
            // At step 0 the index stays as it is; the true result leaves the move back to the
            // wizard.
            if (this.StepIndex > 0)
            {
                this.StepIndex--;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks that the entered values may be applied (no validation and no status error); an optional page tells
        /// by it whether it applies.
        /// </summary>
        protected virtual bool CheckValidity()
        {
            return !this.CheckValidationError() && !this.CheckStatusError();
        }
    }
}
