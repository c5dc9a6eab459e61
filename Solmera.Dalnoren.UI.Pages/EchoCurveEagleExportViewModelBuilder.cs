/*
 * Assembles an EchoCurveEagleExportViewModel fluently: the constructor creates the product and
 * marks Tag and SerialNumber as unset, and each step registers its named parameter as read-only,
 * stores it on the product and marks its part as set.
 */
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class EchoCurveEagleExportViewModelBuilder : PageBuilder<EchoCurveEagleExportViewModel>
    {
        public EchoCurveEagleExportViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            Parts["Tag"] = false;
            Parts["SerialNumber"] = false;
            Product      = new EchoCurveEagleExportViewModel(uipTools, parentPage);
        }


        public EchoCurveEagleExportViewModelBuilder Tag(string tag)
        {
            Product.Parameters.AddParameter(tag, ParameterHandling.readOnly);
            // The property holds the entry fetched back by the same name, so it is whatever the
            // parameter list registered for that name.
            Product.TagParameter = Product.Parameters[tag];
            Parts["Tag"]         = true;
            return this;
        }

        public EchoCurveEagleExportViewModelBuilder SerialNumber(string serialNumber)
        {
            Product.Parameters.AddParameter(serialNumber, ParameterHandling.readOnly);
            Product.SerialNumberParameter = Product.Parameters[serialNumber];
            Parts["SerialNumber"]         = true;
            return this;
        }
    }
}
