/*
 * Creates the main tank shape page as the product for the shared tank shape builder methods.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    public class GsTankShapeViewModelBuilder : GsTankShapePagesBuilderBase<GsTankShapeViewModel>
    {
        public GsTankShapeViewModelBuilder(UipUiTools uipTools, IPage parentPage, bool isOptional)
        {
            Product = new GsTankShapeViewModel(uipTools, parentPage, isOptional);
        }
    }
}
