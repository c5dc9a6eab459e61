/*
 * Drives the tank-shape page of the guided setup: the constructor fills the base class's button
 * group with five shape choices and binds it to the PM_Tank-TankShape parameter through
 * TankShapeConverter. The base class's select command and refresh callbacks then keep the selected
 * button and the parameter in step. When changes are applied and the chosen shape is cubical, the
 * top and bottom shape parameters are rewritten before the base apply runs.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.GARTAREX.Converters;
using TankBottomShapeConverter = Solmera.Dalnoren.UI.Pages.Converters.TankBottomShapeConverter;
using TankTopShapeConverter = Solmera.Dalnoren.UI.Pages.Converters.TankTopShapeConverter;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// View model of the PlanMate guided setup page to set the tank shape.
	/// </summary>
	public class GsTankShapeViewModel : GsTankShapePageBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GsTankShapeViewModel" /> class
		/// </summary>
		public GsTankShapeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional, List<IParameterViewModel> parameters)
			: base(uipTools, parentPage, isOptional, parameters)
		{
			Label.Reference = "STR_TankShape";

			List<SelectableButtonEntry> entries = new List<SelectableButtonEntry>();

			// Each entry pairs a label key, the enum value written to the parameter when that
			// button is chosen, and an icon path looked up from resources.
			string imageSource = ResourceManager.FindString("IMG_IconTankShapeVerticalCylinder");
			entries.Add(new SelectableButtonEntry("STR_Vertical_Cylinder", (int)TankShapeType.VerticalCylinder, imageSource));
			imageSource = ResourceManager.FindString("IMG_IconTankShapeHohizontalCylinder");
			entries.Add(new SelectableButtonEntry("STR_Horizontal_Cylinder", (int)TankShapeType.HorizontalCylinder, imageSource));
			imageSource = ResourceManager.FindString("IMG_IconTankShapeSphericalTank");
			entries.Add(new SelectableButtonEntry("STR_Spherical_Tank", (int)TankShapeType.Spherical, imageSource));
			imageSource = ResourceManager.FindString("IMG_IconTankShapeCubicalTank");
			entries.Add(new SelectableButtonEntry("STR_Cubical_Tank", (int)TankShapeType.Cubical, imageSource));
			imageSource = ResourceManager.FindString("IMG_IconBlank");
			entries.Add(new SelectableButtonEntry("STR_Other", (int)TankShapeType.Other, imageSource));

			Buttons = new SelectableButtonsGroup(entries);

			// Set together with the converter, because the base class converts this parameter's
			// DisplayValue to an int to pick the selected button.
			CurrentTankShape = Parameters["PM_Tank-TankShape"];			
			TankShapeConverter = new TankShapeConverter();
			SelectTankShapeLabel = new LocalizedString("STR_SelectTankShape");
		}


		/// <summary>
		/// Gets the name of the page.
		/// </summary>
		public override string Name { get { return "TankShape"; } }


		/// <summary>
		/// Defines special validation rules for some settings
		/// </summary>
		protected override void ApplyChangesSync(System.Action operationCallback)
		{
			// Runs before the base apply, so the rewritten top and bottom values are already set
			// when that apply starts.
			AdjustTankShapes();

			base.ApplyChangesSync(operationCallback);
		}


		private void AdjustTankShapes()
		{
			TankShapeConverter tankShapeConverter = new TankShapeConverter();
			TankTopShapeConverter tankTopShapeConverter = new TankTopShapeConverter();
			TankBottomShapeConverter tankBottomShapeConverter = new TankBottomShapeConverter();

			// Each shape is read by converting the shared parameter's DisplayValue string to its
			// enum type.
			TankShapeType tankShape = (TankShapeType)tankShapeConverter.Convert(Parameters["PM_Tank-TankShape"].DisplayValue, null, null, null);
			TankBottomShapeType tankBottomShape = (TankBottomShapeType)tankBottomShapeConverter.Convert(Parameters["PM_Tank-TankBottomShape"].DisplayValue, null, null, null);
			TankTopShapeType tankTopShape = (TankTopShapeType)tankTopShapeConverter.Convert(Parameters["PM_Tank-TankTopShape"].DisplayValue, null, null, null);

			// When the tank shape is cubical top and bottom shape of the tank must be flat
			if (tankShape == TankShapeType.Cubical)
			{
				// Any top shape other than flat is replaced, but the bottom shape is replaced only
				// when it is dome, so other bottom values stay as they are.
				if(tankTopShape != TankTopShapeType.Flat)
				{
					Parameters["PM_Tank-TankTopShape"].DisplayValue = "1";// Flat
				}

				if(tankBottomShape == TankBottomShapeType.Dome)
				{
					Parameters["PM_Tank-TankBottomShape"].DisplayValue = "1";// Flat
				}
			}
		}
	}
}
