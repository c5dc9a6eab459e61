/*
 * Edits a device table of up to 50 pairs, each an input-variable value and a scaled value. The
 * page's device values live in a parameter cache. They are copied into an observable list of
 * FloatParameterPair rows, which the page shows through a collection view. On apply, the rows are
 * written back into the cache in view order and the cache is applied. The selected input variable
 * decides which units the input column converts through. UpdatePoints applies those units both to
 * the cache entries and to the rows, and can keep the text already shown. The isPageRefreshed flag
 * keeps UpdatePoints idle until the first refresh callback, and the disposed flag turns the event
 * handlers into no-ops.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;

using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Chart;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Abstract wizard page for the scaled-variable table; concrete pages supply the rest of the
	/// wizard behaviour through WizardPageBase.
	/// </summary>
	public abstract class GsScaledVariableViewModel : WizardPageBase
	{
		#region fields

		/// <summary>
		/// Number of pairs covered by the indexed parameter names, from 1 to this value. The cache
		/// therefore holds 100 table entries, and SaveDevicePoints writes no row past this count.
		/// </summary>
		private const int MaximumTableSize = 50;

		/// <summary>
		/// Holds the indexed table entries apart from the base Parameters, so the refresh, apply
		/// and discard overrides must handle it next to the base cache.
		/// </summary>
		private readonly Solmera.Dalnoren.UI.ParameterCache pointParameters;
				
		/// <summary>
		/// Editable copies of the table entries. AddPoints fills them and SaveDevicePoints writes
		/// them back; edits reach the device only through that write-back.
		/// </summary>
		private readonly ObservableCollection<Solmera.Dalnoren.UI.FloatParameterPair> points;
		/// <summary>
		/// Unit text of table entry 1, read once at construction. UpdatePoints overwrites the units
		/// of every entry, and Dispose restores this value to all 50.
		/// </summary>
		private readonly string savedConstantUnit;
		/// <summary>
		/// Device unit of table entry 1, saved for the same restore in Dispose.
		/// </summary>
		private readonly IParameter savedDeviceUnit;

		private string variableHeader;
		private string scaledHeader;
		/// <summary>
		/// Only ever flipped, in Unload and in the delete command, so each flip raises a change
		/// notification; its true or false value has no meaning here.
		/// </summary>
		private bool endEditMode;

		/// <summary>
		/// Set by the refresh callbacks and never reset. Until it is set, UpdatePoints returns at
		/// once, so no unit changes happen before the device values have been read.
		/// </summary>
		private bool isPageRefreshed;
		private bool disposed;
		/// <summary>
		/// Backing field for IsPointsViewSorted; the setter keeps it in step with the sort
		/// descriptions on PointsView.
		/// </summary>
		private bool isPointsViewSorted;
		#endregion
		#region constructor

		/// <summary>
		/// Registers the page parameters and the 100 table entries, wires the change handlers, and
		/// creates the row list and its view. Dispose undoes each subscription made here.
		/// </summary>
		public GsScaledVariableViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
        {
			Label.Reference = "STR_ScaledVariable";

			#region parameters

			// Read-only entries are unit sources and status holders that UpdatePoints and
			// CheckTableStatus read or set locally. The others are edited and applied.
			Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PM_ScaledVar-CalcMethod");
			Parameters.AddParameter("CM_Display-ScaledVarName");
			Parameters.AddParameter("CM_Display-ScaledVarUnit");
			Parameters.AddParameter("PM_ScaledVar-NumberOfScaledValues");
			Parameters.AddParameter("PM_ScaledVar-InputVariable");
			Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.ReadOnly);
			Parameters.AddParameter("ScaledTableStatusLocal", ParameterHandling.ReadOnly);
			Parameters.AddParameter("DeviceScaledInputUnit", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PresentationScaledInputUnit", ParameterHandling.ReadOnly);
			Parameters.AddParameter("LengthUnit_m", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PresentationLengthUnit", ParameterHandling.ReadOnly);
			Parameters.AddParameter("VolumeUnit_m3", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PresentationVolumeUnit", ParameterHandling.ReadOnly);
			Parameters.AddParameter("VelocityUnit_m/s", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PresentationVelocityUnit", ParameterHandling.ReadOnly);
			Parameters.AddParameter("TemperatureUnit_C", ParameterHandling.ReadOnly);
			Parameters.AddParameter("PresentationTemperatureUnit", ParameterHandling.ReadOnly);

			// Name and unit both feed ScaledHeader, so a change to either one rebuilds the header
			// text.
			Parameters["CM_Display-ScaledVarName"].PropertyChanged += this.ScaledHeaderChanged;
			Parameters["CM_Display-ScaledVarUnit"].PropertyChanged += this.ScaledHeaderChanged;

			// Changing the input variable must re-run UpdatePoints so that the input column picks
			// up the matching units.
			Parameters["PM_ScaledVar-InputVariable"].PropertyChanged += this.InputVariableChanged;

			((ParameterViewModelBase)Parameters["CM_Display-ScaledVarName"]).ValidateValue = DisplayValidator.ValidateValue;
			((ParameterViewModelBase)Parameters["CM_Display-ScaledVarUnit"]).ValidateValue = DisplayValidator.ValidateValue;

			// The choice list is adjusted only when the validation carries enumerated items; with
			// any other validation type it is left untouched.
			var inputVariableValidation = Parameters["PM_ScaledVar-InputVariable"].ValidationInfo as ValueWithItemsParameterValidation<uint>;
			if (inputVariableValidation != null)
			{
				// Under the Hart protocol the item with value 7 is removed from the choices.
				if (UipTools.Device.DeviceInformation.Protocol == ProtocolType.Hart)
				{
					var massFlowEntry = inputVariableValidation.Items.Find(t => t.Value == 7u);
					if (massFlowEntry != null)
					{
						inputVariableValidation.Items.Remove(massFlowEntry);
					}
				}

				// Item 9 gets its own label. Case "9" in UpdatePoints gives that choice the
				// CM_Display-UserVarUnit unit.
				var userDefinedEntry = inputVariableValidation.Items.Find(t => t.Value == 9u) as LocalizedEnumeratedParameterEntry;
				if (userDefinedEntry != null)
				{
					userDefinedEntry.Label.Reference = "STR_UserDefinedVariable";
				}
			}

			// Builds the entry names "PM_ScaledVar-ScaledTableVarValue1" through "…50", each with
			// its "ScaledTableScaledValue" partner, in a separate cache.
			pointParameters = new Solmera.Dalnoren.UI.ParameterCache(UipTools.Device);
			for (var index = 1; index <= MaximumTableSize; index++)
			{
				pointParameters.AddParameter("PM_ScaledVar-ScaledTableVarValue" + index);
				pointParameters.AddParameter("PM_ScaledVar-ScaledTableScaledValue" + index);
			}

			// Entry 1 stands for all 50, since every entry gets the same units throughout this
			// class.
			this.savedConstantUnit = this.pointParameters["PM_ScaledVar-ScaledTableVarValue1"].DeviceParameter.Unit.ConstantUnit;
			this.savedDeviceUnit = this.pointParameters["PM_ScaledVar-ScaledTableVarValue1"].DeviceParameter.Unit.DeviceUnit;
			#endregion

			// The row list is created empty; AddPoints fills it from the cache on the first
			// refresh.
			this.points = new ObservableCollection<Solmera.Dalnoren.UI.FloatParameterPair>();
			// The default view is obtained on the UI dispatcher, because a WPF collection view is
			// bound to the thread that creates it.
			UserInterfaceDispatcher.DispatchAction(() =>
			{
				PointsView = CollectionViewSource.GetDefaultView(this.points);
			});
			// Every row added later gets validation, write protection and a unit converter through
			// this handler.
			this.points.CollectionChanged += this.PointsCollectionChanged;

			// Delete is allowed only while more than two rows exist; DeleteCommandCanExecute
			// checks this.
			this.DeleteCommand = new RelayCommand<object>(this.DeleteCommandExecute, this.DeleteCommandCanExecute);
			((INotifyPropertyChanged)UipTools.Device.Options).PropertyChanged += OnDeviceOptionsChanged;

		}

		#endregion
		#region properties

		public override string Name
		{
			get { return "ScaledVariable"; }
		}

		public ICommand DeleteCommand { get; private set; }

		/// <summary>
		/// Row count followed by the localized word, e.g. 12 rows give "12 " plus the STR_items
		/// text. It is raised again on each collection change, on Translate and on RefreshPage.
		/// </summary>
		public string ItemsNumberString
		{
			get { return this.points.Count.ToString() + " " + ResourceManager.FindString("STR_items"); }
		}

		public ICollectionView PointsView { get; private set; }

		public string VariableHeader
		{
			get { return this.variableHeader; }
			private set { this.Set("VariableHeader", ref this.variableHeader, value); }
		}

		public string ScaledHeader
		{
			get { return this.scaledHeader; }
			private set { this.Set("ScaledHeader", ref this.scaledHeader, value); }
		}

		public bool EndEditMode
		{
			get { return this.endEditMode; }
			private set { this.Set("EndEditMode", ref this.endEditMode, value); }
		}

		/// <summary>
		/// Acts only on a real change. Setting true sorts the rows and the view through
		/// AddSortDescriptions. Setting false clears the view's sort descriptions, and the rows
		/// keep the order they already have.
		/// </summary>
		public bool IsPointsViewSorted
		{
			get { return this.isPointsViewSorted; }
			set
			{
				if (value != this.IsPointsViewSorted)
				{
					if (value)
					{
						this.AddSortDescriptions();
					}
					else
					{
						UserInterfaceDispatcher.DispatchAction(() =>
						{
							this.PointsView.SortDescriptions.Clear();
						});
					}

					this.isPointsViewSorted = value;
					this.RaisePropertyChanged("IsPointsViewSorted");
				}
			}
		}

		#endregion
		#region methods

		/// <summary>
		/// Re-applies the units while keeping the typed values; before the first refresh this does
		/// nothing. The view is then sorted again if the flag is set but the view has lost its sort
		/// descriptions.
		/// </summary>
		public override void Load()
		{
			base.Load();
			this.UpdatePoints(true);

			if (this.IsPointsViewSorted && !this.PointsView.SortDescriptions.Any())
			{
				AddSortDescriptions();
			}
		}

		public override void Unload()
		{
			base.Unload();
			// Flipping EndEditMode on leaving the page raises its change notification.
			this.EndEditMode = !this.EndEditMode;
		}

		/// <summary>
		/// Rebuilds VariableHeader the same way the end of UpdatePoints does, and passes Translate
		/// on to every row's two values so their localized text follows the language.
		/// </summary>
		public override void Translate()
		{
			this.RaisePropertyChanged("ItemsNumberString");
			this.VariableHeader = this.Parameters["PM_ScaledVar-InputVariable"].DisplayValueText + " [" + this.pointParameters["PM_ScaledVar-ScaledTableVarValue1"].DisplayUnit + "]";

			foreach (var point in this.points)
			{
                ((ILocalizable)point.InputValue).Translate();
                ((ILocalizable)point.OutputValue).Translate();
			}

			base.Translate();
		}

		/// <summary>
		/// A read error on any of the 100 table entries blocks moving on, without asking the base
		/// class. With no such error the base class decides.
		/// </summary>
		public override bool CanMoveToNextPage()
		{
			var hasStatusError = false;
			foreach (var parameter in this.pointParameters.Parameters)
			{
				hasStatusError |= parameter.Value.DeviceParameter.Value.ErrorStatus == ParameterErrorStatus.Read;
			}

			if (!hasStatusError)
			{
				return base.CanMoveToNextPage();
			}

			// This line is reached only when hasStatusError is true, so it always returns false.
			return !hasStatusError;
		}

		/// <summary>
		/// Checks the rows first and stops at the first match, then the table cache. The base check
		/// runs only when neither found the status.
		/// </summary>
		public override bool CheckStatusError(ParameterErrorStatus errorStatus)
		{
            var found = false;
            foreach (var point in points)
            {
                if (point.InputValue.CheckStatusError(errorStatus) || point.OutputValue.CheckStatusError(errorStatus))
                {
                    found = true;
                    break;
                }
            }

			found |= this.pointParameters.CheckStatusError(errorStatus);
			return found || base.CheckStatusError(errorStatus);
		}

		#endregion
		#region protected methods

		/// <summary>
		/// Same order as the overload above, but tests the rows' validation flags and the cache's
		/// overall HasStatusError instead of a given status.
		/// </summary>
		protected override bool CheckStatusError()
		{
            var found = false;
            foreach (var item in points)
            {
                if (item.InputValue.ErrorStatus.Validation.IsSet || item.OutputValue.ErrorStatus.Validation.IsSet)
                {
                    found = true;
                    break;
                }
            }


			found |= this.pointParameters.HasStatusError;
			return found || base.CheckStatusError();
		}

		/// <summary>
		/// A second call returns at once. Handlers are detached before the rows are cleared, so
		/// clearing raises no ItemsNumberString notification. Units are restored on all entries
		/// while the cache is still alive, and only then is the cache disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (this.disposed)
			{
				return;
			}

			if (disposing)
			{
				((INotifyPropertyChanged)UipTools.Device.Options).PropertyChanged -= OnDeviceOptionsChanged;
				Parameters["CM_Display-ScaledVarName"].PropertyChanged -= this.ScaledHeaderChanged;
				Parameters["CM_Display-ScaledVarUnit"].PropertyChanged -= this.ScaledHeaderChanged;
				Parameters["PM_ScaledVar-InputVariable"].PropertyChanged -= this.InputVariableChanged;
				this.points.CollectionChanged -= this.PointsCollectionChanged;

				for (var index = 1; index <= MaximumTableSize; index++)
				{
					this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.ConstantUnit = this.savedConstantUnit;
					this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.DeviceUnit = this.savedDeviceUnit;
				}

				this.pointParameters.Dispose();
				this.ClearPoints();
			}

			this.disposed = true;
			base.Dispose(disposing);
		}

		/// <summary>
		/// The table cache is refreshed in the same sync pass as the base parameters.
		/// </summary>
		protected override void RefreshValuesSync(Action operationCallback)
		{
			this.pointParameters.Refresh();
			base.RefreshValuesSync(operationCallback);
		}

		/// <summary>
		/// Forced variant: the table cache is refreshed even when nothing is marked as changed.
		/// </summary>
		protected override void ForceRefreshValuesSync(Action operationCallback)
		{
			this.pointParameters.ForceRefresh();
			base.ForceRefreshValuesSync(operationCallback);
		}

		/// <summary>
		/// The flag must be set before RefreshPage, because UpdatePoints inside RefreshPage returns
		/// early while it is false. After the refresh, read errors on the table are counted into
		/// the status parameter.
		/// </summary>
		protected override void RefreshValuesCallback()
		{
			this.isPageRefreshed = true;
			this.RefreshPage();

			this.CheckTableStatus(ParameterErrorStatus.Read);

			base.RefreshValuesCallback();
		}

		/// <summary>
		/// Same steps as RefreshValuesCallback for the forced refresh path.
		/// </summary>
		protected override void ForceRefreshValuesCallback()
		{
			this.isPageRefreshed = true;
			this.RefreshPage();

			this.CheckTableStatus(ParameterErrorStatus.Read);

			base.ForceRefreshValuesCallback();
		}
		
		/// <summary>
		/// The count is written first, so that the device gets the number of pairs together with
		/// the pairs. Example: with 5 rows, "5" is applied and entries 1 to 5 take the rows in view
		/// order, while entries 6 to 50 keep their previous values.
		/// </summary>
		protected override void ApplyChangesSync(Action operationCallback)
		{
			this.Parameters["PM_ScaledVar-NumberOfScaledValues"].DisplayValue = this.points.Count.ToString();
			this.Parameters.ApplyChanges(false);

			this.SaveDevicePoints();
			this.pointParameters.ApplyChanges(false);

			// On success the rows are rebuilt from the cache on the UI dispatcher, so that they
			// show what was just written, with fresh units.
			if (!this.HasStatusError)
			{
				this.ClearPoints();

				UserInterfaceDispatcher.DispatchAction(() => this.AddPoints());
				UserInterfaceDispatcher.DispatchAction(() => this.UpdatePoints(false));
			}

			// The callback is skipped if the page was disposed during the apply.
			this.UnlockCommunication();

			if (!this.disposed && operationCallback != null)
			{
				operationCallback();
			}
		}

		/// <summary>
		/// Counts write errors on the table. When that leaves no quality state on the status
		/// parameter, the page is refreshed and the count is taken again.
		/// </summary>
		protected override void ApplyChangesCallback()
		{
			this.CheckTableStatus(ParameterErrorStatus.Write);
			if (this.Parameters["ScaledTableStatusLocal"].ErrorStatus.Quality.State == ErrorDetailsQualityState.None)
			{
				this.RefreshPage();
				this.CheckTableStatus(ParameterErrorStatus.Write);
			}

			base.ApplyChangesCallback();
		}

		/// <summary>
		/// Both caches drop their edits first. The rows are then cleared and unsorted, so that
		/// RefreshPage, finding the list empty, rebuilds it from the restored cache.
		/// </summary>
		protected override void DiscardChangesSync()
		{
			this.pointParameters.DiscardChanges();

			base.DiscardChangesSync();

			this.ClearPoints();
			this.IsPointsViewSorted = false;
			this.RefreshPage();
		}

		/// <summary>
		/// Row validation errors exist only on the rows, so they are checked here as well as in the
		/// base parameters.
		/// </summary>
		protected override bool CheckValidationError()
		{
			var hasValidationError = this.TableHasValidationError();
			return hasValidationError || base.CheckValidationError();
		}

		/// <summary>
		/// Reports a change when the row count differs from the stored count or any row value was
		/// edited, and otherwise asks the base class.
		/// </summary>
		protected override bool CheckValuesUpdated()
		{
			var valuesUpdated = this.TableHasValuesUpdated();
			return valuesUpdated || base.CheckValuesUpdated();
		}

		/// <summary>
		/// Uses the same table test as CheckValuesUpdated, so edited rows count as unsaved changes.
		/// </summary>
		protected override bool CheckUnsavedChanges()
		{
			var valuesUpdated = this.TableHasValuesUpdated();
			return valuesUpdated || base.CheckUnsavedChanges();
		}

		#endregion
		#region private methods

		/// <summary>
		/// Runs on the UI thread. When called from another thread it re-enters itself there through
		/// a blocking Invoke. When there is no dispatcher it returns without doing anything.
		/// </summary>
		private void RefreshPage()
		{
			if (System.Windows.Application.Current.Dispatcher != null)
			{
				if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
				{
					System.Windows.Application.Current.Dispatcher.Invoke((Action)this.RefreshPage);
					return;
				}
			}
			else
			{
				return;
			}
			//Allways set to table
			this.Parameters["PM_ScaledVar-CalcMethod"].DisplayValue = "1";

			// These presentation units are re-read because UpdatePoints copies their values into
			// PresentationScaledInputUnit.
			this.Parameters["PresentationLengthUnit"].RefreshValue();
			this.Parameters["PresentationVolumeUnit"].RefreshValue();
			this.Parameters["PresentationVelocityUnit"].RefreshValue();
			this.Parameters["PresentationTemperatureUnit"].RefreshValue();

			// Rows are rebuilt only when the list is empty, so edited rows survive a refresh.
			if (!this.points.Any())
			{
				this.AddPoints();
			}

			// Units are re-applied only while unsorted. UpdatePoints(false) does not restore the
			// displayed text.
			if (!this.IsPointsViewSorted)
			{
				this.UpdatePoints(false);
			}

			this.RaisePropertyChanged("ItemsNumberString");
		}

		/// <summary>
		/// Creates one row for each stored pair. If the count text does not parse, count stays 0
		/// and no rows are added. A row copies a device value only where the cache entry has one.
		/// </summary>
		private void AddPoints()
		{
			int count;
			int.TryParse(this.Parameters["PM_ScaledVar-NumberOfScaledValues"].DisplayValue, out count);

			for (var index = 1; index <= count; index++)
			{
				var point = new Solmera.Dalnoren.UI.FloatParameterPair();
				if (this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Value.DeviceValue != null)
				{
					point.InputValue.DeviceParameter.Value.SetDeviceValue(this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Value.DeviceValue);
				}

				if (this.pointParameters["PM_ScaledVar-ScaledTableScaledValue" + index].DeviceParameter.Value.DeviceValue != null)
				{
					point.OutputValue.DeviceParameter.Value.SetDeviceValue(this.pointParameters["PM_ScaledVar-ScaledTableScaledValue" + index].DeviceParameter.Value.DeviceValue);
				}

				// The CollectionChanged handler also runs CheckTablePoint for each added row.
				this.CheckTablePoint(point);
				this.points.Add(point);
			}
		}

		private void ClearPoints()
		{
			StrappingTableHelper.ClearPoints(this.points);
		}

		/// <summary>
		/// Counts the entries whose device status matches, across 100 table entries plus the count
		/// and the calculation method, so at most 102. Example: 3 failed reads put 3 into the
		/// read-error text and mark the status parameter Unavailable. A count of 0 clears that
		/// info.
		/// </summary>
		private void CheckTableStatus(ParameterErrorStatus errorStatus)
		{
			var readError = 0;
			for (var index = 1; index <= MaximumTableSize; index++)
			{
				if (this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Value.ErrorStatus == errorStatus)
				{
					readError++;
				}

				if (this.pointParameters["PM_ScaledVar-ScaledTableScaledValue" + index].DeviceParameter.Value.ErrorStatus == errorStatus)
				{
					readError++;
				}
			}

			if (this.Parameters["PM_ScaledVar-NumberOfScaledValues"].DeviceParameter.Value.ErrorStatus == errorStatus)
			{
				readError++;
			}

			if (this.Parameters["PM_ScaledVar-CalcMethod"].DeviceParameter.Value.ErrorStatus == errorStatus)
			{
				readError++;
			}

			string headerText = string.Empty;
			string errorText = string.Empty;
			if (readError > 0)
			{
				if (errorStatus == ParameterErrorStatus.Read)
				{
					headerText = ResourceManager.FindString("STR_ValidationStatusTableReadErrorHeader");
					errorText = string.Format(ResourceManager.FindString("STR_ValidationStatusTableReadErrorText"), readError);
				}
				else if (errorStatus == ParameterErrorStatus.Write)
				{
					headerText = ResourceManager.FindString("STR_ValidationStatusTableWriteErrorHeader");
					errorText = string.Format(ResourceManager.FindString("STR_ValidationStatusTableWriteErrorText"), readError);
				}

				this.Parameters["ScaledTableStatusLocal"].ErrorStatus.Quality.SetPrimaryInfo(headerText, errorText, ErrorDetailsQualityState.Unavailable);
			}
			else
			{
				this.Parameters["ScaledTableStatusLocal"].ErrorStatus.Quality.ClearPrimaryInfo();
			}

			// The status parameter follows the device write protection on every check.
			this.Parameters["ScaledTableStatusLocal"].DeviceParameter.Access.IsWriteProtected = this.UipTools.Device.Options.IsWriteProtected;
		}

		#region strapping table

		/// <summary>
		/// Walks PointsView rather than points, so a sorted view decides which entry number each
		/// row gets. Items that are not pairs, and rows at index 50 or higher, are not written.
		/// </summary>
		private void SaveDevicePoints()
		{
			var points = this.PointsView.Cast<object>().ToList();
			for (var index = 0; index < points.Count; index++)
			{
				var point = points[index] as Solmera.Dalnoren.UI.FloatParameterPair;
				if (point != null && index < MaximumTableSize)
				{
					this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + (index + 1)].DisplayValue = point.InputValue.DisplayValue;
					this.pointParameters["PM_ScaledVar-ScaledTableScaledValue" + (index + 1)].DisplayValue = point.OutputValue.DisplayValue;
				}
			}
		}

		/// <summary>
		/// Example: name "Flow" and unit "l/s" give "Flow [l/s]". The header is rebuilt only on
		/// DisplayValueText changes, and never after disposal.
		/// </summary>
		private void ScaledHeaderChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!this.disposed && e.PropertyName == "DisplayValueText")
			{
				this.ScaledHeader = this.Parameters["CM_Display-ScaledVarName"].DisplayValueText + " [" + this.Parameters["CM_Display-ScaledVarUnit"].DisplayValueText + "]";
			}
		}

		/// <summary>
		/// Passes the new selection, with the device options cast to R5408DeviceOptions, to
		/// PaidParameterHelper.CheckVariableAssignment. It then re-applies the units while keeping
		/// the current values, but only after the first refresh.
		/// </summary>
		private void InputVariableChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!this.disposed && e.PropertyName == "DisplayValueText")
			{
				var inputVariableParameter = sender as IParameterViewModel;
				if (inputVariableParameter != null)
				{
					PaidParameterHelper.CheckVariableAssignment(inputVariableParameter, (R5408DeviceOptions)UipTools.Device.Options);
				}

				if (this.isPageRefreshed)
				{
					this.UpdatePoints(true);
				}
			}
		}

		/// <summary>
		/// Sets the units of the input column in three steps. It saves the shown text and clears
		/// the fixed unit text. It links or unlinks the unit parameters, then sets their values or
		/// a fixed unit for each input variable. Last, when keepCurrentValues is true, it writes
		/// the saved text back.
		/// </summary>
		private void UpdatePoints(bool keepCurrentValues)
		{
			if (this.disposed || !this.isPageRefreshed)
			{
				return;
			}

			// Both arrays hold 50 slots. The shown text must be taken before the units change,
			// because changing them converts what is displayed.
			var originalTableValues = new string[MaximumTableSize];
			var originalPointValues = new string[MaximumTableSize];

			for (var index = 1; index <= MaximumTableSize; index++)
			{
				originalTableValues[index - 1] = this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DisplayValue; // save the displayed values if we want to preserve the current user entered ones
				this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.ConstantUnit = string.Empty; // We need to do this in order to allow unit converter to change the UOM
			}

			if (this.points.Count > 0)
			{
				for (var index = 0; index < this.points.Count; index++)
				{
					originalPointValues[index] = this.points[index].InputValue.DisplayValue; // save the displayed values if we want to preserve the current user entered ones
					points[index].InputValue.DeviceParameter.Unit.ConstantUnit = string.Empty; // We need to do this in order to allow unit converter to change the UOM
				}
			}

			// Choices "0", "1", "2", "4" and "10" link the input column to the shared device and
			// presentation unit parameters, so that values are converted. Every other choice
			// removes both links.
			switch (this.Parameters["PM_ScaledVar-InputVariable"].DisplayValue)
			{
				case "0":
				case "1":
				case "2":
				case "4":
				case "10":
					for (var index = 1; index <= MaximumTableSize; index++)
					{
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.DeviceUnit = this.Parameters["DeviceScaledInputUnit"].DeviceParameter;
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].PresentationUnit = this.Parameters["PresentationScaledInputUnit"].DeviceParameter;
					}

					if (this.points.Count > 0)
					{
						for (var index = 0; index < this.points.Count; index++)
						{
							this.points[index].InputValue.DeviceParameter.Unit.DeviceUnit = this.Parameters["DeviceScaledInputUnit"].DeviceParameter;
							this.points[index].InputValue.PresentationUnit = this.Parameters["PresentationScaledInputUnit"].DeviceParameter;
						}
					}

					break;

				default:
					for (var index = 1; index <= MaximumTableSize; index++)
					{
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.DeviceUnit = null;
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].PresentationUnit = null;
					}

					if (this.points.Count > 0)
					{
						for (var index = 0; index < this.points.Count; index++)
						{
							this.points[index].InputValue.DeviceParameter.Unit.DeviceUnit = null;
							this.points[index].InputValue.PresentationUnit = null;
						}
					}

					break;
			}

			// Fills the linked unit parameters for the choices that use them. This switch runs
			// after the linking, so the linked parameters carry the new values.
			switch (this.Parameters["PM_ScaledVar-InputVariable"].DisplayValue)
			{
				case "0": //Level [m]
				case "1": //Ullage [m]
					this.Parameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
					this.Parameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
					break;

				case "2": //Velocity [m/s]
					this.Parameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
					this.Parameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
					break;

				// Choice "3" shows a fixed localized unit instead of a converted one.
				case "3":
					for (var index = 1; index <= MaximumTableSize; index++)
					{
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV"); // We need to set the Constant Unit to mV, so should we someday do a rearrange the unit converter will not touch it
					}

					if (this.points.Count > 0)
					{
						for (var index = 0; index < this.points.Count; index++)
						{
							this.points[index].InputValue.DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV"); // We need to set the Constant Unit to mV, so should we someday do a rearrange the unit converter will not touch it
						}
					}
					break;

				case "4": //Volume [m3]
					this.Parameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
					this.Parameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
					break;

				// Choices "5" and "11" show no unit text and keep the links removed by the first
				// switch.
				case "5":
					for (var index = 1; index <= MaximumTableSize; index++)
					{
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.ConstantUnit = string.Empty;
					}

					if (this.points.Count > 0)
					{
						for (var index = 0; index < this.points.Count; index++)
						{
							this.points[index].InputValue.DeviceParameter.Unit.ConstantUnit = string.Empty;
						}
					}

					break;

				// Choices "7" and "8" both show a fixed "%" unit.
				case "7": //Percent Ullage
					for (var index = 1; index <= MaximumTableSize; index++)
					{
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.ConstantUnit = "%";
					}

					if (this.points.Count > 0)
					{
						for (var index = 0; index < this.points.Count; index++)
						{
							this.points[index].InputValue.DeviceParameter.Unit.ConstantUnit = "%";
						}
					}

					break;

				case "8":
					for (var index = 1; index <= MaximumTableSize; index++)
					{
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.ConstantUnit = "%";
					}

					if (this.points.Count > 0)
					{
						for (var index = 0; index < this.points.Count; index++)
						{
							this.points[index].InputValue.DeviceParameter.Unit.ConstantUnit = "%";
						}
					}

					break;

				// Choice "9" takes its unit from CM_Display-UserVarUnit, without presentation
				// conversion.
				case "9": //User define
					for (var index = 1; index <= MaximumTableSize; index++)
					{
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].PresentationUnit = null;
					}

					if (this.points.Count > 0)
					{
						for (var index = 0; index < this.points.Count; index++)
						{
							this.points[index].InputValue.DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
							this.points[index].InputValue.PresentationUnit = null;
						}
					}

					break;

				case "10": //Temperature
					this.Parameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
					this.Parameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.Parameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
					break;

				case "11":
					for (var index = 1; index <= MaximumTableSize; index++)
					{
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.ConstantUnit = string.Empty;
					}

					if (this.points.Count > 0)
					{
						for (var index = 0; index < this.points.Count; index++)
						{
							this.points[index].InputValue.DeviceParameter.Unit.ConstantUnit = string.Empty;
						}
					}

					break;

				// Any choice not listed, such as "6", shows the text "UOM" and has no units.
				default:
					for (var index = 1; index <= MaximumTableSize; index++)
					{
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.ConstantUnit = "UOM";
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DeviceParameter.Unit.DeviceUnit = null;
						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].PresentationUnit = null;
					}

					if (this.points.Count > 0)
					{
						for (var index = 0; index < this.points.Count; index++)
						{
							this.points[index].InputValue.DeviceParameter.Unit.ConstantUnit = "UOM";
							this.points[index].InputValue.DeviceParameter.Unit.DeviceUnit = null;
							this.points[index].InputValue.PresentationUnit = null;
						}
					}

					break;
			}

			// Saved text equal to "..." is not written back; every other saved value is reapplied
			// under the new units.
			if (keepCurrentValues)
			{
				for (var index = 1; index <= MaximumTableSize; index++)
				{
					if (originalTableValues[index - 1] != "...")
					{
						var value = originalTableValues[index - 1];
						float floatValue;
						// Text that parses as a number is reformatted with that entry's display
						// mask. Example: "12.5" with mask "0.000" becomes "12.500". Text that does
						// not parse is written back unchanged.
						if (float.TryParse(value, out floatValue))
						{
							var displayMask = this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DisplayMask;
							value = string.Format("{0:" + displayMask + "}", floatValue);
						}

						this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + index].DisplayValue = value;
					}
				}

				// Row values are written back as raw text, without reformatting.
				if (this.points.Count > 0)
				{
					for (var index = 0; index < this.points.Count; index++)
					{
						if (originalPointValues[index] != "...")
						{
							this.points[index].InputValue.DisplayValue = originalPointValues[index];
						}
					}
				}
			}

			// The unit of entry 1 is used for the whole column header, since all entries share the
			// same units.
			this.VariableHeader = this.Parameters["PM_ScaledVar-InputVariable"].DisplayValueText + " [" + this.pointParameters["PM_ScaledVar-ScaledTableVarValue1"].DisplayUnit + "]";
		}

		/// <summary>
		/// Only added rows get CheckTablePoint. The count text is raised for every change,
		/// including removals and resets.
		/// </summary>
		private void PointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add && !this.disposed && e.NewItems.Count > 0)
			{
				foreach (var item in e.NewItems)
				{
					var point = item as Solmera.Dalnoren.UI.FloatParameterPair;
					if (point != null)
					{
						this.CheckTablePoint(point);
					}
				}				
			}

			this.RaisePropertyChanged("ItemsNumberString");
		}

		/// <summary>
		/// Copies the validation of entry 1 of each column to the row, so every row shares those
		/// limits. It also copies the device write protection and the device unit converter.
		/// </summary>
		private void CheckTablePoint(Solmera.Dalnoren.UI.FloatParameterPair point)
		{
			var validation = this.pointParameters["PM_ScaledVar-ScaledTableVarValue1"].DeviceParameter.Validation;
			point.InputValue.DeviceParameter.Validation.Update(validation);

			validation = this.pointParameters["PM_ScaledVar-ScaledTableScaledValue1"].DeviceParameter.Validation;
			point.OutputValue.DeviceParameter.Validation.Update(validation);

			point.InputValue.DeviceParameter.Access.IsWriteProtected = this.UipTools.Device.Options.IsWriteProtected;
			point.OutputValue.DeviceParameter.Access.IsWriteProtected = this.UipTools.Device.Options.IsWriteProtected;

			((ParameterViewModelBase)point.InputValue).UnitConverter = this.UipTools.Device.UnitConverter;
			((ParameterViewModelBase)point.OutputValue).UnitConverter = this.UipTools.Device.UnitConverter;
		}

		/// <summary>
		/// Stops at the first row with a validation flag on either of its values.
		/// </summary>
		private bool TableHasValidationError()
		{
			var errorFound = false;
			foreach (var item in points)
			{
                if (item.InputValue.ErrorStatus.Validation.IsSet || item.OutputValue.ErrorStatus.Validation.IsSet)
				{
					errorFound = true;
					break;
				}
			}

			return errorFound;
		}

		/// <summary>
		/// Example: stored count "5" with 4 rows reports a change without scanning the rows. When
		/// the counts match, or the stored count does not parse, each row is checked for edited
		/// values.
		/// </summary>
		private bool TableHasValuesUpdated()
		{
			var hasUpdatedValues = false;
			int globalCount;
			if (int.TryParse(this.Parameters["PM_ScaledVar-NumberOfScaledValues"].DisplayValue, out globalCount))
			{
				hasUpdatedValues = globalCount != this.points.Count;
			}

			if (!hasUpdatedValues)
			{
				foreach (var item in this.points)
				{
                    if (item.InputValue.DisplayValueUpdated || item.OutputValue.DisplayValueUpdated)
					{
						hasUpdatedValues = true;
						break;
					}
				}
			}

			return hasUpdatedValues;
		}

		/// <summary>
		/// The Count &gt; 2 check means at least two rows remain after a delete. While a new row is
		/// still pending in the view, only editing is ended and the selection moved to the last
		/// row; nothing is removed. Otherwise editing is ended, the selection moves to the next
		/// row, and the pair is removed.
		/// </summary>
		private void DeleteCommandExecute(object value)
		{
			var selectedFloatParameterPair = value as Solmera.Dalnoren.UI.FloatParameterPair;
			if (this.points.Count > 2 && selectedFloatParameterPair != null)
			{
				if (((System.Windows.Data.ListCollectionView)this.PointsView).CurrentAddItem != null)
				{
					this.EndEditMode = !this.EndEditMode;
					this.PointsView.MoveCurrentToLast();
				}
				else
				{
					this.EndEditMode = !this.EndEditMode;
					this.PointsView.MoveCurrentToNext();
					this.points.Remove(selectedFloatParameterPair);
				}
			}
		}

		/// <summary>
		/// Uses the same condition as DeleteCommandExecute, so the command is disabled at two rows
		/// or when no pair is passed.
		/// </summary>
		private bool DeleteCommandCanExecute(object value)
		{
			var selectedFloatParameterPair = value as Solmera.Dalnoren.UI.FloatParameterPair;
			return this.points.Count > 2 && selectedFloatParameterPair != null;
		}

		/// <summary>
		/// Pushes a change of device write protection to every row. The cache entries and the
		/// status parameter are updated elsewhere.
		/// </summary>
		private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("IsWriteProtected") && points != null && points.Count > 0)
			{
				var writeAccess = UipTools.Device.Options.IsWriteProtected;
				foreach (var point in points)
				{
					point.InputValue.DeviceParameter.Access.IsWriteProtected = writeAccess;
					point.OutputValue.DeviceParameter.Access.IsWriteProtected = writeAccess;
				}
			}
		}

		/// <summary>
		/// On the UI dispatcher, builds a temporary view over points, adds the sort to it, and
		/// hands it with points to StrappingTableHelper.SyncCollections. The same sort is then
		/// added to PointsView, which sets the order SaveDevicePoints writes in.
		/// </summary>
		private void AddSortDescriptions()
		{
			UserInterfaceDispatcher.DispatchAction(() =>
			{
				var listCollection = new ListCollectionView(this.points);
				StrappingTableHelper.AddSortDescriptionTo(listCollection);
				StrappingTableHelper.SyncCollections(listCollection, this.points);

				StrappingTableHelper.AddSortDescriptionTo(this.PointsView);
			});
		}

		#endregion

		#endregion
	}
}
