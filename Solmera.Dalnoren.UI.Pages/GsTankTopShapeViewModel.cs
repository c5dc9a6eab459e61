/*
 * Drives the tank top shape page with fixed Dome, Flat and Conical buttons that write into the top
 * shape parameter through the base class. CheckValidity reads the tank shape parameter and makes
 * the page valid only for vertical cylindric tanks. For a cubical tank, the tank shape page forces
 * the top to Flat instead.
 */
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages.Converters;
using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsTankTopShapeViewModel : GsTankShapePageBase
    {
        internal GsTankTopShapeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            Label.Reference = "STR_TopShape";

            var buttonEntries = new List<SelectableButtonEntry>();
            var imagePath = ResourceManager.FindString("IMG_IconTopShapeDome");
            buttonEntries.Add(new SelectableButtonEntry("STR_Dome", (int)TankTopShapeType.Dome, imagePath));

            imagePath = ResourceManager.FindString("IMG_IconTopShapeFlat");
            buttonEntries.Add(new SelectableButtonEntry("STR_Flat", (int)TankTopShapeType.Flat, imagePath));

            imagePath = ResourceManager.FindString("IMG_IconTopShapeConical");
            buttonEntries.Add(new SelectableButtonEntry("STR_Conical", (int)TankTopShapeType.Conical, imagePath));

            Buttons = new SelectableButtonsGroup(buttonEntries);

            // Converts the top shape parameter's DisplayValue back to a button value when the
            // selection is refreshed.
            TankShapeConverter = new TankTopShapeConverter();

            SelectTankShapeLabel = new LocalizedString("STR_SelectTankTopShape");
        }

        public override string Name
        {
            get
            {
                return "TankTopShape";
            }
        }

        public override IParameterViewModel TankTopShapeParameter
        {
            get
            {
                return base.TankTopShapeParameter;
            }

            internal set
            {
                // A new instance is stored and becomes CurrentTankShape; reassigning the same one
                // is ignored.
                if (TankTopShapeParameter != value)
                {
                    base.TankTopShapeParameter = value;
                    CurrentTankShape = value;
                }
            }
        }

        protected override bool CheckValidity()
        {
            bool result = false;

            TankShapeConverter tankShapeConverter = new TankShapeConverter();
            // Needs TankShapeParameter from SetTankShapeParameters; a horizontal, spherical,
            // cubical or other tank leaves the result false.
            var currentTankShape = (TankShapeType)tankShapeConverter.Convert(TankShapeParameter.DisplayValue, null, null, null);

            if (currentTankShape == TankShapeType.VerticalCylindric)
            {
                result = true;
            }

            return result;
        }
    }
}
