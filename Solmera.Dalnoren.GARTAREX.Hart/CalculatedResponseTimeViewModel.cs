/*
 * Device page that shows one parameter, the level measurement response time, under a localized
 * label reference. On each synchronous refresh it invalidates that parameter's value and then runs
 * the base refresh.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public class CalculatedResponseTimeViewModel : DevicePageBase
    {
        public CalculatedResponseTimeViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_CalculatedResponseTime";
            
            this.Parameters.AddParameter("PM_LevelMeasInfo-ResponseTime");
        }

        public override string Name
        {
            get
            {
                return "CalculatedResponseTime";
            }
        }

        protected override void RefreshValuesSync(System.Action operationCallback)
        {
            // The invalidation comes before the base call, so it is already in place when the base
            // refresh runs.
            this.Parameters["PM_LevelMeasInfo-ResponseTime"].DeviceParameter.Value.Invalidate();
            base.RefreshValuesSync(operationCallback);
        }
    }
}
