/*
 * Upgrade page that registers the active software functions parameter for reading. It also stores
 * whether its header is shown, a value fixed at construction by the caller.
 */
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    public class UpgradeViewModel : DevicePageBase
    {
        public UpgradeViewModel(UipUiTools uipTools, IPage parentPage, bool isHeaderVisible)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Upgrade";

            IsHeaderVisible = isHeaderVisible;

            Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.Read);
        }

        public override string Name => "Upgrade";

        public bool IsHeaderVisible { get; }
    }
}
