/*
 * Runs a startup step that builds the configuration status bar, installs it on the root page and
 * initialises it. After that, the base synchronous refresh runs with the given callback.
 */
using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.UI.Pages
{
    public class ConfigStartupStatusBarViewModel : StartupViewModelBase
    {
        /// <summary>
        /// Kept from the constructor until the refresh, when it is passed to the new status bar.
        /// </summary>
        private readonly ConfigStatusBarInitInfo statusBarInitInfo;

        public ConfigStartupStatusBarViewModel(UipUiTools uipTools, IPage parentPage, StartupInitInfo initInfo, ConfigStatusBarInitInfo statusBarInitInfo)
            : base(uipTools, parentPage, initInfo)
        {
            this.statusBarInitInfo = statusBarInitInfo;
        }

        #region Public properties

        public override string Name
        {
            get
            {
                return NameProvider.StartupStatusBar;
            }
        }

        #endregion Public properties

        #region Overridden methods

        protected override void RefreshValuesSync(Action operationCallback)
        {
            // The cast requires the navigation root page to implement IRootPage. Otherwise it
            // throws InvalidCastException.
            var rootPage = (IRootPage)base.UipTools.Navigation.RootPage;
            rootPage.StatusBar = new ConfigStatusBarViewModel(base.UipTools, rootPage, this.statusBarInitInfo);
            // Init runs before the base refresh, so the bar is ready before the operation callback
            // can run.
            rootPage.StatusBar.Init();

            base.RefreshValuesSync(operationCallback);
        }

        #endregion
    }
}
