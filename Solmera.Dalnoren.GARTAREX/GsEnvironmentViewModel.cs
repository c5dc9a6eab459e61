/*
 * Wizard page where the user picks whether the tank product is liquid or solid. The two buttons
 * carry TankProductTypeType values, and selecting one writes that value as text into the
 * PM_Tank-ProductType display value. RefreshButtonSelection works the other way: after load and
 * after each refresh, it converts the parameter's current display value back into a button choice.
 * Applying writes the parameters, then blocks for a fixed wait before unlocking communication and
 * running the callback. The other tank parameters are registered alongside the product type.
 */
namespace Solmera.Dalnoren.GARTAREX
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Windows.Input;

	using Solmera.Dalnoren.UI;
	using Solmera.Dalnoren.UI.Controls;
	using EnvironmentProduct = Solmera.Dalnoren.UI.Controls.Tank.TankProductTypeType;

	public class GsEnvironmentViewModel : WizardPageBase
	{
		/// <summary>
		/// Wait in milliseconds (30 s) between writing and unlocking communication.
		/// </summary>
		private const int MountingTypeApplyingTime = 30000;

		/// <summary>
		/// Set by Dispose; ApplyChangesSync checks it so the callback is skipped if the page was
		/// disposed during the wait.
		/// </summary>
		private bool disposed;

		public GsEnvironmentViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
		{
			this.Label.Reference = "STR_ProductType";

			this.Parameters.AddParameter("PM_Tank-ReferenceHeight");
			this.Parameters.AddParameter("PM_Tank-TankShapeHeight");
			this.Parameters.AddParameter("PM_Tank-TankShapeWidth");
			this.Parameters.AddParameter("PM_Tank-BottomOffset");
			this.Parameters.AddParameter("PM_Tank-TopShapeHeight");
			this.Parameters.AddParameter("PM_Tank-BottomShapeHeight");
			this.Parameters.AddParameter("PM_Tank-EndShapeLength");
			this.Parameters.AddParameter("PM_Tank-TankShape");
			this.Parameters.AddParameter("PM_Tank-TankBottomShape");
			this.Parameters.AddParameter("PM_Tank-TankTopShape");
			this.Parameters.AddParameter("PM_Tank-TankEndShape");
			this.Parameters.AddParameter("PM_Tank-MountingType");
			this.Parameters.AddParameter("PM_Tank-ProductType");
			this.Parameters.AddParameter("PM_Tank-AntennaType");
			this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength");

			var buttonsList = new List<SelectableButtonEntry>();

			var imgLiquid = ResourceManager.FindString("IMG_IconEnvironmentLiquid");
			buttonsList.Add(new SelectableButtonEntry("STR_Liquid", (int)EnvironmentProduct.Liquid, imgLiquid));

			var imgSolids = ResourceManager.FindString("IMG_IconEnvironmentSolids");
			buttonsList.Add(new SelectableButtonEntry("STR_Solid", (int)EnvironmentProduct.Solid, imgSolids));

			this.Buttons = new SelectableButtonsGroup(buttonsList);
			this.SelectButton = new RelayCommand<int>(p => this.ExecuteSelectButton(p));
		}

		public override string Name
		{
			get
			{
				return "Environment";
			}
		}

		public SelectableButtonsGroup Buttons { get; private set; }

		public ICommand SelectButton { get; private set; }

		public override void Translate()
		{
			this.Buttons.Translate();
			base.Translate();
		}

		public override void Load()
		{
			base.Load();
			this.RefreshButtonSelection();
		}

		protected override bool CheckValidity()
		{
			var options = (R5408DeviceOptions)this.UipTools.Device.Options;

			// The page is offered only when the device options enable both liquid and solid.
			return options.IsOptionLiquidEnabled && options.IsOptionSolidEnabled;
		}

		protected override void RefreshValuesCallback()
		{
			this.RefreshButtonSelection();

			base.RefreshValuesCallback();
		}

		protected override void ForceRefreshValuesCallback()
		{
			this.RefreshButtonSelection();

			base.ForceRefreshValuesCallback();
		}

		protected override void ApplyChangesSync(Action operationCallback)
		{
			this.Parameters.ApplyChanges(false);

			// Blocks the calling thread for the full 30 s, whatever the write's outcome.
			Thread.Sleep(MountingTypeApplyingTime);

			this.UnlockCommunication();

			if (!this.disposed && operationCallback != null)
			{
				operationCallback();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (this.disposed)
			{
				return;
			}

			this.disposed = true;
			base.Dispose(disposing);
		}

		private void RefreshButtonSelection()
		{
			var productTypeConverter = new UI.Pages.Converters.TankProductTypeConverter();
			// Reselecting through ExecuteSelectButton also writes the converted value back into
			// the same parameter.
			this.ExecuteSelectButton((int)productTypeConverter.Convert(this.Parameters["PM_Tank-ProductType"].DisplayValue, null, null, null));
		}

		private void ExecuteSelectButton(int value)
		{
			this.Buttons.Select(value);
			// Stores the enum's integer as text; for example, choosing Solid writes the string
			// form of (int)EnvironmentProduct.Solid.
			this.Parameters["PM_Tank-ProductType"].DisplayValue = value.ToString();
		}
	}
}
