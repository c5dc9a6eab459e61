/*
 * Creates the top shape page as the product for the shared tank shape builder methods.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public class GsTankTopShapeViewModelBuilder : GsTankShapePagesBuilderBase<GsTankTopShapeViewModel>
    {
        public GsTankTopShapeViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional)
        {
            Product = new GsTankTopShapeViewModel(uipTools, parentPage, isOptional);
        }
    }
}
