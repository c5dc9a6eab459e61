/*
 * Drives the tank bottom shape page, whose buttons depend on the tank shape read from
 * TankShapeParameter. Picking a button writes the bottom shape into the bottom shape parameter,
 * which also serves as CurrentTankShape. The sibling shape pages build their buttons in the
 * constructor, but this page builds them in RefreshButtons. The builder calls RefreshButtons at
 * Build and Load calls it again, and it rebuilds the group only when the tank shape has changed.
 * CheckValidity limits the page to vertical cylindric and cubical tanks.
 */
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages.Converters;
using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Pages
{
    public class GsTankBottomShapeViewModel : GsTankShapePageBase
    {
        /// <summary>
        /// Tank shape that the current Buttons group was built for; RefreshButtons compares it with
        /// the live tank shape to skip a rebuild.
        /// </summary>
        private TankShapeType selectedTankShape;

        internal GsTankBottomShapeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            Label.Reference = "STR_BottomShape";

            TankShapeConverter = new TankBottomShapeConverter();

            SelectTankShapeLabel = new LocalizedString("STR_SelectTankBottomShape");
        }

        public override string Name
        {
            get
            {
                return "TankBottomShape";
            }
        }

        public override IParameterViewModel TankBottomShapeParameter
        {
            get
            {
                return base.TankBottomShapeParameter;
            }

            // Assigning a new parameter also makes it CurrentTankShape, so button clicks handled
            // in the base class write the bottom shape; assigning the same instance again does
            // nothing.
            internal set
            {
                if (TankBottomShapeParameter != value)
                {
                    base.TankBottomShapeParameter = value;
                    CurrentTankShape = value;
                }
            }
        }

        public override void Load()
        {
            base.Load();

            // Rebuilds the buttons if the tank shape was changed on another page since they were
            // last built.
            RefreshButtons();
        }

        internal void RefreshButtons()
        {
            TankShapeConverter tankShapeConverter = new TankShapeConverter();
            var currentTankShape = (TankShapeType)tankShapeConverter.Convert(TankShapeParameter.DisplayValue, null, null, null);

            // The null check forces a build on the first call, when selectedTankShape still holds
            // its default value and could match the current shape by chance.
            if ((Buttons != null) && (selectedTankShape == currentTankShape))
            {
                return;
            }

            var buttonEntries = new List<SelectableButtonEntry>();
            var imagePath = string.Empty;

            // Entries are added in display order. A vertical cylinder gets Dome, Flat, Conical and
            // FlatInclined; a cubical tank gets Flat, Pyramid (stored with the Conical value) and
            // FlatInclined; any other shape gets only Flat.
            if (currentTankShape == TankShapeType.VerticalCylindric)
            {
                imagePath = ResourceManager.FindString("IMG_IconBottomShapeDome");
                buttonEntries.Add(new SelectableButtonEntry("STR_Dome", (int)TankBottomShapeType.Dome, imagePath));
            }

            imagePath = ResourceManager.FindString("IMG_IconBottomShapeFlat");
            buttonEntries.Add(new SelectableButtonEntry("STR_Flat", (int)TankBottomShapeType.Flat, imagePath));

            if (currentTankShape == TankShapeType.VerticalCylindric)
            {
                imagePath = ResourceManager.FindString("IMG_IconBottomShapeConical");
                buttonEntries.Add(new SelectableButtonEntry("STR_Conical", (int)TankBottomShapeType.Conical, imagePath));
            }

            if (currentTankShape == TankShapeType.Cubical)
            {
                imagePath = ResourceManager.FindString("IMG_IconBottomShapeConical");
                buttonEntries.Add(new SelectableButtonEntry("STR_Pyramid", (int)TankBottomShapeType.Conical, imagePath));
            }

            if (currentTankShape == TankShapeType.VerticalCylindric)
            {
                imagePath = ResourceManager.FindString("IMG_IconBottomShapeInclinedVerticalCylinder");
                buttonEntries.Add(new SelectableButtonEntry("STR_FlatInclined", (int)TankBottomShapeType.FlatInclined, imagePath));
            }

            if (currentTankShape == TankShapeType.Cubical)
            {
                imagePath = ResourceManager.FindString("IMG_IconBottomShapeInclinedCubical");
                buttonEntries.Add(new SelectableButtonEntry("STR_FlatInclined", (int)TankBottomShapeType.FlatInclined, imagePath));
            }

            Buttons = new SelectableButtonsGroup(buttonEntries);
            // Highlights the button that matches the stored bottom shape, converted by the bottom
            // shape converter set in the constructor.
            Buttons.Select((int)TankShapeConverter.Convert(CurrentTankShape.DisplayValue, null, null, null));

            selectedTankShape = currentTankShape;
            // Buttons has no change notification of its own, so the view is told about the new
            // group here.
            RaisePropertyChanged("Buttons");
        }

        protected override bool CheckValidity()
        {
            bool result = false;

            TankShapeConverter tankShapeConverter = new TankShapeConverter();
            var currentTankShape = (TankShapeType)tankShapeConverter.Convert(TankShapeParameter.DisplayValue, null, null, null);

            // Horizontal cylindric, spherical and other tank shapes leave the result false.
            if ((currentTankShape == TankShapeType.VerticalCylindric) || (currentTankShape == TankShapeType.Cubical))
            {
                result = true;
            }

            return result;
        }
    }
}
