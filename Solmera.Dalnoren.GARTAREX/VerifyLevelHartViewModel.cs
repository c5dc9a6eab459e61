/*
 * Sets up HART level verification as a single-step wizard whose only page, a
 * GsVerifyLevelHartViewModel, is made current at step index 0.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public class VerifyLevelHartViewModel : VerifyLevelViewModel
    {
        public VerifyLevelHartViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Pages.Add(new GsVerifyLevelHartViewModel(this.UipTools, this, true));

            this.StepCount = 1;
            this.StepIndex = 0;
            this.CurrentPageInternal = this.Pages[0];
        }
    }
}
