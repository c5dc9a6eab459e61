/*
 * Hosts the level-verification wizard and blocks it while the device reports safety mode or write
 * protection. The block flags and message come from the device options at construction and again
 * on every options PropertyChanged event. The subscription is removed in Dispose. Next and Back
 * ask the current child page first. Only when that page agrees does the wizard switch pages, apply
 * changes, or navigate to the overview.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    public abstract class VerifyLevelViewModel : Solmera.Dalnoren.UI.WizardRootPageBase
    {
        private bool isBlockedBySafetyMode;
        private bool isBlockedByWriteProtection;
        private string blockMessage;
        private bool isBlocked;
        private bool disposed;

        public VerifyLevelViewModel(Solmera.Dalnoren.UI.UipUiTools uipTools, Solmera.Dalnoren.UI.IPage parentPage) : 
                base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_VerifyLevel";
            // Flags are set before subscribing, so the page starts with the current options even
            // if no change event arrives.
            this.UpdateDeviceOptions();
            ((System.ComponentModel.INotifyPropertyChanged)this.UipTools.Device.Options).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnDeviceOptionsChanged);
        }

        public bool IsBlockedBySafetyMode
        {
            get
            {
                return this.isBlockedBySafetyMode;
            }
            private set
            {
                this.Set<bool>("IsBlockedBySafetyMode", ref this.isBlockedBySafetyMode, value);
            }
        }

        public bool IsBlockedByWriteProtection
        {
            get
            {
                return this.isBlockedByWriteProtection;
            }
            private set
            {
                this.Set<bool>("IsBlockedByWriteProtection", ref this.isBlockedByWriteProtection, value);
            }
        }

        public override string Name
        {
            get
            {
                return "VerifyLevel";
            }
        }

        public string BlockMessage
        {
            get
            {
                return this.blockMessage;
            }
            private set
            {
                this.Set<string>("BlockMessage", ref this.blockMessage, value);
            }
        }

        public bool IsBlocked
        {
            get
            {
                return this.isBlocked;
            }
            private set
            {
                this.Set<bool>("IsBlocked", ref this.isBlocked, value);
            }
        }

        /// <summary>
        /// Always returns true. If the child page accepts on a page before the last, pending
        /// changes are applied when allowed, or else the wizard just advances. On the last page it
        /// navigates to the primary-variables overview. If the child keeps its step, a
        /// GsVerifyLevelViewModel on its final step relabels Next as Finish.
        /// </summary>
        public override bool MoveToNextPage()
        {
            if (((Solmera.Dalnoren.UI.IWizardPage)this.CurrentPage).MoveToNextPage())
            {
                if (this.Pages.IndexOf(this.CurrentPage) < this.Pages.Count - 1)
                {
                    if (this.ApplyChangesCommandCanExecute(null))
                        this.ApplyChangesCommandExecute(string.Empty);
                    else
                        this.SwitchToNextPage();
                }
                else if (this.Pages.IndexOf(this.CurrentPage) == this.Pages.Count - 1)
                    this.UipTools.Navigation.ExecuteNavigate("Overview\\PrimaryVariables", false);
                else
                    Solmera.Dalnoren.Framework.Logger.Trace(Solmera.Dalnoren.Framework.TraceLevel.Debug, "Why current page is out of range?", new object[0]);
            }
            else
            {
                GsVerifyLevelViewModel currentPage = this.CurrentPage as GsVerifyLevelViewModel;
                if (currentPage != null)
                {
                    int? step = currentPage.Step;
                    int stepCount = currentPage.StepCount;
                    // True only when Step has a value equal to StepCount - 1: with StepCount 4,
                    // Step 3 shows Finish, while a null Step never does.
                    if ((step.GetValueOrDefault() != stepCount - 1 ? 0 : (step.HasValue ? 1 : 0)) != 0)
                        this.NextButtonLabel.Reference = "STR_Finish";
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true even when going back is not allowed. The Next label is reset before the
        /// child page is asked, which undoes any Finish label.
        /// </summary>
        public override bool MoveToPreviousPage()
        {
            if (!this.CanMoveToPreviousPage())
                return true;
            this.NextButtonLabel.Reference = "STR_NextWithArrow";
            if (((Solmera.Dalnoren.UI.IWizardPage)this.CurrentPage).MoveToPreviousPage())
                this.SwitchToPreviousPage();
            return true;
        }

        public override bool CanMoveToPreviousPage()
        {
            // Back is allowed only when the current page is not communicating, is past its first
            // step and agrees itself. The current page must be a DevicePageBase for the cast.
            return !((Solmera.Dalnoren.UI.DevicePageBase)this.CurrentPage).IsCommunicationBusy && ((Solmera.Dalnoren.UI.IWizardPage)this.CurrentPage).StepIndex > 0 && ((Solmera.Dalnoren.UI.IWizardPage)this.CurrentPage).CanMoveToPreviousPage();
        }

        public override void Translate()
        {
            // Recomputed here because BlockMessage holds a localized string that follows a
            // language change.
            bool isSafetyModeEnabled = ((R5408DeviceOptions)this.UipTools.Device.Options).IsSafetyModeEnabled;
            this.BlockMessage = isSafetyModeEnabled ? Solmera.Dalnoren.UI.ResourceManager.FindString("STR_VerifyLevelSafetyModeInfo") : Solmera.Dalnoren.UI.ResourceManager.FindString("STR_VerifyLevelWpInfo");
            base.Translate();
        }

        protected override void Dispose(bool disposing)
        {
            // The disposed flag keeps a repeated call from running the cleanup again; only the
            // disposing path detaches from the options event.
            if (this.disposed)
                return;
            if (disposing)
                ((System.ComponentModel.INotifyPropertyChanged)this.UipTools.Device.Options).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OnDeviceOptionsChanged);
            this.disposed = true;
            base.Dispose(disposing);
        }

        private void UpdateDeviceOptions()
        {
            bool isWriteProtected = ((R5408DeviceOptions)this.UipTools.Device.Options).IsWriteProtected;
            bool isSafetyModeEnabled = ((R5408DeviceOptions)this.UipTools.Device.Options).IsSafetyModeEnabled;
            this.IsBlockedBySafetyMode = isSafetyModeEnabled;
            // Safety mode takes precedence: with both options on, only IsBlockedBySafetyMode is
            // true and the safety-mode message is shown. IsBlocked is true if either option is on.
            this.IsBlockedByWriteProtection = isWriteProtected && !isSafetyModeEnabled;
            this.BlockMessage = isSafetyModeEnabled ? Solmera.Dalnoren.UI.ResourceManager.FindString("STR_VerifyLevelSafetyModeInfo") : Solmera.Dalnoren.UI.ResourceManager.FindString("STR_VerifyLevelWpInfo");
            this.IsBlocked = isWriteProtected | isSafetyModeEnabled;
        }

        private void OnDeviceOptionsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.UpdateDeviceOptions();
        }
    }
}
