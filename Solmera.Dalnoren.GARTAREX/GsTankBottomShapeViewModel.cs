/*
 * Offers the tank bottom shape as a group of image buttons whose set depends on the chosen tank
 * shape. The constructor ties the page to the bottom-shape parameter and its converter, then
 * builds the buttons; Load rebuilds them when the tank shape has changed since the last build.
 * Cylindrical tanks get dome, flat, conical and inclined buttons (values 0–3), cubical tanks get
 * flat, pyramid and inclined (1–3), and any other shape gets flat only. The page counts as valid
 * only for cylindrical or cubical tanks.
 */
using System;
using System.Collections.Generic;
using Solmera.Dalnoren.GARTAREX.Converters;
using TankBottomShapeConverter = Solmera.Dalnoren.UI.Pages.Converters.TankBottomShapeConverter;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// GS page for the tank bottom geometry.
    /// </summary>
    public class GsTankBottomShapeViewModel : GsTankShapePageBase
    {
        /// <summary>
        /// Tank shape the current buttons were built for; lets RefreshButtons skip rebuilding when
        /// it is unchanged.
        /// </summary>
        private TankShapeType selectedTankShape;

        /// <summary>
        /// Initializes a new instance of the <see cref="GsTankBottomShapeViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">Common administrator for the application.</param>
        /// <param name="parentPage">The optional parent page.</param>
        /// <param name="isOptional">Controls if the logic is optional.</param>
        public GsTankBottomShapeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional, List<IParameterViewModel> parameters)
            : base(uipTools, parentPage, isOptional, parameters)
        {
            // Configure the page.
            Label.Reference = "STR_BottomShape";

            // Initialize the current tank shape.
            CurrentTankShape = Parameters["PM_Tank-TankBottomShape"];
            // Used in RefreshButtons to turn the current bottom-shape display value into the int
            // of the button to select.
            TankShapeConverter = new TankBottomShapeConverter();
            SelectTankShapeLabel = new LocalizedString("STR_SelectTankBottomShape");

            // Builds the initial buttons so they exist before the first Load.
            RefreshButtons();
        }

        /// <inheritdoc />
        public override string Name => "TankBottomShape";

        /// <inheritdoc />
        public override void Load()
        {
            base.Load();
            // Runs after base.Load so the tank shape read here is the one the base just loaded.
            RefreshButtons();
        }

        /// <inheritdoc />
        protected override bool CheckValidity()
        {
            // Converts the tank shape display value to a shape type; only cylindrical and cubical
            // tanks make this page valid.
            bool valid = false;

            var conv = new TankShapeConverter();
            var tankShapeType = (TankShapeType)conv.Convert(Parameters["PM_Tank-TankShape"].DisplayValue, null, null, null);
            if ((tankShapeType == TankShapeType.Cylindrical) ||
                (tankShapeType == TankShapeType.Cubical))
            {
                valid = true;
            }

            return valid;
        }

        private void RefreshButtons()
        {
            // Converts the tank shape display value the same way CheckValidity does.
            var conv = new TankShapeConverter();
            var tankShapeType = (TankShapeType)conv.Convert(Parameters["PM_Tank-TankShape"].DisplayValue, null, null, null);

            // Check if it is necessary to change the page content.
            if ((Buttons != null) && (selectedTankShape == tankShapeType))
            {
                // Keeps the existing group and its selection when the tank shape has not changed.
                return;
            }

            // Retrieve the tank shape type from the source data model.
            var entries = new List<SelectableButtonEntry>();

            string imagePath;

            // Buttons are added in ascending value order, and their set depends on the tank shape.
            if (TankShapeType.Cylindrical == tankShapeType)
            {
                imagePath = ResourceManager.FindString("IMG_IconBottomShapeDome");
                entries.Add(new SelectableButtonEntry("STR_Dome", 0, imagePath));
            }

            imagePath = ResourceManager.FindString("IMG_IconBottomShapeFlat");
            // Flat (value 1) is the only button offered for every tank shape.
            entries.Add(new SelectableButtonEntry("STR_Flat", 1, imagePath));

            if (TankShapeType.Cylindrical == tankShapeType)
            {
                imagePath = ResourceManager.FindString("IMG_IconBottomShapeConical");
                entries.Add(new SelectableButtonEntry("STR_Conical", 2, imagePath));
            }

            if (TankShapeType.Cubical == tankShapeType)
            {
                imagePath = ResourceManager.FindString("IMG_IconBottomShapeConical");
                // Cubical tanks reuse the conical image and value 2 but label the button as a
                // pyramid.
                entries.Add(new SelectableButtonEntry("STR_Pyramid", 2, imagePath));
            }

            if (TankShapeType.Cylindrical == tankShapeType)
            {
                imagePath = ResourceManager.FindString("IMG_IconBottomShapeInclinedVerticalCylinder");
                entries.Add(new SelectableButtonEntry("STR_FlatInclined", 3, imagePath));
            }

            // Special handling only for cubical tanks. Convention asks for downward cone.
            if (TankShapeType.Cubical == tankShapeType)
            {
                imagePath = ResourceManager.FindString("IMG_IconBottomShapeInclinedCubical");
                // Same label and value 3 as the cylindrical inclined button, with a cubical image.
                entries.Add(new SelectableButtonEntry("STR_FlatInclined", 3, imagePath));
            }

            // Assign and refresh all buttons.
            Buttons = new SelectableButtonsGroup(entries);
            // The selected value comes from the bottom-shape parameter through the bottom-shape
            // converter, so it matches the button values 0–3.
            Buttons.Select(
                (int)TankShapeConverter.Convert(
                    CurrentTankShape.DisplayValue, typeof(int), null, null));
            // Recorded only after a rebuild, so the next call can detect an unchanged shape.
            selectedTankShape = tankShapeType;

            // Announces the new Buttons instance so bound views pick it up.
            RaisePropertyChanged("Buttons");
        }
    }
}
