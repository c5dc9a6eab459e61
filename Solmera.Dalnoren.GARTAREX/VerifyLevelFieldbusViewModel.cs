/*
 * Sets up fieldbus level verification as a single-step wizard whose only page, a
 * GsVerifyLevelFieldbusViewModel, is made current at step index 0.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public class VerifyLevelFieldbusViewModel : VerifyLevelViewModel
    {
        public VerifyLevelFieldbusViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Pages.Add(new GsVerifyLevelFieldbusViewModel(this.UipTools, this, true));

            this.StepCount = 1;
            this.StepIndex = 0;
            this.CurrentPageInternal = this.Pages[0];
        }
    }
}
