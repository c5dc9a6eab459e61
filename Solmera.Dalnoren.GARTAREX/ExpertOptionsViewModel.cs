namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls.Dialog;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Container page holding the input register, holding register and device command sub-pages.
    /// </summary>
    public class ExpertOptionsViewModel : DevicePageBase
    {
        public ExpertOptionsViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_ExpertOptions";

            this.Pages.Add(new InputRegistersViewModel(this.UipTools, this));
            this.Pages.Add(new HoldingRegistersViewModel(this.UipTools, this));
            this.Pages.Add(new RunDeviceCommandViewModel(this.UipTools, this));

            // The first sub-page is shown until Navigate selects another.
            this.CurrentPageInternal = this.Pages[0];
        }

        public override string Name
        {
            get
            {
                return "ExpertOptions";
            }
        }

        public override void Navigate(string path, bool isBackAvailable, IPage currentPage, List<PathElement> history)
        {
            // Element 1 of the backslash-separated path names the sub-page. If no name matches,
            // the current page stays.
            string[] pathElements = path.Split('\\');

            if (pathElements.Count() > 1)
            {
                foreach (IPage page in this.Pages)
                {
                    if (page.Name == pathElements[1])
                    {
                        this.CurrentPageInternal = page;
                        break;
                    }
                }
            }

            // An empty path is passed, so navigation goes no deeper than this page.
            base.Navigate(string.Empty, isBackAvailable, currentPage, history);
        }

        protected override void ApplyChangesCommandExecute(string str)
        {
            // Hidden again in ApplyChangesCallback.
            this.UipTools.Dialog.Progress.Show();
            base.ApplyChangesCommandExecute(str);
        }

        protected override void ApplyChangesCallback()
        {
            this.UipTools.Dialog.Progress.Hide();
            base.ApplyChangesCallback();
        }
    }
}
