/*
 * Drives the tank end shape page, offering fixed Dome and Flat buttons that write into the end
 * shape parameter through the base class. Assigning the end shape parameter makes it
 * CurrentTankShape. CheckValidity reads the tank shape parameter and counts the page as valid only
 * for horizontal cylindric tanks.
 */
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages.Converters;
using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsTankEndShapeViewModel : GsTankShapePageBase
    {
        internal GsTankEndShapeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            Label.Reference = "STR_EndShape";

            var buttonEntries = new List<SelectableButtonEntry>();
            var imagePath = ResourceManager.FindString("IMG_IconEndShapeDome");
            buttonEntries.Add(new SelectableButtonEntry("STR_Dome", (int)Controls.Tank.TankEndShapeType.Dome, imagePath));

            imagePath = ResourceManager.FindString("IMG_IconEndShapeFlat");
            buttonEntries.Add(new SelectableButtonEntry("STR_Flat", (int)Controls.Tank.TankEndShapeType.Flat, imagePath));

            Buttons = new SelectableButtonsGroup(buttonEntries);

            // Maps the end shape parameter's DisplayValue back to a button value when the
            // selection is refreshed.
            TankShapeConverter = new TankEndShapeConverter();

            SelectTankShapeLabel = new LocalizedString("STR_SelectTankEndShape");
        }

        public override string Name
        {
            get
            {
                return "TankEndShape";
            }
        }

        public override IParameterViewModel TankEndShapeParameter
        {
            get
            {
                return base.TankEndShapeParameter;
            }

            internal set
            {
                // Only a different instance is stored and made CurrentTankShape, which the base
                // uses to select and write the chosen button.
                if (TankEndShapeParameter != value)
                {
                    base.TankEndShapeParameter = value;
                    CurrentTankShape = value;
                }
            }
        }

        protected override bool CheckValidity()
        {
            bool result = false;

            TankShapeConverter tankShapeConverter = new TankShapeConverter();
            // Needs TankShapeParameter set through SetTankShapeParameters, even though this page
            // edits the end shape.
            var currentTankShape = (TankShapeType)tankShapeConverter.Convert(TankShapeParameter.DisplayValue, null, null, null);

            if ((currentTankShape == TankShapeType.HorizontalCylindric))
            {
                result = true;
            }

            return result;
        }
    }
}
