/*
 * Drives the main tank shape page with five fixed buttons, one per tank shape, and writes the
 * choice into the tank shape parameter. Before the base applies changes, AdjustTankShapes aligns
 * the top and bottom shape parameters with the tank shape. After applying, a cubical tank has a
 * flat top and no dome bottom. The top and bottom shape parameters must therefore also be set
 * through the builder.
 */
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages.Converters;
using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsTankShapeViewModel : GsTankShapePageBase
    {
        internal GsTankShapeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            Label.Reference = "STR_TankShape";

            var buttonEntries = new List<SelectableButtonEntry>();
            var imagePath = ResourceManager.FindString("IMG_IconTankShapeVerticalCylinder");
            buttonEntries.Add(new SelectableButtonEntry("STR_Vertical_Cylinder", (int)TankShapeType.VerticalCylindric, imagePath));

            imagePath = ResourceManager.FindString("IMG_IconTankShapeHohizontalCylinder");
            buttonEntries.Add(new SelectableButtonEntry("STR_Horizontal_Cylinder", (int)TankShapeType.HorizontalCylindric, imagePath));

            imagePath = ResourceManager.FindString("IMG_IconTankShapeSphericalTank");
            buttonEntries.Add(new SelectableButtonEntry("STR_Spherical_Tank", (int)TankShapeType.Spherical, imagePath));

            imagePath = ResourceManager.FindString("IMG_IconTankShapeCubicalTank");
            buttonEntries.Add(new SelectableButtonEntry("STR_Cubical_Tank", (int)TankShapeType.Cubical, imagePath));

            imagePath = ResourceManager.FindString("IMG_IconBlank");
            buttonEntries.Add(new SelectableButtonEntry("STR_Other", (int)TankShapeType.Other, imagePath));

            Buttons = new SelectableButtonsGroup(buttonEntries);

            TankShapeConverter = new TankShapeConverter();

            SelectTankShapeLabel = new LocalizedString("STR_SelectTankShape");
        }

        public override string Name
        {
            get
            {
                return "TankShape";
            }
        }

        public override IParameterViewModel TankShapeParameter
        {
            get
            {   
                return base.TankShapeParameter;
            }

            internal set
            {
                // Only a new instance is stored and made CurrentTankShape, the parameter the base
                // writes button choices into.
                if (TankShapeParameter != value)
                {
                    base.TankShapeParameter = value;
                    CurrentTankShape = value;
                }
            }
        }

        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Runs first so the adjusted top and bottom values are in place when the base apply
            // runs.
            AdjustTankShapes();

            base.ApplyChangesSync(operationCallback);
        }

        private void AdjustTankShapes()
        {
            TankShapeConverter tankShapeConverter = new TankShapeConverter();
            TankTopShapeConverter tankTopShapeConverter = new TankTopShapeConverter();
            TankBottomShapeConverter tankBottomShapeConverter = new TankBottomShapeConverter();

            // All three parameters are read up front, so if any of them is null this throws.
            var tankShape = (TankShapeType)tankShapeConverter.Convert(TankShapeParameter.DisplayValue, null, null, null);
            var tankBottomShape = (TankBottomShapeType)tankBottomShapeConverter.Convert(TankBottomShapeParameter.DisplayValue, null, null, null);
            var tankTopShape = (TankTopShapeType)tankTopShapeConverter.Convert(TankTopShapeParameter.DisplayValue, null, null, null);

            // Only a cubical tank is adjusted. For example, a cubical tank with a Dome top and a
            // Dome bottom ends with both set to Flat, written as the enum's integer text. A
            // Conical or FlatInclined bottom is kept, matching the Pyramid and FlatInclined
            // buttons the bottom page offers cubical tanks.
            if (tankShape == TankShapeType.Cubical)
            {
                if (tankTopShape != TankTopShapeType.Flat)
                {
                    TankTopShapeParameter.DisplayValue = ((int)TankTopShapeType.Flat).ToString();
                }

                if (tankBottomShape == TankBottomShapeType.Dome)
                {
                    TankBottomShapeParameter.DisplayValue = ((int)TankBottomShapeType.Flat).ToString();
                }
            }
        }
    }
}
