using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.GARTAREX.Converters;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// View model of a PlanMate page related to setting the tank shape.
	/// </summary>
	public abstract class GsTankShapePageBase : WizardPageBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GsTankShapePageBase" /> class
		/// </summary>
		public GsTankShapePageBase(UipUiTools uipTools, IPage parentPage, bool isOptional, List<IParameterViewModel> parameters)
			: base(uipTools, parentPage, isOptional)
		{
			// A null or empty list falls back to the default tank parameter set. Otherwise only
			// the caller's list is registered, and no defaults are added to it.
			if(parameters == null || parameters.Count <= 0)
			{
				Parameters.AddParameter("PM_Tank-ReferenceHeight", ParameterHandling.Polled);
				Parameters.AddParameter("PM_Tank-TankShapeHeight", ParameterHandling.Polled);
				Parameters.AddParameter("PM_Tank-TankShapeWidth", ParameterHandling.Polled);
				Parameters.AddParameter("PM_Tank-BottomOffset", ParameterHandling.Polled);
				Parameters.AddParameter("PM_Tank-TopShapeHeight", ParameterHandling.Polled);
				Parameters.AddParameter("PM_Tank-BottomShapeHeight", ParameterHandling.Polled);
				Parameters.AddParameter("PM_Tank-EndShapeLength", ParameterHandling.Polled);
				// The four shape selectors are added without an explicit handling. The dimension,
				// mounting, product and antenna parameters around them are polled.
				Parameters.AddParameter("PM_Tank-TankShape");
				Parameters.AddParameter("PM_Tank-TankBottomShape");
				Parameters.AddParameter("PM_Tank-TankTopShape");
				Parameters.AddParameter("PM_Tank-TankEndShape");
				Parameters.AddParameter("PM_Tank-MountingType", ParameterHandling.Polled);
				Parameters.AddParameter("PM_Tank-ProductType", ParameterHandling.Polled);
				Parameters.AddParameter("PM_Tank-AntennaType", ParameterHandling.Polled);
				Parameters.AddParameter("PM_Tank-AntennaExtensionLength", ParameterHandling.Polled);
			}
			else
			{
				Parameters.AddParameters(parameters);
			}

			// The command parameter is a button index. The same number is written to the tank
			// shape parameter.
			SelectButton = new RelayCommand<int>((int p) => ExecuteSelectButton(p));
		}


		/// <summary>
		/// Gets the command to select a button.
		/// </summary>
		public ICommand SelectButton { get; private set; }


		/// <summary>
		/// Gets the buttons with the tank shapes.
		/// </summary>
		public SelectableButtonsGroup Buttons { get; protected set; }


		/// <summary>
		/// Gets the tank shape select label.
		/// </summary>
		public LocalizedString SelectTankShapeLabel { get; protected set; }


		/// <summary>
		/// Gets the tank shape parameter.
		/// </summary>
		public IParameterViewModel CurrentTankShape { get; protected set; }


		/// <summary>
		/// Gets the tank shape converter.
		/// </summary>
		public System.Windows.Data.IValueConverter TankShapeConverter { get; protected set; }


		/// <summary>
		/// Translates the page.
		/// </summary>
		public override void Translate()
		{
			SelectTankShapeLabel.Translate();
			Buttons.Translate();
			base.Translate();
		}


		/// <summary>
		/// A normal refresh and a forced refresh both only resynchronise the button selection with
		/// the tank shape parameter.
		/// </summary>
		protected override void RefreshValuesCallback()
		{
			RefreshButtonSelection();
		}

		#region Forced_Refresh
		protected override void ForceRefreshValuesCallback()
		{
			RefreshButtonSelection();
		}
		#endregion


		#region Actions


		#region Button_Actions


		/// <summary>
		/// Synchronous actions executed when the selected button changes.
		/// </summary>
		private void RefreshButtonSelection()
		{
			// Buttons, CurrentTankShape and TankShapeConverter are only assigned by derived
			// classes, so they must be set before any refresh. The converter result is unboxed to
			// int, so it must return a boxed int index.
			Buttons.Select((int)TankShapeConverter.Convert(CurrentTankShape.DisplayValue, null, null, null));
		}  
  
  
		/// <summary>
		/// Synchronous actions executed when the function to select a button is called.
		/// </summary>
		/// <param name="value">Converted value of the button to be selected.</param>
		private void ExecuteSelectButton(int value)
		{
			// The index is stored as decimal text, for example 2 becomes "2". The converter must
			// map that text back to the same index, or the next refresh selects a different
			// button.
			Buttons.Select(value);
			CurrentTankShape.DisplayValue = value.ToString();
		}

		#endregion

		#endregion
	}
}
