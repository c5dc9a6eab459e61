/*
 * Base for the verify level wizard: it steps through the wizard's pages using the current page's
 * own step logic and decides whether level verification is blocked. The blocking state comes from
 * the device options. It is computed once in the constructor and again on every options
 * PropertyChanged event, until Dispose removes the handler. Next first moves within the current
 * page and only switches pages, applies changes or navigates to the overview when the page reports
 * it is done.
 */
using System;
using System.Collections.Generic;

using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public abstract class VerifyLevelViewModelBase : WizardRootPageBase
    {
        #region Private Const Members

        private const string SafetyModeEnabledOption = "IsSafetyModeEnabled";

        #endregion

        #region Private Members

        private bool isBlockedBySafetyMode;

        private bool isBlockedByWriteProtection;

        private string blockMessage;

        private bool isBlocked;

        #endregion

        #region Constructors and Destructors

        protected VerifyLevelViewModelBase(UipUiTools uipTools, IPage parentPage)
          : base(uipTools, parentPage)
        {
            Label.Reference = "STR_VerifyLevel";

            // Because this call runs inside the base constructor, an override in a derived class
            // runs before that class's own constructor body. The handler is attached after the
            // first update and detached again in Dispose.
            UpdateDeviceOptions();

            UipTools.Device.Options.PropertyChanged += OnDeviceOptionsChanged;
        }

        #endregion

        #region Public Properties

        public override string Name
        {
            get
            {
                return "VerifyLevel";
            }
        }

        public override List<PathElement> BreadcrumbsLabels
        {
            get
            {
                // A new single-element list is built on each get, placing this page at breadcrumb
                // index 50 as the last element.
                return new List<PathElement>
                    {
                        new PathElement(Label.Reference, false)
                        {
                            Index = 50,
                            IsLast = true
                        }
                    };
            }
        }

        public bool IsBlockedBySafetyMode
        {
            get
            {
                return isBlockedBySafetyMode;
            }
            private set
            {
                Set("IsBlockedBySafetyMode", ref isBlockedBySafetyMode, value);
            }
        }

        public bool IsBlockedByWriteProtection
        {
            get
            {
                return isBlockedByWriteProtection;
            }
            private set
            {
                Set("IsBlockedByWriteProtection", ref isBlockedByWriteProtection, value);
            }
        }

        public string BlockMessage
        {
            get
            {
                return blockMessage;
            }
            private set
            {
                Set("BlockMessage", ref blockMessage, value);
            }
        }

        public bool IsBlocked
        {
            get
            {
                return isBlocked;
            }
            private set
            {
                Set("IsBlocked", ref isBlocked, value);
            }
        }

        #endregion

        #region Public Method

        public override bool MoveToNextPage()
        {
            // The current page handles Next itself first; true means it has finished its own
            // steps. With three pages, for example, index 0 or 1 applies changes when allowed and
            // otherwise switches page, while index 2 navigates to the primary variables overview.
            if (((IWizardPage)CurrentPage).MoveToNextPage())
            {
                if (Pages.IndexOf(CurrentPage) < Pages.Count - 1)
                {
                    if (ApplyChangesCommandCanExecute(null))
                    {
                        ApplyChangesCommandExecute(string.Empty);
                    }
                    else
                    {
                        SwitchToNextPage();
                    }
                }
                else if (Pages.IndexOf(CurrentPage) == Pages.Count - 1)
                {
                    UipTools.Navigation.ExecuteNavigate("Overview\\PrimaryVariables");
                }
                else
                {
                    Logger.Trace(TraceLevel.Notification, "Why current page is out of range?");
                }
            }
            else
            {
                // The page has not finished; on a GsVerifyLevelViewModel that has reached its last
                // step, the Next button is relabeled Finish.
                GsVerifyLevelViewModel gsPage = CurrentPage as GsVerifyLevelViewModel;
                if (gsPage != null)
                {
                    if (gsPage.Step == gsPage.StepCount - 1)
                    {
                        NextButtonLabel.Reference = "STR_Finish";
                    }
                }
            }

            // Returns true whichever branch ran.
            return true;
        }

        public override bool MoveToPreviousPage()
        {
            if (CanMoveToPreviousPage())
            {
                // The label is reset before going back, since stepping back leaves the last step,
                // where Finish may have been shown.
                NextButtonLabel.Reference = "STR_NextWithArrow";
                if (((IWizardPage)CurrentPage).MoveToPreviousPage())
                {
                    SwitchToPreviousPage();
                }
            }

            return true;
        }

        public override bool CanMoveToPreviousPage()
        {
            // CurrentPage must be both a DevicePageBase and an IWizardPage, or the casts throw.
            // Going back requires no communication in progress, a step index above 0 and the
            // page's own consent.
            return !((DevicePageBase)CurrentPage).IsCommunicationBusy
                && ((IWizardPage)CurrentPage).StepIndex > 0 && ((IWizardPage)CurrentPage).CanMoveToPreviousPage();
        }

        public override void Translate()
        {
            bool isSafetyModeEnabled = UipTools.Device.Options.GetBoolOption(SafetyModeEnabledOption);

            // Only the message is recomputed here, in the current language; the block flags follow
            // option changes instead.
            BlockMessage = isSafetyModeEnabled ? ResourceManager.FindString("STR_VerifyLevelSafetyModeInfo"): ResourceManager.FindString("STR_VerifyLevelWpInfo");

            base.Translate();
        }

        #endregion

        #region

        protected virtual void UpdateDeviceOptions()
        {
            bool deviceIsWriteProtected = UipTools.Device.Options.IsWriteProtected;
            bool isSafetyModeEnabled = UipTools.Device.Options.GetBoolOption(SafetyModeEnabledOption);

            // Safety mode takes precedence. A write-protected device with safety mode off gives
            // IsBlockedByWriteProtection true; with safety mode on, only IsBlockedBySafetyMode is
            // true. IsBlocked is true if either holds.
            IsBlockedBySafetyMode = isSafetyModeEnabled;
            IsBlockedByWriteProtection = deviceIsWriteProtected && !isSafetyModeEnabled;

            BlockMessage = isSafetyModeEnabled ? ResourceManager.FindString("STR_VerifyLevelSafetyModeInfo") : ResourceManager.FindString("STR_VerifyLevelWpInfo");
            IsBlocked = deviceIsWriteProtected || isSafetyModeEnabled;
        }

        #endregion

        #region IDisposable Support

        private bool disposed;

        protected override void Dispose(bool disposing)
        {
            // A repeated call returns at once, so the handler removal and base.Dispose happen only
            // on the first call; removal also requires disposing to be true.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                UipTools.Device.Options.PropertyChanged -= OnDeviceOptionsChanged;
            }

            disposed = true;

            // Call base class implementation.
            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        private void OnDeviceOptionsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.UpdateDeviceOptions();
        }

        #endregion
    }
}
