using System;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A wizard: its sub pages are shown one after the other; moving on applies the changes of the page shown.
    /// </summary>
    public abstract class WizardRootPageBase : WizardPageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WizardRootPageBase"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The page that holds the wizard.</param>
        protected WizardRootPageBase(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage, false)
        {
            // 0 marks the count as not set, so Initialize uses the number of pages instead. A
            // derived constructor runs after this one, so a value it sets is kept.
            this.StepCount = 0;
            this.NextButtonLabel = new LocalizedString("STR_NextWithArrow");
            this.BackButtonLabel = new LocalizedString("STR_Back");
            // The results of the moves are dropped, so Next on a finished last page changes
            // nothing. The string parameter is ignored.
            this.NextCommand = new RelayCommand<string>(s => this.MoveToNextPage(), p => this.CanMoveToNextPage());
            this.BackCommand = new RelayCommand<string>(s => this.MoveToPreviousPage(), p => this.CanMoveToPreviousPage());
            this.CancelCommand = new RelayCommand<string>(s => this.UipTools.Navigation.ExecuteNavigateBack(), p => !this.IsCommunicationBusy);
        }

        /// <summary>
        /// Gets the label of the next button.
        /// </summary>
        public LocalizedString NextButtonLabel { get; }

        /// <summary>
        /// Gets the label of the back button.
        /// </summary>
        public LocalizedString BackButtonLabel { get; }

        /// <summary>
        /// Gets the command of the next button.
        /// </summary>
        public ICommand NextCommand { get; }

        /// <summary>
        /// Gets the command of the back button.
        /// </summary>
        public ICommand BackCommand { get; }

        /// <summary>
        /// Gets the command that leaves the wizard.
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Gets the step shown, which writes its changes its own way when the wizard moves on (for a step that wraps a
        /// page: that page), or null.
        /// </summary>
        protected DevicePageBase CurrentStep
        {
            get
            {
                DevicePageBase step = this.CurrentPage as DevicePageBase;
                // A shown page with no sub pages of its own but a DevicePageBase as its current
                // page stands for that inner page. The result is null when the shown page is no
                // DevicePageBase.
                return step != null && step.Pages.Count == 0 && step.CurrentPage is DevicePageBase ? (DevicePageBase)step.CurrentPage : step;
            }
        }

        /// <summary>
        /// Gets the index of the page shown in <see cref="DevicePageBase.Pages"/>.
        /// </summary>
        protected int CurrentPageIndex
        {
            get
            {
                // IndexOf also gives -1 for a page that is not in Pages, so the next switch then
                // starts at index 0.
                return this.CurrentPage == null ? -1 : this.Pages.IndexOf(this.CurrentPage);
            }
        }

        /// <summary>
        /// Whether the wizard may move on: no operation running and the page shown agrees.
        /// </summary>
        public override bool CanMoveToNextPage()
        {
            IWizardPage page = this.CurrentPage as IWizardPage;
            return !this.IsCommunicationBusy && (page == null || page.CanMoveToNextPage());
        }

        /// <summary>
        /// Whether the wizard may move back: not on its first step and the page shown agrees.
        /// </summary>
        public override bool CanMoveToPreviousPage()
        {
            IWizardPage page = this.CurrentPage as IWizardPage;
            // Moving back is possible either to an earlier page or to an earlier step within the
            // page shown.
            bool hasPrevious = this.CurrentPageIndex > 0 || (page != null && page.StepIndex > 0);
            return !this.IsCommunicationBusy && hasPrevious && (page == null || page.CanMoveToPreviousPage());
        }

        /// <summary>
        /// Moves on: lets the page shown step on; when it is done, applies its changes (or goes to the next page).
        /// </summary>
        /// <returns>'True' when the wizard's last page is done.</returns>
        public override bool MoveToNextPage()
        {
            IWizardPage page = this.CurrentPage as IWizardPage;
            // The page's own steps come first; the wizard acts only once the page reports it is
            // done.
            if (page != null && !page.MoveToNextPage())
            {
                return false;
            }

            // On the last page nothing is written or switched here; the caller gets true.
            if (this.CurrentPageIndex < this.Pages.Count - 1)
            {
                // With changes, the switch waits for the write, and ApplyChangesCallback switches
                // only if it succeeded. Without changes, the switch happens at once.
                if (this.ApplyChangesCommandCanExecute(null))
                {
                    this.ApplyChangesCommandExecute(string.Empty);
                }
                else
                {
                    this.SwitchToNextPage();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Moves back: lets the page shown step back; when it is at its start, shows the previous page.
        /// </summary>
        /// <returns>'True' when the wizard is at its first page.</returns>
        public override bool MoveToPreviousPage()
        {
            IWizardPage page = this.CurrentPage as IWizardPage;
            if (page != null && !page.MoveToPreviousPage())
            {
                return false;
            }

            if (this.CurrentPageIndex > 0)
            {
                this.SwitchToPreviousPage();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the next page that applies (passing over the pages the wizard skips) and counts the step.
        /// </summary>
        protected virtual void SwitchToNextPage()
        {
            // With 4 pages, page 0 shown and page 1 skipped, this gives 2. When every later page
            // is skipped the result is 4, and nothing changes.
            int index = this.FindPageThatApplies(this.CurrentPageIndex + 1, 1);
            if (index < this.Pages.Count)
            {
                this.CurrentPage = this.Pages[index];
                // One step is counted per switch however many pages were skipped, so the index can
                // stay below the page index + 1.
                this.StepIndex++;
            }
        }

        /// <summary>
        /// Shows the previous page that applies and counts the step back.
        /// </summary>
        protected virtual void SwitchToPreviousPage()
        {
            int index = this.FindPageThatApplies(this.CurrentPageIndex - 1, -1);
            if (index >= 0)
            {
                this.CurrentPage = this.Pages[index];
                this.StepIndex--;
            }
        }

        /// <summary>
        /// Finds the first page from an index on, in a direction, that the wizard does not skip.
        /// </summary>
        /// <param name="index">The index of the first page to look at.</param>
        /// <param name="direction">1 to look forward, -1 to look back.</param>
        /// <returns>The index of the page; outside <see cref="DevicePageBase.Pages"/> when there is none.</returns>
        private int FindPageThatApplies(int index, int direction)
        {
            // A page that is not a WizardPageBase is never skipped. The result is -1 or
            // Pages.Count when no page applies.
            while (index >= 0 && index < this.Pages.Count && ((this.Pages[index] as WizardPageBase)?.IsSkipped ?? false))
            {
                index += direction;
            }

            return index;
        }

        /// <summary>
        /// Shows the first page and sets the step count when the derived wizard did not.
        /// </summary>
        protected override void Initialize()
        {
            if (this.CurrentPage == null && this.Pages.Count > 0)
            {
                // The first page is shown even if it is optional and would be skipped.
                this.CurrentPageInternal = this.Pages[0];
            }

            if (this.StepCount == 0)
            {
                // With 4 pages the count is 4.
                this.StepCount = this.Pages.Count;
            }

            if (this.StepIndex == 0)
            {
                // The wizard counts its steps from 1 ("1 of 4"), unlike a plain page, which counts
                // its own steps from 0.
                this.StepIndex = 1;
            }

            base.Initialize();
        }

        /// <summary>
        /// Whether moving on writes: the step shown has changes, or its own apply command may run.
        /// </summary>
        /// <param name="param">Command parameter (unused).</param>
        protected override bool ApplyChangesCommandCanExecute(object param)
        {
            DevicePageBase step = this.CurrentStep;
            // Without a step, the wizard's own test decides.
            return step == null
                ? base.ApplyChangesCommandCanExecute(param)
                : !this.IsCommunicationBusy && (step.HasValuesUpdated || step.ApplyChangesCommand.CanExecute(null));
        }

        /// <summary>
        /// Writes the changes of the step shown its own way (its ApplyChangesSync); the wizard's callback follows the step's.
        /// </summary>
        /// <param name="operationCallback">Completion of the operation.</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            DevicePageBase step = this.CurrentStep;
            // When the step does not take on the write (false), the wizard writes in its own way.
            if (step == null || !step.ApplyChanges(operationCallback))
            {
                base.ApplyChangesSync(operationCallback);
            }
        }

        /// <summary>
        /// After the changes were written: goes to the next page unless the write failed.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            base.ApplyChangesCallback();

            // A write error of the step, or of the wizard when there is no step, keeps the current
            // page shown.
            if (!(this.CurrentStep ?? this).HasStatusErrorWrite)
            {
                this.SwitchToNextPage();
            }
        }

        /// <summary>
        /// Translates the wizard and its button labels.
        /// </summary>
        public override void Translate()
        {
            this.NextButtonLabel.Translate();
            this.BackButtonLabel.Translate();
            base.Translate();
        }
    }
}
