/*
 * Creates the end shape page as the product that the shared tank shape builder methods then fill
 * in.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public class GsTankEndShapeViewModelBuilder : GsTankShapePagesBuilderBase<GsTankEndShapeViewModel>
    {
        public GsTankEndShapeViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional)
        {
            Product = new GsTankEndShapeViewModel(uipTools, parentPage, isOptional);
        }
    }
}
