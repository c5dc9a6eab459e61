/*
 * Builds the bottom shape page; Build fills the button group first, so SetTankShapeParameters and
 * SetTankBottomParameters must already have run, or RefreshButtons meets a null parameter.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public class GsTankBottomShapeViewModelBuilder : GsTankShapePagesBuilderBase<GsTankBottomShapeViewModel>
    {
        public GsTankBottomShapeViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional)
        {
            Product = new GsTankBottomShapeViewModel(uipTools, parentPage, isOptional);
        }

        public override GsTankBottomShapeViewModel Build()
        {
            Product.RefreshButtons();

            return base.Build();
        }
    }
}
