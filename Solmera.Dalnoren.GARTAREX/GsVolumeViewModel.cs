using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// The abstract view model for the Volume Guided Setup page.
    /// </summary>
    public abstract class GsVolumeViewModel : WizardPageBase
    {
        #region fields
        private readonly ObservableCollection<FloatParameterPair> points;
        /// <summary>
        /// Holds the 50 level/volume slot pairs (100 parameters). They are refreshed, applied and
        /// discarded apart from Parameters.
        /// </summary>
        private readonly ParameterCache pointParameters;
        /// <summary>
        /// Kept apart from Parameters so Translate can refresh the unit texts before the column
        /// headers are rebuilt.
        /// </summary>
        private readonly ParameterCache unitParameters;
        private Visibility tankVisibility;
        private Visibility tableVisibility;
        private string levelHeader;
        private string volumeHeader;
        private bool endEditMode;
        private bool isPageRefreshed;
        private double tankHeightDisplayValueDelay;
        private bool calculateTankHeight;
        private bool disposed;
        private bool isPointsViewSorted;
        #endregion

        #region ctor
        public GsVolumeViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            this.Label.Reference = "STR_Volume";

            // Parameters.
            this.Parameters.AddParameter("PM_Tank-ReferenceHeight");
            this.Parameters.AddParameter("PM_Tank-ReferenceOffset");
            this.Parameters.AddParameter("PM_Tank-BottomOffset");
            this.Parameters.AddParameter("PM_Tank-PipeDiameter");
            this.Parameters.AddParameter("PM_Tank-AntennaType");
            this.Parameters.AddParameter("PM_Tank-MountingType");
            this.Parameters.AddParameter("PM_Tank-TankShape");
            this.Parameters.AddParameter("PM_Tank-TankTopShape");
            this.Parameters.AddParameter("PM_Tank-TankBottomShape");
            this.Parameters.AddParameter("PM_Tank-TankEndShape");
            this.Parameters.AddParameter("PM_Tank-TankShapeHeight");
            this.Parameters.AddParameter("PM_Tank-TankShapeWidth");
            this.Parameters.AddParameter("PM_Tank-TankShapeLength");
            this.Parameters.AddParameter("PM_Tank-TopShapeHeight");
            this.Parameters.AddParameter("PM_Tank-BottomShapeHeight");
            this.Parameters.AddParameter("PM_Tank-EndShapeLength");
            this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength");
            this.Parameters.AddParameter("PM_Volume-VolumeOffset");
            this.Parameters.AddParameter("PM_Volume-VolCalcMethod");
            this.Parameters.AddParameter("PM_Volume-NofStrapPoints");
            this.Parameters.AddParameter("VolumeTableStatusLocal");
            
            // Volume and Length units as Cached parameters.
            this.unitParameters = new ParameterCache(this.UipTools.Device);
            this.unitParameters.AddParameter("PresentationLengthUnit", ParameterHandling.Cached);
            this.unitParameters.AddParameter("PresentationVolumeUnit", ParameterHandling.Cached);

            // Strapping table points.
            this.pointParameters = new ParameterCache(this.UipTools.Device);
            // Slot names are 1-based. The limit of 50 must match CheckTableStatus and the cap in
            // SaveDevicePoints.
            for (int i = 1; i <= 50; i++)
            {
                this.pointParameters.AddParameter("PM_Volume-StrapPointLevel" + i.ToString());
                this.pointParameters.AddParameter("PM_Volume-StrapPointVolume" + i.ToString());
            }

            this.points = new ObservableCollection<FloatParameterPair>();
            // PointsView is set only once this dispatched action has run. Sorting, saving and
            // deleting all go through it.
            UserInterfaceDispatcher.DispatchAction(delegate()
            {
                this.PointsView = CollectionViewSource.GetDefaultView(this.points);
            });

            // Unsubscribed in Dispose before the points are cleared.
            this.points.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.PointsCollectionChanged);

            // Initialize buttons for the tank/table view.
            List<SelectableButtonEntry> entries = new List<SelectableButtonEntry>()
            {
                new SelectableButtonEntry("STR_Tank_Dimensions", 1, null),
                new SelectableButtonEntry("STR_Strapping_Table", 2, null)
            };

            entries[0].Size = new Size(32.0, 32.0);
            entries[1].Size = new Size(32.0, 32.0);
            // Button ids 1 and 2 equal the PM_Volume-VolCalcMethod values that SelectButtonExecute
            // writes back.
            this.Buttons = new SelectableButtonsGroup(entries);
            this.SelectButton = new RelayCommand<int>((int p) => { this.SelectButtonExecute(p); });

            // Set the view visibility.
            this.tankVisibility = Visibility.Hidden;
            this.tableVisibility = Visibility.Hidden;

            // Deletion is refused unless more than two rows exist, so the table never drops below
            // two points.
            this.DeleteCommand = new RelayCommand<object>(this.DeleteCommandExecute, this.DeleteCommandCanExecute);

            this.PageHeader = new LocalizedString(string.Empty);
            // Reads unitParameters, so it must stay after that cache is created.
            this.RefreshColumnHeaders();

            // Device options/properties changes listening, to update the Points enable state once IsWriteProtected option is changed.
            this.UipTools.Device.Options.PropertyChanged += OnDeviceOptionsChanged;
        }

        #endregion

        #region properties
        
        public bool IsPointsViewSorted
        {
            get
            {
                return isPointsViewSorted;
            }

            set
            {
                // Setting the current value again does nothing, so sort descriptions are never
                // added twice.
                if (value != IsPointsViewSorted)
                {
                    if (value)
                    {
                        AddSortDescriptions();
                    }
                    else
                    {
                        UserInterfaceDispatcher.DispatchAction(delegate()
                        {
                            this.PointsView.SortDescriptions.Clear();
                        });
                    }

                    isPointsViewSorted = value;
                    RaisePropertyChanged("IsPointsViewSorted");
                }
            }
        }

        /// <summary>
        /// Gets name of the page/group.
        /// </summary>
        public override string Name
        {
            get { return "Volume"; }
        }

        /// <summary>
        /// Gets the selectable buttons group.
        /// </summary>
        public SelectableButtonsGroup Buttons { get; private set; }

        /// <summary>
        /// Gets binding of a command which is invoked whenever the button is selected and return the new selection index.
        /// </summary>
        public ICommand SelectButton { get; private set; }

        /// <summary>
        /// Gets delete command
        /// </summary>
        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// For example "3 items". It is raised again on every collection change and on Translate.
        /// </summary>
        public string ItemsNumberString
        {
            get
            {
                return this.points.Count.ToString() + " " + ResourceManager.FindString("STR_items");
            }
        }

        /// <summary>
        /// Gets table points view contained by points collection.
        /// </summary>
        public ICollectionView PointsView { get; private set; }

        /// <summary>
        /// Gets the visibility oif Tank Control.
        /// </summary>
        public Visibility TankVisibility
        {
            get 
            { 
                return this.tankVisibility; 
            }
        
            private set 
            {
                this.Set<Visibility>("TankVisibility", ref this.tankVisibility, value);
            }
        }

        /// <summary>
        /// Gets the visibility of Table Control.
        /// </summary>
        public Visibility TableVisibility
        {
            get 
            { 
                return this.tableVisibility; 
            }

            private set 
            {
                this.Set<Visibility>("TableVisibility", ref this.tableVisibility, value);
            }
        }

        /// <summary>
        /// Gets the title of the page.
        /// </summary>
        public LocalizedString PageHeader { get; private set; }

        /// <summary>
        /// Gets the Level column header.
        /// </summary>
        public string LevelHeader 
        {
            get 
            { 
                return this.levelHeader; 
            }

            private set 
            {
                this.Set<string>("LevelHeader", ref this.levelHeader, value);
            }
        }

        /// <summary>
        /// Gets the Volume column header.
        /// </summary>
        public string VolumeHeader
        {
            get 
            { 
                return this.volumeHeader; 
            }

            private set 
            {
                this.Set<string>("VolumeHeader", ref this.volumeHeader, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the points has end edit mode.
        /// Must be changed in order to force the DataGrid to invalidate values.
        /// </summary>
        public bool EndEditMode
        {
            // Workaround.
            // There is no way to bind to the DataGrid.EndEdit() method, but there is a possibility to
            // bind to a value of a dependency property of other kinds.
            // Dependency properties can be bound to the .NET properties.
            // Non-constant .NET properties are having the change notification capability hence are bindable.
            // As a result, we have a method, which is invoked with the change notification work wrapped
            // within the property setter; expects a particular value assigned to the property and
            // invokes the UIPoints Data Grid RowEditEnding event binding, which leaves the edit mode of
            // the DataGrid and thus applies the UI changes to the ListBox.

            get 
            { 
                return this.endEditMode; 
            }

            // Only the flip matters, not the value. Callers toggle it so a change notification is
            // always raised.
            private set
            {
                this.Set<bool>("EndEditMode", ref this.endEditMode, value);
            }
        }

        /// <summary>
        /// Gets or sets reference height input value used for display value update speculation.
        /// </summary>
        public double TankHeightDisplayValueDelay
        {
            get 
            {
                return tankHeightDisplayValueDelay; 
            }

            // Set to 0 before a forced refresh and to 1 when a refresh completes, so the UI always
            // sees a change.
            set
            {
                this.Set<double>("TankHeightDisplayValueDelay", ref tankHeightDisplayValueDelay, value); 
            }
        }

        /// <summary>
        /// Goes false before a forced refresh and true in both refresh callbacks. The UI reacts to
        /// the switch to true.
        /// </summary>
        public bool CalculateTankHeight
        {
            get
            {
                return this.calculateTankHeight;
            }

            set
            {
                this.Set<bool>("CalculateTankHeight", ref this.calculateTankHeight, value);
            }
        }
        #endregion properies

        #region IPage Members
        public override void Load()
        {
            base.Load();

            // Puts back sort descriptions that are missing while the flag is still set. They are
            // not added when some are already present.
            if (this.IsPointsViewSorted && !this.PointsView.SortDescriptions.Any())
            {
                this.AddSortDescriptions();
            }
        }

        public override void Unload()
        {
            base.Unload();

            // To turn off edit mode in RowEditEnding event handler.
            this.EndEditMode = !this.EndEditMode;
        }
        #endregion

        #region IWizardPage Members
        /// <summary>
        /// Resets the TankHeightDisplayValueDelay value to 0 and the CalculateTankHeight value to false,
        /// so that the values set once the refresh completes are seen as changes by the UI,
        /// and forces the refresh of the values.
        /// </summary>
        /// <param name="operationCallback">Calls after all parameters are fully refreshed.</param>
        /// <returns>Returns false if force refresh is busy, true otherwise.</returns>
        public override bool ForceRefreshValues(Action operationCallback)
        {
            this.TankHeightDisplayValueDelay = 0;
            this.CalculateTankHeight = false;
            return base.ForceRefreshValues(operationCallback);
        }

        /// <summary>
        /// Translates the page.
        /// </summary>
        public override void Translate()
        {
            // Units are translated first so RefreshColumnHeaders below reads the translated unit
            // text.
            this.unitParameters.Translate();

            this.PageHeader.Translate();
            this.Buttons.Translate();
            this.RefreshColumnHeaders();

            this.RaisePropertyChanged("ItemsNumberString");

            // Rows are not in a parameter cache, so each value is translated one by one.
            foreach (FloatParameterPair point in this.points)
            {
                point.InputValue.Translate();
                point.OutputValue.Translate();
            }

            base.Translate();
        }

        /// <summary>
        /// Checks whether moving to next page is allowed.
        /// </summary>
        /// <returns>Returns false if error icon is set otherwise true.</returns>
        public override bool CanMoveToNextPage()
        {
            bool cachedError = false;
            foreach (KeyValuePair<string, IParameterViewModel> viewModel in this.pointParameters.Parameters)
            {
                // Checks all 100 slot parameters, used or not. A read error on any of them blocks
                // moving on.
                cachedError |= viewModel.Value.DeviceParameter.Value.ErrorStatus == ParameterErrorStatus.ReadError;
            }
            if (!cachedError)
            {
                return base.CanMoveToNextPage();
            }
            else
            {
                // Always false here, because a slot read error was found.
                return !cachedError;
            }
        }

        /// <summary>
        /// Checks the validation status for given error status.
        /// </summary>
        /// <param name="errorStatus">The error status.</param>
        /// <returns>True if error is detected.</returns>
        public override bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            bool error = false;

            foreach (FloatParameterPair point in this.points)
            {
                // Rows are checked first, then the slot parameters. Base is asked only when
                // neither has the status.
                if (point.InputValue.CheckStatusError(errorStatus) || point.OutputValue.CheckStatusError(errorStatus))
                {
                    error = true;
                    break;
                }
            }

            error |= this.pointParameters.CheckStatusError(errorStatus);

            if (!error)
            {
                return base.CheckStatusError(errorStatus);
            }

            return error;
        }

        /// <summary>
        /// Checks the validation status for write errors.
        /// </summary>
        /// <returns>True if write error is detected / false otherwise.</returns>
        protected override bool CheckStatusError()
        {
            bool error = false;

            foreach (FloatParameterPair point in this.points)
            {
                // Only validation errors count for rows. The slot parameters add their own
                // HasStatusError.
                if (point.InputValue.ErrorStatus.Validation.IsSet || point.OutputValue.ErrorStatus.Validation.IsSet)
                {
                    error = true;
                    break;
                }
            }

            error |= this.pointParameters.HasStatusError;

            if (!error)
            {
                return base.CheckStatusError();
            }

            return error;
        }
        #endregion IWizardPage Members

        #region UiPageBase Members

        /// <summary>
        /// Disposes the page.
        /// </summary>
        /// <param name="disposing">True if disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // A second call returns at once, so handlers are not removed twice and base.Dispose
            // runs only once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Device options/properties changes listening memory leak fix.
                this.UipTools.Device.Options.PropertyChanged -= OnDeviceOptionsChanged;

                this.unitParameters.Dispose();
                
                // Unsubscribed before ClearPoints, so clearing raises no handler on a page being
                // disposed.
                this.points.CollectionChanged -= this.PointsCollectionChanged;

                this.pointParameters.Dispose();
                this.ClearPoints();
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Refreshes the page values.
        /// Calls the overridden base method to subscribe to the device parameter values refresh callback.
        /// The refresh operation maybe blocked by already running refresh operation.
        /// </summary>
        /// <param name="operationCallback">Calls after all parameters are fully refreshed.</param>
        protected override void RefreshValuesSync(System.Action operationCallback)
        {
            // Point slots are not in Parameters, so they are refreshed through their own cache
            // next to the base refresh.
            this.Parameters.DisableParameters();

            this.pointParameters.Refresh();

            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Forces parameters to be refreshed.
        /// Calls the overridden base method to subscribe to the device parameter values force refresh callback.
        /// The refresh operation maybe blocked by already running refresh operation.
        /// </summary>
        /// <param name="operationCallback">Calls after all parameters are fully force refreshed.</param>
        protected override void ForceRefreshValuesSync(System.Action operationCallback)
        {
            this.Parameters.DisableParameters();

            this.pointParameters.ForceRefresh();

            base.ForceRefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Called when refresh has completed.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.isPageRefreshed = true;
            this.RefreshPage();

            // Runs after RefreshPage and counts slot read errors into the VolumeTableStatusLocal
            // text.
            this.CheckTableStatus(ParameterErrorStatus.ReadError);

            // The UI should invoke the tank height calculation using a callback command.
            this.TankHeightDisplayValueDelay = 1;
            // After ForceRefreshValues has reset these to 0 and false, both assignments raise a
            // change notification.
            this.CalculateTankHeight = true;

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Called when force refresh has completed.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.isPageRefreshed = true;
            this.RefreshPage();

            this.CheckTableStatus(ParameterErrorStatus.ReadError);

            // The UI should invoke the tank height calculation using a callback command.
            this.TankHeightDisplayValueDelay = 1;
            this.CalculateTankHeight = true;

            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Applies the changes.
        /// </summary>
        /// <param name="operationCallback">Called when apply changes operation is complete... </param>
        protected override void ApplyChangesSync(System.Action operationCallback)
        {
            // The row count is stored before Parameters is applied, so the count is written with
            // the page values.
            this.Parameters["PM_Volume-NofStrapPoints"].DisplayValue = this.points.Count.ToString();

            this.Parameters.ApplyChanges(false);

            // Need to manage the ApplyChangesCallback event of the PointParameters,
            // because ApplyChanges method is called direcrly, without any callback function.
            this.SaveDevicePoints();
            this.pointParameters.ApplyChanges(false);

            // Clear and refill points only if the page have no errors.
            if (!this.HasStatusError)
            {
                this.ClearPoints();
                UserInterfaceDispatcher.DispatchAction(this.AddPoints);
            }

            // Communication is unlocked before the callback runs. The callback is skipped after
            // disposal or when null.
            this.UnlockCommunication();

            if (!disposed && operationCallback != null)
            {
                operationCallback();
            }
        }

        /// <summary>
        /// Called when device parameter values have successfully been written.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            this.CheckTableStatus(ParameterErrorStatus.WriteError);

            // Sorted parameter write order creates a possibility for table out of sync communication error.
            // After page is updated, if the write table status has no error, then refresh page values to retrieve
            // actual table values and check its status again.
            if (this.Parameters["VolumeTableStatusLocal"].ErrorStatus.Quality.State == ErrorDetailsQualityState.Read)
            {
                this.RefreshPage();
                this.CheckTableStatus(ParameterErrorStatus.WriteError);
            }

            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Called when user discards changes. 
        /// </summary>
        protected override void DiscardChangesSync()
        {
            // Rows are cleared before RefreshPage, because RefreshPage rebuilds rows only when the
            // collection is empty.
            this.pointParameters.DiscardChanges();

            base.DiscardChangesSync();

            // After update, the points in the viewmodel must be refreshed.
            this.ClearPoints();

            // The sorting must be off.
            this.IsPointsViewSorted = false;

            this.RefreshPage();
        }

        /// <summary>
        /// Checks validation errors.
        /// </summary>
        /// <returns>True if validation error; otherwise false.</returns>
        protected override bool CheckValidationError()
        {
            // Table rows are checked first. Base validation runs only when no row has an error.
            bool hasError = this.TableHasValidationError();

            if (!hasError)
            {
                return base.CheckValidationError();
            }

            return hasError;
        }

        /// <summary>
        /// Checks for updated values.
        /// </summary>
        /// <returns>True if values are updated; otherwise false.</returns>
        protected override bool CheckValuesUpdated()
        {
            bool hasUpdates = this.TableHasValuesUpdated();

            if (!hasUpdates)
            {
                return base.CheckValuesUpdated();
            }

            return hasUpdates;
        }

        /// <summary>
        /// Checks for unsaved changes.
        /// </summary>
        /// <returns>True if unsaved values exists; otherwise false.</returns>
        protected override bool CheckUnsavedChanges()
        {
            // Unsaved changes use the same table test as CheckValuesUpdated.
            bool hasUnsaved = this.TableHasValuesUpdated();

            if (!hasUnsaved)
            {
                return base.CheckUnsavedChanges();
            }

            return hasUnsaved;
        }
        #endregion

        #region private
        /// <summary>
        /// Refreshes the page to converge to the current device state.
        /// </summary>
        private void RefreshPage()
        {
            // Calls from other threads are rerun synchronously on the UI thread. Without a
            // dispatcher nothing is refreshed.
            if (Application.Current.Dispatcher != null)
            {
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.Invoke(new Action(this.RefreshPage));
                    return;
                }
            }
            else
            {
                return;
            }

            // The Model may be refreshed manually after a connect/disconnect occurs.
            this.unitParameters["PresentationLengthUnit"].RefreshValue();
            this.unitParameters["PresentationVolumeUnit"].RefreshValue();

            // Any value other than "1" or "2", including "0", shows the tank view.
            // SelectButtonExecute then writes "1" back into PM_Volume-VolCalcMethod.
            switch (this.Parameters["PM_Volume-VolCalcMethod"].DisplayValue)
            {
                case "1":
                    this.SelectButtonExecute(1);
                    break;
                case "2":
                    this.SelectButtonExecute(2);
                    break;
                default:
                    this.SelectButtonExecute(1);
                    break;
            }

            // Since points are refreshed separately from page, this fix is needed to avoid repetitive UI and device desync.
            if (!this.points.Any())
            {
                // Existing rows are kept, so edits not yet applied are not overwritten by a
                // refresh.
                this.AddPoints();
            }
            
            this.RefreshColumnHeaders();
            this.RaisePropertyChanged("ItemsNumberString");
        }

        /// <summary>
        /// Adds points to the PointsView.
        /// </summary>
        private void AddPoints()
        {
            int numberOfPoints;

            // If the count does not parse, numberOfPoints stays 0 and no rows are built.
            int.TryParse(this.Parameters["PM_Volume-NofStrapPoints"].DisplayValue, out numberOfPoints);

            for (int i = 1; i <= numberOfPoints; i++)
            {
                FloatParameterPair point = new FloatParameterPair();

                // If a slot has no device value, that side of the pair keeps its default.
                if (this.pointParameters["PM_Volume-StrapPointLevel" + i.ToString()].DeviceParameter.Value.DeviceValue != null)
                {
                    point.InputValue.DeviceParameter.Value.SetDeviceValue(this.pointParameters["PM_Volume-StrapPointLevel" + i.ToString()].DeviceParameter.Value.DeviceValue);
                }

                if (this.pointParameters["PM_Volume-StrapPointVolume" + i.ToString()].DeviceParameter.Value.DeviceValue != null)
                {
                    point.OutputValue.DeviceParameter.Value.SetDeviceValue(this.pointParameters["PM_Volume-StrapPointVolume" + i.ToString()].DeviceParameter.Value.DeviceValue);
                }

                // Set up before Add. Add then raises CollectionChanged, which runs CheckTablePoint
                // again.
                this.CheckTablePoint(point);

                this.points.Add(point);
            }
        }

        /// <summary>
        /// Clears the points.
        /// </summary>
        private void ClearPoints()
        {
            StrappingTableHelper.ClearPoints(this.points);
        }

        /// <summary>
        /// Checks the table status to update the table status placeholder error icon 
        /// and related information.
        /// </summary>
        /// <param name="errorStatus">The error status.</param>
        private void CheckTableStatus(ParameterErrorStatus errorStatus)
        {
            int errorCount = 0;

            // All 50 slots plus the count parameter are counted, so the total ranges from 0 to
            // 101. For example, two level slots and one volume slot with the status give 3.
            for (int iterator = 1; iterator <= 50; iterator++)
            {
                if (this.pointParameters["PM_Volume-StrapPointLevel" + iterator.ToString()].DeviceParameter.Value.ErrorStatus == errorStatus)
                {
                    errorCount++;
                }

                if (this.pointParameters["PM_Volume-StrapPointVolume" + iterator.ToString()].DeviceParameter.Value.ErrorStatus == errorStatus)
                {
                    errorCount++;
                }
            }

            if (this.Parameters["PM_Volume-NofStrapPoints"].DeviceParameter.Value.ErrorStatus == errorStatus)
            {
                errorCount++;
            }

            string header = string.Empty;
            string errorString = string.Empty;

            // For a status other than read or write error, the header and text stay empty, but the
            // state is still set to Error.
            if (errorCount > 0)
            {
                if (errorStatus == ParameterErrorStatus.ReadError)
                {
                    header = ResourceManager.FindString("STR_ValidationStatusTableReadErrorHeader");
                    errorString = string.Format(ResourceManager.FindString("STR_ValidationStatusTableReadErrorText"), errorCount);
                }
                else if (errorStatus == ParameterErrorStatus.WriteError)
                {
                    header = ResourceManager.FindString("STR_ValidationStatusTableWriteErrorHeader");
                    errorString = string.Format(ResourceManager.FindString("STR_ValidationStatusTableWriteErrorText"), errorCount);
                }

                this.Parameters["VolumeTableStatusLocal"].ErrorStatus.Quality.SetPrimaryInfo(header, errorString, ErrorDetailsQualityState.Error);
            }
            else
            {
                this.Parameters["VolumeTableStatusLocal"].ErrorStatus.Quality.ClearPrimaryInfo();
            }

            // The VolumeTableStatusLocal parameter locked state must depend on Device Write Protect state.
            this.Parameters["VolumeTableStatusLocal"].DeviceParameter.Access.IsWriteProtected = this.UipTools.Device.Options.IsWriteProtected;
        }

        /// <summary>
        /// Saves the displayed local values to the device.
        /// </summary>
        private void SaveDevicePoints()
        {
            // A snapshot of the view in its current order. Entries that are not FloatParameterPair
            // are skipped but still use up an index.
            List<object> temp = this.PointsView.Cast<object>().ToList();

            for (int i = 0; i < temp.Count; i++)
            {
                FloatParameterPair point = temp[i] as FloatParameterPair;
                
                // if statement to avoid index out of bounds exception
                if (point != null && i < 50)
                {
                    this.pointParameters["PM_Volume-StrapPointLevel" + (i + 1).ToString()].DisplayValue = point.InputValue.DisplayValue;
                    this.pointParameters["PM_Volume-StrapPointVolume" + (i + 1).ToString()].DisplayValue = point.OutputValue.DisplayValue;
                }
            }
        }

        /// <summary>
        /// Processes the collection view and SelectableButtons selection task.
        /// </summary>
        /// <param name="value">The value.</param>
        private void SelectButtonExecute(int value)
        {
            // Values other than 1 or 2 select the button and write the value, but leave visibility
            // and header as they were.
            this.Buttons.Select(value);
            this.Parameters["PM_Volume-VolCalcMethod"].DisplayValue = value.ToString();

            switch (value)
            {
                case 1:
                    this.TankVisibility = Visibility.Visible;
                    this.TableVisibility = Visibility.Hidden;
                    this.PageHeader.Reference = "STR_EnterTankDimensionsForVolume";
                    break;

                case 2:
                    this.TankVisibility = Visibility.Hidden;
                    this.TableVisibility = Visibility.Visible;
                    this.PageHeader.Reference = "STR_EnterLevelsToStrappingTable";
                    break;
            }
        }

        /// <summary>
        /// Points collection changed event implementation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments</param>
        private void PointsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only added rows are set up here. ItemsNumberString is raised for every action,
            // including remove and reset.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && !disposed && e.NewItems.Count > 0)
            {
                foreach (object newItem in e.NewItems)
                {
                    FloatParameterPair point = newItem as FloatParameterPair;
                    if (point != null)
                    {
                        this.CheckTablePoint(point);
                    }
                }
            }

            RaisePropertyChanged("ItemsNumberString");
        }

        /// <summary>
        /// Basic point initialization in order to closely mirror the device state.
        /// </summary>
        /// <param name="point">The point.</param>
        private void CheckTablePoint(FloatParameterPair point)
        {
            // Do not verify against host. Only the prestored points should be verified.
            point.InputValue.DeviceParameter.Validation.Update(this.pointParameters["PM_Volume-StrapPointLevel1"].DeviceParameter.Validation);
            // Every row takes the validation of slot 1, whatever its position in the table.
            point.OutputValue.DeviceParameter.Validation.Update(this.pointParameters["PM_Volume-StrapPointVolume1"].DeviceParameter.Validation);

            point.InputValue.DeviceParameter.Access.IsWriteProtected = this.UipTools.Device.Options.IsWriteProtected;
            point.OutputValue.DeviceParameter.Access.IsWriteProtected = this.UipTools.Device.Options.IsWriteProtected;

            point.InputValue.UnitConverter = this.UipTools.Device.UnitConverter;
            point.OutputValue.UnitConverter = this.UipTools.Device.UnitConverter;

            // Manually refresh the device unit value using the BinaryConversion feature.
            point.InputValue.DeviceParameter.Unit.DeviceUnit = this.UipTools.Device.GetParameter("LengthUnit_m");
            point.OutputValue.DeviceParameter.Unit.DeviceUnit = this.UipTools.Device.GetParameter("VolumeUnit_m3");

            // Values are held in meters and cubic meters and shown in the presentation units,
            // which the column headers also show.
            point.InputValue.PresentationUnit = this.UipTools.Device.GetParameter("PresentationLengthUnit");
            point.OutputValue.PresentationUnit = this.UipTools.Device.GetParameter("PresentationVolumeUnit");
        }

        /// <summary>
        /// Checks the validation errors for the table.
        /// </summary>
        /// <returns>True if have validation error.</returns>
        private bool TableHasValidationError()
        {
            bool hasError = false;

            foreach (FloatParameterPair point in this.points)
            {
                if (point.InputValue.ErrorStatus.Validation.IsSet || point.OutputValue.ErrorStatus.Validation.IsSet)
                {
                    hasError = true;
                    break;
                }
            }

            return hasError;
        }

        /// <summary>
        /// Indicates whether the table has values updated.
        /// e.g. If any of the points values have been updated by the user.
        /// </summary>
        /// <returns>True if values are updated.</returns>
        private bool TableHasValuesUpdated()
        {
            bool isUpdated = false;
            int statusPointsNumber;

            // A count that does not parse skips this test, and only the rows' edit flags decide.
            if (int.TryParse(this.Parameters["PM_Volume-NofStrapPoints"].DisplayValue, out statusPointsNumber))
            {
                // If the device points have been updated.
                isUpdated = statusPointsNumber != this.points.Count;
            }

            if (!isUpdated)
            {
                foreach (FloatParameterPair point in this.points)
                {
                    if (point.InputValue.DisplayValueUpdated || point.OutputValue.DisplayValueUpdated)
                    {
                        isUpdated = true;
                        break;
                    }
                }
            }

            return isUpdated;
        }

        /// <summary>
        /// Deletes the given point from the table.
        /// </summary>
        /// <param name="value">The point.</param>
        private void DeleteCommandExecute(object value)
        {
            FloatParameterPair point = value as FloatParameterPair;
            
            // Same condition as DeleteCommandCanExecute, so at least two rows always remain.
            if (this.points.Count > 2 && point != null)
            {
                // To avoid the programmic action after the items has been deleted. 
                // The edited item must remain the same even when the previous current one has been deleted.
                if (((ListCollectionView)this.PointsView).CurrentAddItem != null)
                {
                    // End editing.
                    this.EndEditMode = !this.EndEditMode;

                    // Add the new default item.
                    this.PointsView.MoveCurrentToLast();
                }
                else
                {
                    // End editing.
                    this.EndEditMode = !this.EndEditMode;

                    // On delete set the next item as the current.
                    this.PointsView.MoveCurrentToNext();

                    // The current item is moved off the row before removal, so the selection lands
                    // on the next row.
                    this.points.Remove(point);
                }
            }
        }

        /// <summary>
        /// Indicates whether the given point can be deleted.
        /// </summary>
        /// <param name="value">The point.</param>
        /// <returns>True if the table has more than two points and the value is a point.</returns>
        private bool DeleteCommandCanExecute(object value)
        {
            FloatParameterPair point = value as FloatParameterPair;

            return this.points.Count > 2 && point != null;
        }

        /// <summary>
        /// Handles the Device Options/properties change event and updates the write protection of the points.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Update the IP-points to represent parameter changes in the device.
            if (e.PropertyName.Equals("IsWriteProtected") && this.points != null && this.points.Count > 0)
            {
                // Applied to existing rows. Rows added later get the same setting from
                // CheckTablePoint.
                bool isWriteProtect = this.UipTools.Device.Options.IsWriteProtected;

                foreach (FloatParameterPair point in this.points)
                {
                    point.InputValue.DeviceParameter.Access.IsWriteProtected = isWriteProtect;
                    point.OutputValue.DeviceParameter.Access.IsWriteProtected = isWriteProtect;
                }
            }
        }

        /// <summary>
        /// Adds the sort descriptions to the point collections.
        /// </summary>
        private void AddSortDescriptions()
        {
            UserInterfaceDispatcher.DispatchAction(delegate() 
            {
                // A temporary sorted view is synced with the collection before the same sort is
                // set on PointsView.
                ListCollectionView filteredView = new ListCollectionView(this.points);
                StrappingTableHelper.AddSortDescriptionTo(filteredView);
                StrappingTableHelper.SyncCollections(filteredView, points);

                StrappingTableHelper.AddSortDescriptionTo(this.PointsView);
            });
        }

        /// <summary>
        /// Refreshes the column headers.
        /// </summary>
        private void RefreshColumnHeaders()
        {
            // For example, the localized "Level" followed by the length unit text in brackets.
            this.LevelHeader = ResourceManager.FindString("STR_Level") + " [" + this.unitParameters["PresentationLengthUnit"].DisplayValueText + "]";
            this.VolumeHeader = ResourceManager.FindString("STR_Volume") + " [" + this.unitParameters["PresentationVolumeUnit"].DisplayValueText + "]";
        }
        #endregion private
    }
}
