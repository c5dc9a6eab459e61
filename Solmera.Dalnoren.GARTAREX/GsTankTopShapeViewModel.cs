using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.GARTAREX.Converters;
using TankTopShapeConverter = Solmera.Dalnoren.UI.Pages.Converters.TankTopShapeConverter;


namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// View model of the PlanMate guided setup page to set the tank top shape.
	/// </summary>
	public class GsTankTopShapeViewModel : GsTankShapePageBase
	{
		/// <summary>
		/// Fixed set of three top shapes whose entry values come from TankTopShapeType.
		/// </summary>
		public GsTankTopShapeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional, List<IParameterViewModel> parameters)
			: base(uipTools, parentPage, isOptional, parameters)
		{
			Label.Reference = "STR_TopShape";

			List<SelectableButtonEntry> entries = new List<SelectableButtonEntry>();

			string imageSource = ResourceManager.FindString("IMG_IconTopShapeDome");
			entries.Add(new SelectableButtonEntry("STR_Dome", (int)TankTopShapeType.Dome, imageSource));
			imageSource = ResourceManager.FindString("IMG_IconTopShapeFlat");
			entries.Add(new SelectableButtonEntry("STR_Flat", (int)TankTopShapeType.Flat, imageSource));
			imageSource = ResourceManager.FindString("IMG_IconTopShapeConical");
			entries.Add(new SelectableButtonEntry("STR_Conical", (int)TankTopShapeType.Conical, imageSource));

			Buttons = new SelectableButtonsGroup(entries);

			CurrentTankShape = Parameters["PM_Tank-TankTopShape"];
			TankShapeConverter = new TankTopShapeConverter();
			SelectTankShapeLabel = new LocalizedString("STR_SelectTankTopShape");
		}


		/// <summary>
		/// Gets the name of the page.
		/// </summary>
		public override string Name { get { return "TankTopShape"; } }


		/// <summary>
		/// Returns true if the top shape page should be shown.
		/// </summary>
		/// <returns>True if the page should be shown, false otherwise.</returns>
		protected override bool CheckValidity()
		{						
			bool topShapeIsValid = false;

			TankShapeConverter tankShapeConverter = new TankShapeConverter();
			// Only vertical cylinders show this page; for cubical tanks the shape page forces the
			// top to flat instead.
			TankShapeType tankShape = (TankShapeType)tankShapeConverter.Convert(Parameters["PM_Tank-TankShape"].DisplayValue, null, null, null);
			if (tankShape == TankShapeType.VerticalCylinder)
			{
				topShapeIsValid = true;
			}

			return topShapeIsValid;
		}
	}
}
