using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Abstract base class for scaled variable view-models.
    /// </summary>
    public abstract class LevelSetupScaledVariableViewModelBase : DevicePageBase
    {
        /// <summary>
        /// Represents the maximum number of table points in the UIP.
        /// </summary>
        protected const int MaxTablePoints = 50;

        private readonly SelectableButtonsGroup buttons;

        private readonly ICommand selectButton;
        private readonly ICommand deleteCommand;

        private string savedConstantUnit;
        private Framework.IParameter savedDeviceUnit;

        private ICollectionView pointsView;
        private Visibility scaledSettingsVisibility;
        private bool isScaledVariableDisabled;
        private string variableHeader;
        private string scaledHeader;
        private bool endEditMode;

        private bool isPageRefreshed;

        private bool disposed;

        private IParameterViewModel scaledVarNameParameter;
        private IParameterViewModel scaledVarUnitParameter;
        private IParameterViewModel scaledInputVariableParameter;

        private IList<StringPair> scaledTableParameters;


        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSetupScaledVariableViewModelBase"/> class.
        /// </summary>
        /// <param name="uipTools">The uip parameter access tools.</param>
        /// <param name="parentPage">The parent page.</param>
        protected LevelSetupScaledVariableViewModelBase(UipUiTools uipTools, IPage parentPage)
          : base(uipTools, parentPage)
        {
            Label.Reference = "STR_ScaledVariable";
            // These names must match the names RefreshPage looks up; only the four presentation
            // units are refreshed there.
            UnitParameters = new ParameterCache(UipTools.Device);
            UnitParameters.AddParameter("DeviceScaledInputUnit", ParameterHandling.ReadOnly);
            UnitParameters.AddParameter("PresentationScaledInputUnit", ParameterHandling.ReadOnly);
            UnitParameters.AddParameter("LengthUnit_m", ParameterHandling.ReadOnly);
            UnitParameters.AddParameter("PresentationLengthUnit", ParameterHandling.ReadOnly);
            UnitParameters.AddParameter("VolumeUnit_m3", ParameterHandling.ReadOnly);
            UnitParameters.AddParameter("PresentationVolumeUnit", ParameterHandling.ReadOnly);
            UnitParameters.AddParameter("VelocityUnit_m/s", ParameterHandling.ReadOnly);
            UnitParameters.AddParameter("PresentationVelocityUnit", ParameterHandling.ReadOnly);
            UnitParameters.AddParameter("TemperatureUnit_C", ParameterHandling.ReadOnly);
            UnitParameters.AddParameter("PresentationTemperatureUnit", ParameterHandling.ReadOnly);

            // Stays empty until a subclass assigns ScaledTableParameters, which registers both
            // parameters of every table entry here.
            PointParameters = new ParameterCache(UipTools.Device);
            Points = new ObservableCollection<FloatParameterPair>();

            // GetDefaultView returns the view WPF shares with any control bound to Points, so
            // sorting it changes the displayed order. PointsView is null until this dispatched
            // action has run.
            UserInterfaceDispatcher.DispatchAction(action: () =>
            {
                this.pointsView = CollectionViewSource.GetDefaultView(Points);
            });
            // Detached again in Dispose.
            Points.CollectionChanged += this.PointsCollectionChanged;

            // These values go straight to SelectButtonExecute, which writes them as text to
            // ScaledCalcMethodParameter and maps 0 to hidden and 1 to visible settings.
            var buttonEntries = new List<SelectableButtonEntry>
            {
                new SelectableButtonEntry(label: "STR_Disabled", value: 0),
                new SelectableButtonEntry(label: "STR_Enabled", value: 1)
            };

            // Enable this for a specific size of the buttons
            buttonEntries[0].Size = new Size(32, 32);
            buttonEntries[1].Size = new Size(32, 32);

            this.buttons = new SelectableButtonsGroup(buttonEntries);

            this.selectButton = new RelayCommand<int>(SelectButtonExecute);

            // Starts hidden to match the disabled entry until a button is selected.
            this.scaledSettingsVisibility = Visibility.Hidden;


            // Delete is only offered while more than two points exist.
            this.deleteCommand = new RelayCommand<object>(DeleteCommandExecute, DeleteCommandCanExecute);
        }

        /// <summary>
        /// Gets a <see cref="string"/> containing the unique name of the page.
        /// </summary>
        public override string Name => "ScaledVariable";

        /// <summary>
        /// Gets a <see cref="SelectableButtonsGroup"/> containing the buttons to display in the view.
        /// </summary>
        public SelectableButtonsGroup Buttons => this.buttons;

        /// <summary>
        /// Gets a <see cref="ICommand"/> that represents the command to select a button in the view.
        /// </summary>
        public ICommand SelectButton => this.selectButton;

        /// <summary>
        /// Gets a <see cref="ICommand"/> that represents the delete command.
        /// </summary>
        public ICommand DeleteCommand => this.deleteCommand;

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        public string ItemsNumberString => Points.Count + " " + ResourceManager.FindString(key: "STR_items");

        /// <summary>
        /// Gets a view of the <see cref="Points"/> collection.
        /// </summary>
        public ICollectionView PointsView => this.pointsView;

        /// <summary>
        /// Gets the visibility of the settings panel.
        /// </summary>
        public Visibility ScaledSettingsVisibility
        {
            get => this.scaledSettingsVisibility;
            private set => Set(propertyName: "ScaledSettingsVisibility", storage: ref scaledSettingsVisibility, value: value);
        }

        /// <summary>
        /// Gets a value indicating if the scaled variable calculation is configured as disabled.
        /// </summary>
        public bool IsScaledVariableDisabled
        {
            get => this.isScaledVariableDisabled;
            protected set => Set(propertyName: "IsScaledVariableDisabled", storage: ref isScaledVariableDisabled, value: value);
        }

        /// <summary>
        /// Gets the table parameter reference name and unit.
        /// </summary>
        public string VariableHeader
        {
            get => this.variableHeader;
            private set => Set(propertyName: "VariableHeader", storage: ref variableHeader, value: value);
        }

        /// <summary>
        /// Gets the scaled variable name and unit.
        /// </summary>
        public string ScaledHeader
        {
            get => this.scaledHeader;
            private set => Set(propertyName: "ScaledHeader", storage: ref scaledHeader, value: value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the page is in edit mode.
        /// </summary>
        public bool EndEditMode
        {
            get => this.endEditMode;
            private set => Set(propertyName: "EndEditMode", storage: ref endEditMode, value: value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the points view is sorted.
        /// </summary>
        public bool IsPointsViewSorted
        {
            // The sorted state is not stored separately; it is true whenever the view has any sort
            // description.
            get => PointsView.SortDescriptions.Any();
            set
            {
                if (value != IsPointsViewSorted)
                {
                    if (value)
                    {
                        // This also reorders the values held in Points, not just the view.
                        this.AddSortDescriptions();
                    }
                    else
                    {
                        // Only the view ordering is removed; Points keeps the value order
                        // SyncCollections gave it.
                        PointsView.SortDescriptions.Clear();
                    }

                    RaisePropertyChanged("IsPointsViewSorted");
                }
            }
        }


        /// <summary>
        /// Gets a parameter access for CalculationMethodInputVariableScaled.
        /// </summary>
        public IParameterViewModel ScaledCalcMethodParameter { get; protected set; }

        /// <summary>
        /// Gets a parameter access for ScaledVariableName.
        /// </summary>
        public IParameterViewModel ScaledVarNameParameter
        {
            get => this.scaledVarNameParameter;

            protected set
            {
                // Value must be a non-null ParameterViewModelBase, otherwise the cast or the
                // assignment below throws.
                if (ScaledVarNameParameter != value)
                {
                    this.scaledVarNameParameter = value;
                    ((ParameterViewModelBase)ScaledVarNameParameter).ValidateValue = DisplayValidator.ValidateValue;
                    ScaledVarNameParameter.PropertyChanged += this.ScaledHeaderChanged;
                }
            }
        }

        /// <summary>
        /// Gets a parameter access for ScaledVariableUnit.
        /// </summary>
        public IParameterViewModel ScaledVarUnitParameter
        {
            get => this.scaledVarUnitParameter;

            protected set
            {
                // Value must be a non-null ParameterViewModelBase, otherwise the cast or the
                // assignment below throws.
                if (ScaledVarUnitParameter != value)
                {
                    this.scaledVarUnitParameter = value;
                    ((ParameterViewModelBase)ScaledVarUnitParameter).ValidateValue = DisplayValidator.ValidateValue;
                    ScaledVarUnitParameter.PropertyChanged += this.ScaledHeaderChanged;
                }
            }
        }

        /// <summary>
        /// Gets a parameter access for ScaledInputVariable.
        /// </summary>
        public IParameterViewModel ScaledInputVariableParameter
        {
            get => this.scaledInputVariableParameter;

            protected set
            {
                // The handler is attached only when Set reports a change, so assigning the same
                // instance again does not subscribe twice.
                if (Set(propertyName: "ScaledInputVariableParameter", storage: ref scaledInputVariableParameter, value: value))
                {
                    ScaledInputVariableParameter.PropertyChanged += this.InputVariableChanged;
                }
            }
        }

        /// <summary>
        /// Gets a parameter access for ScaledTableStatus.
        /// </summary>
        public IParameterViewModel ScaledTableStatusParameter { get; protected set; }

        /// <summary>
        /// Gets a parameter access for NumberOfScaledValues.
        /// </summary>
        public IParameterViewModel NumberOfScaledValuesParameter { get; protected set; }

        /// <summary>
        /// Gets a <see cref="ObservableCollection{FloatParameterPair}"/> containing pairs of float parameter to represent the scaled values.
        /// </summary>
        protected ObservableCollection<FloatParameterPair> Points { get; }

        /// <summary>
        /// Gets a <see cref="ParameterCache"/> containing strapping table specific parameters. The management of these parameters is the responsibility of the subclass.
        /// </summary>
        protected ParameterCache PointParameters { get; }

        /// <summary>
        /// Gets or sets a collection of pairs containing parameter datas for input and output variable of each point of the table.
        /// </summary>
        protected IList<StringPair> ScaledTableParameters
        {
            get => this.scaledTableParameters;

            set
            {
                if (ScaledTableParameters != value)
                {
                    this.scaledTableParameters = value;
                    // Precondition: the list is non-null and non-empty, since First() throws on an
                    // empty list. UpdatePoints also indexes entries 0 to MaxTablePoints - 1, so it
                    // needs at least that many.
                    foreach (StringPair point in value)
                    {
                        PointParameters.AddParameter(point.InputValue);
                        PointParameters.AddParameter(point.OutputValue);
                    }

                    // The first input entry's units are saved so Dispose can restore them on every
                    // input parameter after the unit setters changed them.
                    this.savedConstantUnit = PointParameters[value.First().InputValue].DeviceParameter.Unit.ConstantUnit;
                    this.savedDeviceUnit = PointParameters[value.First().InputValue].DeviceParameter.Unit.DeviceUnit;
                }
            }
        }

        /// <summary>
        /// Gets or sets a parameter access for SoftwareOptions.
        /// </summary>
        protected IParameterViewModel SoftwareOptionsParameter { get; set; }

        /// <summary>
        /// Gets or sets a parameter access for UserDefinedVariableUnit.
        /// </summary>
        protected IParameterViewModel UserVarUnitParameter { get; set; }

        /// <summary>
        /// Gets a cache containing unit parameters.
        /// </summary>
        protected ParameterCache UnitParameters { get; }

        /// <summary>
        /// Virtual method to unload observers and event handlers.
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            // The toggle itself carries no meaning; the flip always raises a change notification
            // that the view reacts to.
            EndEditMode = !EndEditMode;
        }

        /// <summary>
        /// Retranslates the display value of all localizable item available in this page.
        /// </summary>
        public override void Translate()
        {
            UnitParameters.Translate();
            this.buttons.Translate();
            RaisePropertyChanged(propertyName: nameof(ItemsNumberString));

            var firstInTableParameter = PointParameters[ScaledTableParameters.First().InputValue];
            // The header unit always comes from the first table entry, which assumes all input
            // entries share one unit.
            VariableHeader = ScaledInputVariableParameter.DisplayValueText + " [" + firstInTableParameter.DisplayUnit + "]";

            foreach (var point in Points)
            {
                point.InputValue.Translate();
                point.OutputValue.Translate();
            }

            // Relabels the user-defined entry before the base translation runs.
            this.UpdateUserDefinedInputEntry();
            base.Translate();

            // Write errors are checked first. The read check only runs when none is found, so a
            // write error message is never replaced by a read error message.
            this.CheckTableStatus(errorStatus: ParameterErrorStatus.Write);

            // No write error => check read error
            if (ScaledTableStatusParameter.ErrorStatus.Quality.State == ErrorDetailsQualityState.None)
            {
                this.CheckTableStatus(errorStatus: ParameterErrorStatus.Read);
            }
        }

        /// <summary>
        /// Checks the status error.
        /// </summary>
        /// <param name="errorStatus">The error status.</param>
        /// <returns>The status error.</returns>
        public override bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            var found = false;
            foreach (var point in Points)
            {
                if (point.InputValue.CheckStatusError(errorStatus) || point.OutputValue.CheckStatusError(errorStatus))
                {
                    found = true;
                    break;
                }
            }

            // The cache check runs even after a row error is found. The base check is skipped once
            // anything is found.
            found |= PointParameters.CheckStatusError(errorStatus);

            return found || base.CheckStatusError(errorStatus);
        }

        /// <summary>
        /// Checks of a page or one of this pages parameters has a status error.
        /// </summary>
        /// <returns>true if a status error is found</returns>
        protected override bool CheckStatusError()
        {
            var found = false;
            foreach (var point in Points)
            {
                if (point.InputValue.ErrorStatus.Validation.IsSet || point.OutputValue.ErrorStatus.Validation.IsSet)
                {
                    found = true;
                    break;
                }
            }

            // The cache check runs even after a row error is found. The base check is skipped once
            // anything is found.
            found |= PointParameters.HasStatusError;

            return found || base.CheckStatusError();
        }

        /// <summary>
        /// Releases unmanaged and optionally managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Precondition: all three parameters and ScaledTableParameters must have been
                // assigned, otherwise these lines throw.
                this.ScaledVarNameParameter.PropertyChanged -= this.ScaledHeaderChanged;
                this.ScaledVarUnitParameter.PropertyChanged -= this.ScaledHeaderChanged;
                this.ScaledInputVariableParameter.PropertyChanged -= this.InputVariableChanged;
                this.Points.CollectionChanged -= this.PointsCollectionChanged;

                // Undo unit changes from SetUnitsForPoints and
                // SetDeviceParameterConstantUnitForPoints before the cache is disposed.
                foreach (StringPair point in this.ScaledTableParameters)
                {
                    PointParameters[point.InputValue].DeviceParameter.Unit.ConstantUnit = this.savedConstantUnit;
                    PointParameters[point.InputValue].DeviceParameter.Unit.DeviceUnit = this.savedDeviceUnit;
                }

                PointParameters.Dispose();

                foreach (var point in Points)
                {
                    point.Dispose();
                }

                // Points feeds a WPF collection view, which must only be changed on its dispatcher
                // thread. The collection handler is already detached, so no count notification
                // follows.
                UserInterfaceDispatcher.DispatchAction(action: () =>
                {
                    this.Points.Clear();
                });
            }

            // Set before the dispatched Clear may have run, so late property events are ignored by
            // the handlers.
            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Updates the units of the points.
        /// </summary>
        protected abstract void UpdatePointsUnits();

        /// <summary>
        /// Checks the assignment of the input variable.
        /// </summary>
        protected abstract void CheckVariableAssignment();

        /// <summary>
        /// Updates the page according to the software options.
        /// </summary>
        protected abstract void UpdateSoftwareOptions();

        /// <summary>
        /// Refreshes the calculation method.
        /// </summary>
        protected abstract void RefreshCalcMethod();

        /// <summary>
        /// Refreshes values for this page.
        /// </summary>
        /// <param name="operationCallback">The callback method to invoke when action is terminated.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // PointParameters is a separate cache, so it is refreshed here in addition to the base
            // refresh.
            PointParameters.Refresh();

            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Refreshes values for this page.
        /// </summary>
        /// <param name="operationCallback">The callback method to invoke when action is terminated.</param>
        protected override void ForceRefreshValuesSync(Action operationCallback)
        {
            // PointParameters is a separate cache, so it is force-refreshed here in addition to
            // the base refresh.
            PointParameters.ForceRefresh();

            base.ForceRefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// The callback action for the refresh synchronization operation.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Set before RefreshPage, because UpdatePoints does nothing until the page has been
            // refreshed once.
            this.isPageRefreshed = true;
            this.RefreshPage();

            // Check the table values in the device
            this.CheckTableStatus(errorStatus: ParameterErrorStatus.Read);

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// The callback action for the manual refresh synchronization operation.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            // Set before RefreshPage, because UpdatePoints does nothing until the page has been
            // refreshed once.
            this.isPageRefreshed = true;
            this.RefreshPage();

            // Check the table values in the device
            this.CheckTableStatus(errorStatus: ParameterErrorStatus.Read);

            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Applies changes for this page.
        /// </summary>
        /// <param name="operationCallback">The callback method to invoke when action is terminated.</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // The row count is written first so it goes out with the other page parameters, before
            // the table values.
            NumberOfScaledValuesParameter.DisplayValue = Points.Count.ToString();

            Parameters.ApplyChanges(forceApply: false);

            // Table slots are filled from the view, so a sorted display is stored in sorted order.
            this.SaveDevicePoints();
            PointParameters.ApplyChanges(forceApply: false);

            UnlockCommunication();

            // The callback is skipped if the page was disposed while applying.
            if (!this.disposed && operationCallback != null)
            {
                operationCallback();
            }
        }

        /// <summary>
        /// The callback action for the apply synchronization operation.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            this.CheckTableStatus(errorStatus: ParameterErrorStatus.Write);
            // RefreshPage rebuilds the rows from device values, so it only runs when no write
            // failed; otherwise the edited rows stay on screen.
            if (ScaledTableStatusParameter.ErrorStatus.Quality.State == ErrorDetailsQualityState.None)
            {
                this.RefreshPage();

                // Check the buffer table values in the device. If all goes well, they should now match with the displayed values
                this.CheckTableStatus(errorStatus: ParameterErrorStatus.Write);
            }

            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Discards changes for this page.
        /// </summary>
        protected override void DiscardChangesSync()
        {
            PointParameters.DiscardChanges();

            // The rows are rebuilt after both discards so they show the device values again.
            base.DiscardChangesSync();

            this.RefreshPage();
        }

        /// <summary>
        /// Checks of a page or one of this pages parameters has a valid value.
        /// </summary>
        /// <returns>true if a wrong value is found</returns>
        protected override bool CheckValidationError()
        {
            var found = this.TableHasValidationError();

            return found || base.CheckValidationError();
        }

        /// <summary>
        /// Checks if any parameter values has been changed.
        /// </summary>
        /// <returns>true if changes found</returns>
        protected override bool CheckValuesUpdated()
        {
            var found = this.TableHasValuesUpdated();

            return found || base.CheckValuesUpdated();
        }

        /// <summary>
        /// Check if there are unsaved changes.
        /// </summary>
        /// <returns>true if there are unsaved changes, otherwise false.</returns>
        protected override bool CheckUnsavedChanges()
        {
            // Unsaved changes use the same test as updated values, so changed rows or a changed
            // row count both count.
            var found = this.TableHasValuesUpdated();

            return found || base.CheckUnsavedChanges();
        }

        /// <summary>
        /// Sets the unit for each input value in each point of the strapping table and each pair of float parameter in the points collection for the per-point representation.
        /// The unit is the presentation unit received in input and the device unit received in input.
        /// </summary>
        /// <param name="deviceUnit">The device unit.</param>
        /// <param name="presentationUnit">The presentation unit.</param>
        protected void SetUnitsForPoints(Framework.IParameter deviceUnit, Framework.IParameter presentationUnit)
        {
            // Only the input side of each point changes unit. The cached table entries and the row
            // copies are separate objects, so both are updated.
            foreach (StringPair point in this.ScaledTableParameters)
            {
                PointParameters[point.InputValue].DeviceParameter.Unit.DeviceUnit = deviceUnit;
                PointParameters[point.InputValue].PresentationUnit = presentationUnit;
            }

            foreach (var point in Points)
            {
                point.InputValue.DeviceParameter.Unit.DeviceUnit = deviceUnit;
                point.InputValue.PresentationUnit = presentationUnit;
            }
        }

        /// <summary>
        /// Sets the unit for each input value in each point of the strapping table and each pair of float parameter in the points collection for the per-point representation.
        /// The unit is the unit received in input.
        /// </summary>
        /// <param name="unit">the unit to set (ex: "[m3/m3]")</param>
        protected void SetDeviceParameterConstantUnitForPoints(string unit)
        {
            // Only the input side of each point gets the constant unit; outputs keep theirs.
            foreach (StringPair point in this.ScaledTableParameters)
            {
                PointParameters[point.InputValue].DeviceParameter.Unit.ConstantUnit = unit;
            }

            foreach (var point in Points)
            {
                point.InputValue.DeviceParameter.Unit.ConstantUnit = unit;
            }
        }

        /// <summary>
        /// The action linked to the button selection.
        /// It sets the converter and the unit text for every point.
        /// </summary>
        /// <param name="value">a integer variable to understand which is the selected button</param>
        protected void SelectButtonExecute(int value)
        {
            this.buttons.Select(value: value);
            this.ScaledCalcMethodParameter.DisplayValue = value.ToString();

            // Values other than 0 or 1 are still written to the parameter but leave the visibility
            // unchanged.
            if (value == 0)
            {
                this.ScaledSettingsVisibility = Visibility.Hidden;
            }
            else if (value == 1)
            {
                this.ScaledSettingsVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Updates the user defined variable entry to apply the proper label.
        /// </summary>
        protected void UpdateUserDefinedInputEntry()
        {
            if (this.scaledInputVariableParameter != null)
            {
                if (this.scaledInputVariableParameter.ValidationInfo is ValueWithItemsParameterValidation<uint> validation)
                {
                    foreach (var item in validation.Items)
                    {
                        if (item is LocalizedEnumeratedParameterEntry entry)
                        {
                            // Any of the three references becomes STR_UserDefinedVariable. Entries
                            // already renamed no longer match, so repeated calls change nothing.
                            if (entry.Label.Reference.Equals("UserDefined") ||
                                entry.Label.Reference.Equals("User_Defined") ||
                                entry.Label.Reference.Equals("STR_UserDefined"))
                            {
                                entry.Label.Reference = "STR_UserDefinedVariable";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the values of the existing rows in the order of sourceCollection, which must be
        /// a view over destCollection so both have the same length. The row objects keep their
        /// positions.
        /// </summary>
        private static void SyncCollections(ICollectionView sourceCollection, IList<FloatParameterPair> destCollection)
        {
            // The sorted order is captured as strings before any write, so the writes below cannot
            // change what is read.
            var convertedSourceValues = sourceCollection.Cast<FloatParameterPair>().Select(s => new StringPair(s.InputValue.DisplayValue, s.OutputValue.DisplayValue)).ToList();
            for (var i = 0; i < convertedSourceValues.Count; i++)
            {
                StringPair sourcePair = convertedSourceValues[i];
                FloatParameterPair destPair = destCollection[i];
                // Only differing rows are written, so unchanged rows are not marked as updated.
                if (sourcePair.InputValue != destPair.InputValue.DisplayValue ||
                    sourcePair.OutputValue != destPair.OutputValue.DisplayValue)
                {
                    destPair.InputValue.DisplayValue = sourcePair.InputValue;
                    destPair.OutputValue.DisplayValue = sourcePair.OutputValue;
                }
            }
        }

        private static void AddSortDescriptionTo(ICollectionView collection)
        {
            // Ascending by the validated display value, then by device value as a tie-break. For
            // example, inputs 3, 1, 2 give the order 1, 2, 3.
            collection.SortDescriptions.Add(new SortDescription(nameof(FloatParameterPair.InputValue) + '.' + nameof(IParameterViewModel.ValidatedDisplayValue), ListSortDirection.Ascending));
            collection.SortDescriptions.Add(new SortDescription(nameof(FloatParameterPair.InputValue) + '.' + nameof(IParameterViewModel.DeviceValue), ListSortDirection.Ascending));
        }

        private void RefreshPage()
        {
            // Without an application dispatcher there is no UI thread to rebuild the rows on, so
            // nothing happens.
            if (Application.Current?.Dispatcher == null)
            {
                return;
            }

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // Invoke is synchronous, so callers see the rebuilt rows when this returns.
                Application.Current.Dispatcher.Invoke(RefreshPage);
                return;
            }

            UnitParameters[paramName: "PresentationLengthUnit"].RefreshValue();
            UnitParameters[paramName: "PresentationVolumeUnit"].RefreshValue();
            UnitParameters[paramName: "PresentationVelocityUnit"].RefreshValue();
            UnitParameters[paramName: "PresentationTemperatureUnit"].RefreshValue();

            // Set calc method
            this.RefreshCalcMethod();

            // Set software options
            this.UpdateSoftwareOptions();

            // Read number of points
            int.TryParse(NumberOfScaledValuesParameter.DisplayValue, out int numberOfPoints);

            // Old rows are disposed before they are dropped.
            if (Points.Count > 0)
            {
                foreach (var point in Points)
                {
                    point.Dispose();
                }

                Points.Clear();
            }

            // Sorting is switched off so the rebuilt rows appear in table slot order.
            IsPointsViewSorted = false;

            for (var i = 0; i < numberOfPoints; i++)
            {
                var point = new FloatParameterPair();

                StringPair scaledVariable = this.ScaledTableParameters[i];
                // A null device value leaves that side of the new row unset.
                if (PointParameters[scaledVariable.InputValue].DeviceParameter.Value.DeviceValue != null)
                {
                    point.InputValue.DeviceParameter.Value.SetDeviceValue(PointParameters[scaledVariable.InputValue].DeviceParameter.Value.DeviceValue);
                }

                if (PointParameters[scaledVariable.OutputValue].DeviceParameter.Value.DeviceValue != null)
                {
                    point.OutputValue.DeviceParameter.Value.SetDeviceValue(PointParameters[scaledVariable.OutputValue].DeviceParameter.Value.DeviceValue);
                }

                this.CheckTablePoint(point);
                Points.Add(point);
            }

            // Passing false only updates the units and the header; the rows just read from the
            // device are not rewritten.
            this.UpdatePoints(keepCurrentValues: false);

            RaisePropertyChanged(propertyName: nameof(ItemsNumberString));
        }

        /// <summary>
        /// Each failed parameter counts once, including entries beyond the rows in use. For
        /// example, three entries with both sides failed plus a failed count parameter gives 7. The
        /// message shows that total as {0}.
        /// </summary>
        private void CheckTableStatus(ParameterErrorStatus errorStatus)
        {
            var errorCount = 0;
            foreach (StringPair point in ScaledTableParameters)
            {
                if (PointParameters[point.InputValue].DeviceParameter.Value.ErrorStatus == errorStatus)
                {
                    errorCount++;
                }

                if (PointParameters[point.OutputValue].DeviceParameter.Value.ErrorStatus == errorStatus)
                {
                    errorCount++;
                }
            }

            if (NumberOfScaledValuesParameter.DeviceParameter.Value.ErrorStatus == errorStatus)
            {
                errorCount++;
            }

            string header = string.Empty;
            string info = string.Empty;
            // For a status other than Read or Write, the failure is set with an empty title and
            // text.
            if (errorCount > 0)
            {
                if (errorStatus == ParameterErrorStatus.Read)
                {
                    header = ResourceManager.FindString(key: "STR_ValidationStatusTableReadErrorHeader");
                    info = string.Format(format: ResourceManager.FindString(key: "STR_ValidationStatusTableReadErrorText"), arg0: errorCount);
                }
                else if (errorStatus == ParameterErrorStatus.Write)
                {
                    header = ResourceManager.FindString(key: "STR_ValidationStatusTableWriteErrorHeader");
                    info = string.Format(format: ResourceManager.FindString(key: "STR_ValidationStatusTableWriteErrorText"), arg0: errorCount);
                }

                ScaledTableStatusParameter.ErrorStatus.Quality.SetPrimaryInfo(title: header, description: info, state: ErrorDetailsQualityState.Failure);
            }
            else
            {
                ScaledTableStatusParameter.ErrorStatus.Quality.ClearPrimaryInfo();
            }

            // Write protection is refreshed on every status check.
            ScaledTableStatusParameter.DeviceParameter.Access.IsWriteProtected = UipTools.Device.Options.IsWriteProtected;
        }

        private void SaveDevicePoints()
        {
            // View order decides the slot, so sorted rows are stored sorted. Rows beyond
            // MaxTablePoints are not stored, and items that are not FloatParameterPair are
            // skipped.
            var points = PointsView.Cast<object>().ToList();
            for (var i = 0; i < points.Count; i++)
            {
                if (points[i] is FloatParameterPair point && i < MaxTablePoints)
                {
                    StringPair scaledVariable = this.ScaledTableParameters[i];
                    PointParameters[scaledVariable.InputValue].DisplayValue = point.InputValue.DisplayValue;
                    PointParameters[scaledVariable.OutputValue].DisplayValue = point.OutputValue.DisplayValue;
                }
            }
        }

        private void ScaledHeaderChanged(object sender, PropertyChangedEventArgs e)
        {
            // The header is rebuilt from both parameters when either text changes. Events arriving
            // after disposal are ignored.
            if (!this.disposed && e.PropertyName == nameof(ParameterViewModelBase.DisplayValueText))
            {
                ScaledHeader = ScaledVarNameParameter.DisplayValueText +
                               " [" + ScaledVarUnitParameter.DisplayValueText + "]";
            }
        }

        private void InputVariableChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.disposed && e.PropertyName == nameof(ParameterViewModelBase.DisplayValueText))
            {
                if (sender is IParameterViewModel)
                {
                    this.CheckVariableAssignment();
                }

                // Check if this method has to be executed
                // Not in the case the variable set changes the first time
                if (this.isPageRefreshed)
                {
                    this.UpdatePoints(keepCurrentValues: true);
                }
            }
        }

        private void UpdatePoints(bool keepCurrentValues)
        {
            // Precondition: Points.Count must not exceed MaxTablePoints, since pointsValues has
            // exactly that length.
            if (!this.disposed && this.isPageRefreshed)
            {
                // Display texts are captured before UpdatePointsUnits because a unit change alters
                // them. With keepCurrentValues they are written back, so the numbers stay and only
                // the unit changes.
                var tableValues = new string[MaxTablePoints];
                var pointsValues = new string[MaxTablePoints];
                for (var i = 0; i < MaxTablePoints; i++)
                {
                    tableValues[i] = PointParameters[ScaledTableParameters[i].InputValue].DisplayValue;
                }

                for (var i = 0; i < Points.Count; i++)
                {
                    pointsValues[i] = Points[i].InputValue.DisplayValue;
                }

                this.UpdatePointsUnits();

                if (keepCurrentValues)
                {
                    for (var i = 0; i < MaxTablePoints; i++)
                    {
                        // Check if the element was not initialized
                        if (tableValues[i] != "...")
                        {
                            // Get the string value of the parameter
                            var tableValue = tableValues[i];

                            // Convert the actual value to a float
                            if (float.TryParse(tableValue, out var floatValue))
                            {
                                // Get the mask of the parameter
                                var pointFormat = PointParameters[ScaledTableParameters[i].InputValue].DisplayMask;

                                // Recalculate the parameter string value
                                tableValue = string.Format(format: "{0:" + pointFormat + '}', arg0: floatValue);
                            }

                            PointParameters[ScaledTableParameters[i].InputValue].DisplayValue = tableValue;
                        }
                    }

                    for (var i = 0; i < Points.Count; i++)
                    {
                        // Check if the element was not initialized
                        if (pointsValues[i] != "...")
                        {
                            Points[i].InputValue.DisplayValue = pointsValues[i];
                        }
                    }
                }

                var firstInTableParameter = PointParameters[ScaledTableParameters.First().InputValue];
                VariableHeader = ScaledInputVariableParameter.DisplayValueText + " [" + firstInTableParameter.DisplayUnit + "]";
            }
        }

        private void PointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added rows get validation, protection and converter; the count text is
            // refreshed for every kind of change.
            if (e.Action == NotifyCollectionChangedAction.Add && !this.disposed && e.NewItems.Count > 0)
            {
                foreach (object newItem in e.NewItems)
                {
                    if (newItem is FloatParameterPair point)
                    {
                        this.CheckTablePoint(point);
                    }
                }
            }

            RaisePropertyChanged(propertyName: nameof(ItemsNumberString));
        }

        private void CheckTablePoint(FloatParameterPair point)
        {
            // Every row copies its limits from the first table entry's input and output, whatever
            // its own slot.
            var validationParameter = PointParameters[ScaledTableParameters.First().InputValue].DeviceParameter.Validation;
            point.InputValue.DeviceParameter.Validation.Update(validationParameter);
            validationParameter = PointParameters[ScaledTableParameters.First().OutputValue].DeviceParameter.Validation;
            point.OutputValue.DeviceParameter.Validation.Update(validationParameter);

            // Rows follow the device write protection as it was when the row was checked.
            point.InputValue.DeviceParameter.Access.IsWriteProtected = UipTools.Device.Options.IsWriteProtected;
            point.OutputValue.DeviceParameter.Access.IsWriteProtected = UipTools.Device.Options.IsWriteProtected;

            ((ParameterViewModelBase)point.InputValue).UnitConverter = UipTools.Device.Model.UnitConverter;
            ((ParameterViewModelBase)point.OutputValue).UnitConverter = UipTools.Device.Model.UnitConverter;
        }

        private bool TableHasValidationError()
        {
            var found = false;
            foreach (var point in Points)
            {
                if (point.InputValue.ErrorStatus.Validation.IsSet || point.OutputValue.ErrorStatus.Validation.IsSet)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        private bool TableHasValuesUpdated()
        {
            var found = false;
            // A changed row count is reported without inspecting rows. A count that does not parse
            // skips this comparison.
            if (int.TryParse(NumberOfScaledValuesParameter.DisplayValue, out int numberOfPoints))
            {
                found = numberOfPoints != Points.Count;
            }

            if (!found)
            {
                foreach (var point in Points)
                {
                    if (point.InputValue.DisplayValueUpdated || point.OutputValue.DisplayValueUpdated)
                    {
                        found = true;
                        break;
                    }
                }
            }

            return found;
        }

        private void DeleteCommandExecute(object value)
        {
            // At least three rows are needed, so deleting always leaves at least two points.
            if (Points.Count > 2 && value is FloatParameterPair item)
            {
                // While a new row is being added, this only ends edit mode and moves to the last
                // row; nothing is removed.
                if (((ListCollectionView)this.pointsView).CurrentAddItem != null)
                {
                    this.EndEditMode = !this.EndEditMode;
                    this.pointsView.MoveCurrentToLast();
                }
                else
                {
                    this.EndEditMode = !this.EndEditMode;
                    // The current row moves on before removal so the selection lands on the
                    // following row.
                    this.pointsView.MoveCurrentToNext();
                    Points.Remove(item);
                }
            }
        }

        private bool DeleteCommandCanExecute(object value)
        {
            return (Points.Count > 2 && value is FloatParameterPair);
        }

        private void AddSortDescriptions()
        {
            if (!this.IsPointsViewSorted)
            {
                // A separate sorted view is used to reorder the values inside Points. After that
                // the same sort on pointsView matches the order of Points, so index-based code and
                // the display agree.
                var points = new ListCollectionView(Points);
                AddSortDescriptionTo(points);
                SyncCollections(points, Points);
                AddSortDescriptionTo(this.pointsView);
            }
        }
    // End of class LevelSetupScaledVariableViewModelBase.
    }
// End of namespace.
}
