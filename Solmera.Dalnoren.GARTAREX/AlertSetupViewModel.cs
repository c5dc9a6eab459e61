using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.UI;
using System.Windows;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Database;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Alert setup page.
    /// </summary>
    public class AlertSetupViewModel : DevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertSetupViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">UipTools instance.</param>
        /// <param name="parentPage">Parent page.</param>
        public AlertSetupViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Configure label and create page object
            Label.Reference = "STR_AlertSetup";

 
            // Pages keeps the order added here, and Pages[0] below becomes the default page, so
            // the measurement recovery page must stay first.
            Pages.Add(new AlertSetupMeasurementRecoveryViewModel(UipTools, this));
            Pages.Add(new AlertSetupSignalQualityViewModel(UipTools, this));
            Pages.Add(new AlertSetupHighUserDefinedViewModel(UipTools, this));
            Pages.Add(new AlertSetupLowUserDefinedViewModel(UipTools, this));



            // Static path set to first page in list
            CurrentPageInternal = Pages[0];
        }

        /// <summary>
        /// Gets the unique name of this page.
        /// </summary>
        public override string Name
        {
            get
            {
                return "AlertSetup";
            }
        }

        /// <summary>
        /// Update our path based on our current page.
        /// </summary>
        /// <param name="path">Current path.</param>
        /// <param name="isBackAvailable">Back available flag.</param>
        /// <param name="currentPage">Current page.</param>
        /// <param name="history">Current history.</param>
        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            // Based on current path, determine which page to use as current
            string[] strTokens = path.Split('\\');

            // Should have at least two tokens. First is a page index and second is element name.
            if (strTokens.Count() > 1)
            {
                // Only the second token is compared, case-sensitively, against each page Name.
                // With a one-token path or no match, the current page is left unchanged.
                foreach (IPage page in Pages)
                {
                    // Page was supplied
                    if (page.Name == strTokens[1])
                    {
                        CurrentPageInternal = page;
                        break;
                    }
                }
            }

            // Call base navigation
            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        /// <summary>
        /// Applies the changes.
        /// </summary>
        /// <param name="str">Fake parameter added to support legacy applychanges</param>
        protected override void ApplyChangesCommandExecute(string str)
        {
            // The progress dialog stays open until ApplyChangesCallback hides it, so these two
            // overrides must stay paired.
            UipTools.Dialog.Progress.Show();
            base.ApplyChangesCommandExecute(str);
        }

        /// <summary>
        /// Applies new values to device and updates UI.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            // Hidden before the base callback runs, so the dialog opened in
            // ApplyChangesCommandExecute is closed before the UI is refreshed.
            UipTools.Dialog.Progress.Hide();
            base.ApplyChangesCallback();
        }
    }
}
