using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.GARTAREX.Converters;
using TankEndShapeConverter = Solmera.Dalnoren.UI.Pages.Converters.TankEndShapeConverter;


namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// View model of the PlanMate guided setup page to set the tank end shape.
	/// </summary>
	public class GsTankEndShapeViewModel : GsTankShapePageBase
	{
		/// <summary>
		/// The end shape choices do not depend on other parameters, so the buttons are built once
		/// here. Entry values come from TankEndShapeType, so a selected button maps straight to the
		/// stored value.
		/// </summary>
		public GsTankEndShapeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional, List<IParameterViewModel> parameters)
			: base(uipTools, parentPage, isOptional, parameters)
		{
			Label.Reference = "STR_EndShape";

			List<SelectableButtonEntry> entries = new List<SelectableButtonEntry>();

			string imageSource = ResourceManager.FindString("IMG_IconEndShapeDome");
			entries.Add(new SelectableButtonEntry("STR_Dome", (int)TankEndShapeType.Dome, imageSource));
			imageSource = ResourceManager.FindString("IMG_IconEndShapeFlat");
			entries.Add(new SelectableButtonEntry("STR_Flat", (int)TankEndShapeType.Flat, imageSource));

			Buttons = new SelectableButtonsGroup(entries);

			// The parameter this page edits, and the converter between its display value and the
			// button value.
			CurrentTankShape = Parameters["PM_Tank-TankEndShape"];
			TankShapeConverter = new TankEndShapeConverter();
			SelectTankShapeLabel = new LocalizedString("STR_SelectTankEndShape");
		}


		/// <summary>
		/// Gets the name of the page.
		/// </summary>
		public override string Name { get { return "TankEndShape"; } }


		/// <summary>
		/// Returns true if the end shape page should be shown.
		/// </summary>
		/// <returns>True if the page should be shown, false otherwise.</returns>
		protected override bool CheckValidity()
		{
			bool endShapeIsValid = false;

			TankShapeConverter tankShapeConverter = new TankShapeConverter();
			// Shown only for horizontal cylinders; every other shape skips this page.
			TankShapeType tankShape = (TankShapeType)tankShapeConverter.Convert(Parameters["PM_Tank-TankShape"].DisplayValue, null, null, null);
			if (tankShape == TankShapeType.HorizontalCylinder)
			{
				endShapeIsValid = true;
			}

			return endShapeIsValid;
		}
	}
}
