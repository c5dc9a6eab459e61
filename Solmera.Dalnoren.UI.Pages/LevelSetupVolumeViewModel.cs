/*
 * Backs a device page for volume calculation: the user picks disabled, tank dimensions or a
 * strapping table, and the page shows the matching sections and edits a table of level/volume
 * points. A device read fills a point cache keyed by the names in StrappingPointParameters, and
 * RefreshPage rebuilds the observable points list from it. Applying reverses this path by copying
 * the points, in displayed order, back into the cache and writing it. StrappingPointParameters,
 * StrapPointsParameter and VolumeTableStatusParameter must be assigned before any refresh, apply
 * or translate runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Collections.Specialized;

using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// View model for the volume page. It keeps the editable points list, its view and the device
    /// point cache in step across refresh, apply, discard and translate.
    /// </summary>
    public class LevelSetupVolumeViewModel : DevicePageBase
    {
        /// <summary>
        /// Caps how many points SaveDevicePoints writes back. It is also the number of strapping
        /// pairs CheckTableStatus reads, so StrappingPointParameters needs at least this many
        /// entries.
        /// </summary>
        private const int MaxTablePoints = 50; // maximum number of table points
        private readonly ObservableCollection<FloatParameterPair> points;   // table points
        private readonly ParameterCache pointParameters;    // strapping point parameters of the device
        private readonly ParameterCache unitParameters; // unit parameters
        private Visibility tankVisibility;
        private Visibility tableVisibility;
        private Visibility offsetVisibility;
        private string levelHeader; // level header
        private string volumeHeader; // volume header
        /// <summary>
        /// Only the flip of this value matters; Unload and DeleteCommandExecute invert it rather
        /// than set a fixed state.
        /// </summary>
        private bool endEditMode; // edit mode
        /// <summary>
        /// Set to 0 before a forced refresh and to 1 once a refresh callback has run.
        /// </summary>
        private double tankHeightDisplayValueDelay; //  Tank height display value delay
        private bool calculateTankHeight;   // calculate tank height
        private IParameterViewModel antennaTypeParameter;   // antenna type
        private IParameterViewModel antennaExtensionLengthParameter;    // antenna extension length
        private DeviceControlAntennaType antennaType;   // antenna types
        private DeviceControlSealType sealType; // seal types
        private bool disposed;  // used to indicate whether the object has been disposed of
        private IList<StringPair> strappingPointParameters; // strapping point parameters

        /// <summary>
        /// The page starts with every section hidden; the button state is only derived from the
        /// device value once RefreshPage runs.
        /// </summary>
        internal LevelSetupVolumeViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Volume";

            // The length and volume presentation units are read-only here and are only used to
            // build the column headers.
            this.unitParameters = new ParameterCache(this.UipTools.Device);
            this.unitParameters.AddParameter("PresentationLengthUnit", ParameterHandling.ReadOnly);
            this.unitParameters.AddParameter("PresentationVolumeUnit", ParameterHandling.ReadOnly);

            this.pointParameters = new ParameterCache(this.UipTools.Device);
            this.points = new ObservableCollection<FloatParameterPair>();
            // The default view over the points is created on the UI dispatcher because the grid
            // binds to it; sorting and currency changes go through this view, not the raw list.
            UserInterfaceDispatcher.DispatchAction(() => this.PointsView = CollectionViewSource.GetDefaultView(this.points));
            // New rows, whether added by RefreshPage or by the grid, get their validation, units
            // and write protection in PointsCollectionChanged.
            this.points.CollectionChanged += this.PointsCollectionChanged;

            // The numeric values 0, 1 and 2 are the same strings that SelectButtonExecute writes
            // to VolumeCalcMethodParameter and RefreshSelectedButton reads back.
            var buttonList = new List<SelectableButtonEntry>
            {
                new SelectableButtonEntry("STR_Disabled", 0, null),
                new SelectableButtonEntry("STR_Tank_Dimensions", 1, null),
                new SelectableButtonEntry("STR_Strapping_Table", 2, null),
            };
            buttonList[0].Size = new Size(32d, 32d);
            buttonList[1].Size = new Size(32d, 32d);
            buttonList[2].Size = new Size(32d, 32d);

            this.Buttons = new SelectableButtonsGroup(buttonList);
            this.SelectButton = new RelayCommand<int>(this.SelectButtonExecute);

            this.tankVisibility = Visibility.Hidden;
            this.tableVisibility = Visibility.Hidden;
            this.offsetVisibility = Visibility.Hidden;

            this.DeleteCommand = new RelayCommand<object>(this.DeleteCommandExecute, this.DeleteCommandCanExecute);
            // Builds the headers once from the unit cache so the grid has text before the first
            // refresh.
            this.RefreshColumnHeaders();
        }

        #region Non-Reference-Properties

        public override string Name
        {
            get { return "Volume"; }
        }

        public DeviceControlAntennaType AntennaType
        {
            get { return this.antennaType; }
            set { this.Set(() => this.AntennaType, ref this.antennaType, value); }
        }

        public DeviceControlSealType SealType
        {
            get { return this.sealType; }
            set { this.Set(() => this.SealType, ref this.sealType, value); }
        }

        public DeviceControlTransmitterHeadType TransmitterHeadType { get; set; }

        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; set; }

        public SelectableButtonsGroup Buttons { get; }

        public ICommand SelectButton { get; }

        public ICommand DeleteCommand { get; }

        /// <summary>
        /// This value is not stored, so PointsCollectionChanged, RefreshPage and Translate raise
        /// its change notification by hand. For example, 7 points give "7 " followed by the
        /// localized items string.
        /// </summary>
        public string ItemsNumberString => $"{this.points.Count} {ResourceManager.FindString("STR_items")}";

        public ICollectionView PointsView { get; private set; }

        public Visibility TankVisibility
        {
            get { return this.tankVisibility; }
            private set { this.Set(() => this.TankVisibility, ref this.tankVisibility, value); }
        }

        public Visibility TableVisibility
        {
            get { return this.tableVisibility; }
            private set { this.Set(() => this.TableVisibility, ref this.tableVisibility, value); }
        }

        public Visibility OffsetVisibility
        {
            get { return this.offsetVisibility; }
            private set { this.Set(() => this.OffsetVisibility, ref this.offsetVisibility, value); }
        }

        public string LevelHeader
        {
            get { return this.levelHeader; }
            private set { this.Set(() => this.LevelHeader, ref this.levelHeader, value); }
        }

        public string VolumeHeader
        {
            get { return this.volumeHeader; }
            private set { this.Set(() => this.VolumeHeader, ref this.volumeHeader, value); }
        }

        public bool EndEditMode
        {
            get { return this.endEditMode; }
            private set { this.Set(() => this.EndEditMode, ref this.endEditMode, value); }
        }

        public double TankHeightDisplayValueDelay
        {
            get { return this.tankHeightDisplayValueDelay; }
            set { this.Set(() => this.TankHeightDisplayValueDelay, ref this.tankHeightDisplayValueDelay, value); }
        }

        public bool CalculateTankHeight
        {
            get { return this.calculateTankHeight; }
            set { this.Set(() => this.CalculateTankHeight, ref this.calculateTankHeight, value); }
        }

        /// <summary>
        /// Sorting state is read from the view itself: any sort description present means sorted.
        /// Setting true also reorders the underlying point values (see AddSortForTable); setting
        /// false only drops the view's sort and leaves the values where they are.
        /// </summary>
        public bool IsPointsViewSorted
        {
            get { return this.PointsView.SortDescriptions.Any(); }
            set
            {
                // Comparing with the current state keeps a repeated true from adding the two sort
                // descriptions a second time.
                if (value != this.IsPointsViewSorted)
                {
                    if (value)
                        this.AddSortForTable();
                    else
                        this.PointsView.SortDescriptions.Clear();
                    this.RaisePropertyChanged(() => this.IsPointsViewSorted);
                }
            }
        }

        #endregion
        #region Reference-Properties

        public IParameterViewModel VolumeCalcMethodParameter { get; internal set; }
        public IParameterViewModel VolumeOffsetParameter { get; internal set; }
        public IParameterViewModel TankShapeParameter { get; internal set; }
        public IParameterViewModel TankBottomShapeParameter { get; internal set; }
        public IParameterViewModel TankTopShapeParameter { get; internal set; }
        public IParameterViewModel TankEndShapeParameter { get; internal set; }
        public IParameterViewModel MountingTypeParameter { get; internal set; }
        public IParameterViewModel ReferenceHeightParameter { get; internal set; }
        public IParameterViewModel TankShapeHeightParameter { get; internal set; }
        public IParameterViewModel BottomOffsetParameter { get; internal set; }
        public IParameterViewModel TopShapeHeightParameter { get; internal set; }
        public IParameterViewModel BottomShapeHeightParameter { get; internal set; }
        public IParameterViewModel TankShapeWidthParameter { get; internal set; }
        public IParameterViewModel EndShapeLengthParameter { get; internal set; }
        /// <summary>
        /// Subscribes each time a non-null parameter is assigned. Only the current instance is
        /// unsubscribed in Dispose, so this setter is meant to be assigned once.
        /// </summary>
        public IParameterViewModel AntennaTypeParameter
        {
            get { return this.antennaTypeParameter; }
            internal set
            {
                this.antennaTypeParameter = value;
                if (this.antennaTypeParameter != null)
                    this.antennaTypeParameter.PropertyChanged += this.AntennaTypeChanged;
            }
        }
        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get { return this.antennaExtensionLengthParameter; }
            internal set
            {
                this.antennaExtensionLengthParameter = value;
                if (this.antennaExtensionLengthParameter != null)
                    this.antennaExtensionLengthParameter.PropertyChanged += this.AntennaExtensionChanged;
            }
        }
        public IParameterViewModel TankShapeLengthParameter { get; internal set; }
        public IParameterViewModel VolumeTableStatusParameter { get; internal set; }
        internal IParameterViewModel StrapPointsParameter { get; set; }
        /// <summary>
        /// Each pair names the device parameter for one point's level (InputValue) and volume
        /// (OutputValue); the list index is the point's table position.
        /// </summary>
        internal IList<StringPair> StrappingPointParameters
        {
            get { return this.strappingPointParameters; }
            set
            {
                // This is a reference comparison. Assigning a new list clears the point cache and
                // refills it with two parameters per pair, in list order.
                if (this.StrappingPointParameters != value)
                {
                    this.strappingPointParameters = value;
                    this.pointParameters.Parameters.Clear();
                    foreach (var parameter in value)
                    {
                        this.pointParameters.AddParameter(parameter.InputValue);
                        this.pointParameters.AddParameter(parameter.OutputValue);
                    }
                }
            }
        }

        protected ICollection<FloatParameterPair> Points
        {
            get { return this.points; }
        }

        protected IDictionary<string, IParameterViewModel> PointParameters
        {
            get { return this.pointParameters.Parameters; }
        }
        #endregion
        #region DevicePageBase-Methods

        /// <summary>
        /// Inverting EndEditMode on unload signals the view to finish any open grid edit, whatever
        /// the flag held before.
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            this.EndEditMode = !this.EndEditMode;
        }

        /// <summary>
        /// The tank height flags are reset before the read starts; the refresh callbacks set them
        /// to 1 and true once values have arrived.
        /// </summary>
        public override bool ForceRefreshValues(Action operationCallback)
        {
            this.TankHeightDisplayValueDelay = 0;
            this.CalculateTankHeight = false;
            return base.ForceRefreshValues(operationCallback);
        }

        #endregion
        #region IViewModel-Methods
        /// <summary>
        /// Retranslates units, buttons, headers and every row, then re-evaluates the table status.
        /// The write-error summary is checked first; only when the status is still unverified
        /// afterwards is the read-error summary checked instead.
        /// </summary>
        public override void Translate()
        {
            this.unitParameters.Translate();
            this.Buttons.Translate();
            this.RefreshColumnHeaders();
            this.RaisePropertyChanged(() => this.ItemsNumberString);

            // Each row holds its own parameter view models, which are not part of the page's
            // parameter collection, so they are translated one by one.
            foreach (var pair in this.points)
            {
                ((ILocalizable)pair.InputValue).Translate();
                ((ILocalizable)pair.OutputValue).Translate();
            }
            base.Translate();
            this.CheckTableStatus(ParameterErrorStatus.Set);
            if (this.VolumeTableStatusParameter.ErrorStatus.Quality.State == ErrorDetailsQualityState.UnVerified)
                this.CheckTableStatus(ParameterErrorStatus.Read);
        }

        /// <summary>
        /// Reports an error when any row, any cached strapping parameter or any base page parameter
        /// carries the given status. The row loop stops at the first hit.
        /// </summary>
        public override bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            bool hasError = false;
            foreach (var parameter in this.points)
            {
                if (parameter.InputValue.CheckStatusError(errorStatus) ||
                    parameter.OutputValue.CheckStatusError(errorStatus))
                {
                    hasError = true;
                    break;
                }
            }
            hasError |= this.pointParameters.CheckStatusError(errorStatus);
            return hasError || base.CheckStatusError(errorStatus);
        }

        /// <summary>
        /// Same shape as the overload above, but it looks at validation flags on the rows and the
        /// cache's general error state.
        /// </summary>
        protected override bool CheckStatusError()
        {
            bool hasError = false;
            foreach (var parameter in this.points)
            {
                if (parameter.InputValue.ErrorStatus.Validation.IsSet ||
                    parameter.OutputValue.ErrorStatus.Validation.IsSet)
                {
                    hasError = true;
                    break;
                }
            }
            hasError |= this.pointParameters.HasStatusError;
            return hasError || base.CheckStatusError();
        }

        /// <summary>
        /// The disposed flag makes repeated calls no-ops. Handlers are removed before the caches
        /// and points are disposed, so a late antenna or collection event does not reach disposed
        /// objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
                return;

            if (disposing)
            {
                if (this.antennaTypeParameter != null)
                    this.antennaTypeParameter.PropertyChanged -= this.AntennaTypeChanged;
                if (this.antennaExtensionLengthParameter != null)
                    this.antennaExtensionLengthParameter.PropertyChanged -= this.AntennaExtensionChanged;

                this.unitParameters.Dispose();
                // The handler is detached before the list is cleared, so clearing it does not run
                // PointsCollectionChanged on disposed points.
                this.points.CollectionChanged -= this.PointsCollectionChanged;
                this.pointParameters.Dispose();
                foreach (var entry in this.points)
                {
                    entry.Dispose();
                }
                // Clearing goes through the UI dispatcher because the list is bound to the grid's
                // view.
                UserInterfaceDispatcher.DispatchAction(() => this.points.Clear());
            }

            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Page parameters are disabled while the read runs, and the strapping cache is refreshed
        /// before the base refresh; RefreshValuesCallback then rebuilds the table from that cache.
        /// </summary>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            this.Parameters.DisableParameters();
            this.pointParameters.Refresh();
            base.RefreshValuesSync(operationCallback);
        }

        protected override void ForceRefreshValuesSync(Action operationCallback)
        {
            this.Parameters.DisableParameters();
            this.pointParameters.ForceRefresh();
            base.ForceRefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Rebuilds the table from freshly read values, then summarises any read errors. The tank
        /// height flags are only set after the table exists.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            this.RefreshPage();
            this.CheckTableStatus(ParameterErrorStatus.Read);
            this.TankHeightDisplayValueDelay = 1;
            this.CalculateTankHeight = true;
            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            this.RefreshPage();
            this.CheckTableStatus(ParameterErrorStatus.Read);
            this.TankHeightDisplayValueDelay = 1;
            this.CalculateTankHeight = true;
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// The point count is written first so the count parameter matches the rows being saved.
        /// SaveDevicePoints then copies the rows into the cache, which is applied in its own step.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            this.StrapPointsParameter.DisplayValue = this.points.Count.ToString();
            this.Parameters.ApplyChanges(false);
            this.SaveDevicePoints();
            this.pointParameters.ApplyChanges(false);
            this.UnlockCommunication();

            // The callback is skipped if the page was disposed while the writes ran.
            if (!this.disposed && operationCallback != null)
                operationCallback.Invoke();
        }

        /// <summary>
        /// Write errors are checked first. If the status is still unverified, the table is rebuilt
        /// from the cache and checked again.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            this.CheckTableStatus(ParameterErrorStatus.Set);
            if (this.VolumeTableStatusParameter.ErrorStatus.Quality.State == ErrorDetailsQualityState.UnVerified)
            {
                this.RefreshPage();
                this.CheckTableStatus(ParameterErrorStatus.Set);
            }
            base.ApplyChangesCallback();
        }

        /// <summary>
        /// The cache is discarded before RefreshPage, so the rebuilt rows show the values last read
        /// from the device, not the user's edits.
        /// </summary>
        protected override void DiscardChangesSync()
        {
            this.pointParameters.DiscardChanges();
            base.DiscardChangesSync();
            this.RefreshPage();
        }

        protected override bool CheckValidationError()
        {
            bool hasError = this.TableHasValidationError();
            return hasError || base.CheckValidationError();
        }

        /// <summary>
        /// Table changes count as updates and as unsaved changes even when no regular page
        /// parameter changed.
        /// </summary>
        protected override bool CheckValuesUpdated()
        {
            bool updated = this.TableHasValuesUpdated();
            return updated || base.CheckValuesUpdated();
        }

        protected override bool CheckUnsavedChanges()
        {
            bool unsaved = this.TableHasValuesUpdated();
            return unsaved || base.CheckUnsavedChanges();
        }

        #endregion
        /// <summary>
        /// Writes the chosen method to the device parameter, then shows the sections for it.
        /// Dimensions show the tank section and the offset, the table shows the grid and the
        /// offset, and disabled hides all three. Values other than 0 to 2 only select the button
        /// and write the value.
        /// </summary>
        protected virtual void SelectButtonExecute(int value)
        {
            this.Buttons.Select(value);
            this.VolumeCalcMethodParameter.DisplayValue = value.ToString();
            switch (value)
            {
                case 0: // disabled
                    this.TankVisibility = Visibility.Hidden;
                    this.TableVisibility = Visibility.Hidden;
                    this.OffsetVisibility = Visibility.Hidden;
                    break;
                case 1: // dimensions
                    this.TankVisibility = Visibility.Visible;
                    this.TableVisibility = Visibility.Hidden;
                    this.OffsetVisibility = Visibility.Visible;
                    break;
                case 2: // strapping table
                    this.TankVisibility = Visibility.Hidden;
                    this.TableVisibility = Visibility.Visible;
                    this.OffsetVisibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Any display value other than "1" or "2" falls back to 0. That fallback writes "0" back
        /// to VolumeCalcMethodParameter through SelectButtonExecute.
        /// </summary>
        protected virtual void RefreshSelectedButton()
        {
            switch (this.VolumeCalcMethodParameter.DisplayValue)
            {
                case "0":
                    this.SelectButtonExecute(0);
                    break;
                case "1":
                    this.SelectButtonExecute(1);
                    break;
                case "2":
                    this.SelectButtonExecute(2);
                    break;
                default:
                    this.SelectButtonExecute(0);
                    break;
            }
        }

        /// <summary>
        /// Writes the view's order back into the list by values, not by moving items. Row i of the
        /// destination gets the level and volume of the view's i-th row. With levels 3, 1, 2, the
        /// sorted view yields 1, 2, 3, and those values are written to rows 0, 1, 2.
        /// </summary>
        private static void SyncCollections(ICollectionView sourceCollection, IList<FloatParameterPair> destCollection) // copies the order of the source view into the destination points
        {
            // The values are snapshotted as strings before any write because the view reads the
            // same point objects that the loop overwrites, so its order could shift mid-loop.
            var sourceList = sourceCollection.Cast<FloatParameterPair>().Select(s => new StringPair(s.InputValue.DisplayValue, s.OutputValue.DisplayValue)).ToList(); // creates a list of the values for the points of the table as strings
            for(int i = 0; i < sourceList.Count; i++)
            {
                var source = sourceList[i];
                var destination = destCollection[i];
                // Rows that already hold the right values are left alone, so their updated state
                // is not touched needlessly.
                if(source.InputValue != destination.InputValue.DisplayValue || source.OutputValue != destination.OutputValue.DisplayValue)
                {
                    destination.InputValue.DisplayValue = source.InputValue; // sync display values
                    destination.OutputValue.DisplayValue = source.OutputValue; // sync display values
                }
            }
        }

        /// <summary>
        /// Sorts by the validated level text first and then by the raw device level, both
        /// ascending.
        /// </summary>
        private static void AddSortDescriptionTo(ICollectionView collection)
        {
            collection.SortDescriptions.Add(new SortDescription("InputValue.ValidatedDisplayValue", ListSortDirection.Ascending));
            collection.SortDescriptions.Add(new SortDescription("InputValue.DeviceValue", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Must run on the UI thread because it replaces bound rows. Calls from other threads are
        /// sent through the dispatcher synchronously, and without a dispatcher nothing happens.
        /// </summary>
        private void RefreshPage()
        {
            if (Application.Current.Dispatcher == null)
                return;
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(this.RefreshPage);
                return;
            }

            this.unitParameters["PresentationLengthUnit"].RefreshValue();   // refreshes the presentation length unit
            this.unitParameters["PresentationVolumeUnit"].RefreshValue();   // refreshes the presentation volume unit
            // Restores the method button and section visibility from the value just read.
            this.RefreshSelectedButton();

            // create points table
            int tablePoints;    // the number of points to be in the table
            // An unparsable count leaves tablePoints at 0, so the table is emptied and no rows are
            // built.
            int.TryParse(this.StrapPointsParameter.DisplayValue, out tablePoints);
            if(this.points.Count > 0)
            {
                // Old rows own parameter view models, so they are disposed before the list is
                // cleared.
                foreach(FloatParameterPair pair in this.points) // dispose all of the existing points in the table and clear the table
                {
                    pair.Dispose();
                }
                this.points.Clear();
            }
            // Sorting is dropped before rebuilding so rows appear in device order. Turning it off
            // does not rewrite any values.
            this.IsPointsViewSorted = false;
            // Row i is built from the i-th strapping pair, so the count must not exceed the pairs
            // in StrappingPointParameters.
            for(int i = 0; i < tablePoints; i++) // add a new point for each strap point
            {
                var point = new FloatParameterPair();// a new point comprised of two floats (level and volume pair)
                var parameters = this.StrappingPointParameters[i];
                // Null device values are not copied, so such a row keeps the FloatParameterPair's
                // own initial value for that side.
                if (this.pointParameters[parameters.InputValue].DeviceParameter.Value.DeviceValue != null) // if the raw input value for the new point != null
                {
                    point.InputValue.DeviceParameter.Value.SetDeviceValue(this.pointParameters[parameters.InputValue].DeviceParameter.Value.DeviceValue); // set the raw input value for the point to the new raw input value
                }
                if (this.pointParameters[parameters.OutputValue].DeviceParameter.Value.DeviceValue != null) // if the raw output value for the new point != null
                {
                    point.OutputValue.DeviceParameter.Value.SetDeviceValue(this.pointParameters[parameters.OutputValue].DeviceParameter.Value.DeviceValue); // set the raw output value for the point to the new raw output value
                }
                this.CheckTablePoint(point); // applies validation, write protection and units to the point
                this.points.Add(point);
            }
            this.RefreshColumnHeaders();
            this.RaisePropertyChanged(() => this.ItemsNumberString); // the number of items in the current table
        }

        /// <summary>
        /// Counts, across all MaxTablePoints pairs plus the count parameter (0 to 101 in total),
        /// the cached values whose status equals the given one. Any hit sets a source-error summary
        /// on VolumeTableStatusParameter, and none clears it. For example, 3 read failures give the
        /// read-error header and the text formatted with 3.
        /// </summary>
        private void CheckTableStatus(ParameterErrorStatus errorStatus) // counts the table parameters with the given error status and updates the table status
        {
            int errorCount = 0;
            for (int i = 0; i < MaxTablePoints; i++)
            {
                var parameters = this.StrappingPointParameters[i];
                if (this.pointParameters[parameters.InputValue].DeviceParameter.Value.ErrorStatus == errorStatus)
                    ++errorCount;
                if (this.pointParameters[parameters.OutputValue].DeviceParameter.Value.ErrorStatus == errorStatus)
                    ++errorCount;
            }
            if (this.StrapPointsParameter.DeviceParameter.Value.ErrorStatus == errorStatus)
                ++errorCount;

            string primaryStatus = string.Empty;
            string secondaryStatus = string.Empty;
            if (errorCount > 0)
            {
                // Only Read and Set have texts. Another status with hits still marks a source
                // error, but with empty header and text.
                if (errorStatus == ParameterErrorStatus.Read)
                {
                    primaryStatus = ResourceManager.FindString("STR_ValidationStatusTableReadErrorHeader");
                    secondaryStatus = string.Format(ResourceManager.FindString("STR_ValidationStatusTableReadErrorText"), errorCount);
                }
                else if (errorStatus == ParameterErrorStatus.Set)
                {
                    primaryStatus = ResourceManager.FindString("STR_ValidationStatusTableWriteErrorHeader");
                    secondaryStatus = string.Format(ResourceManager.FindString("STR_ValidationStatusTableWriteErrorText"), errorCount);
                }
                this.VolumeTableStatusParameter.ErrorStatus.Quality.SetPrimaryInfo(primaryStatus, secondaryStatus, ErrorDetailsQualityState.SourceError);
            }
            else
            {
                this.VolumeTableStatusParameter.ErrorStatus.Quality.ClearPrimaryInfo();
            }
            // The status parameter always mirrors the device's current write protection, whichever
            // branch ran.
            this.VolumeTableStatusParameter.DeviceParameter.Access.IsWriteProtected = this.UipTools.Device.Options.IsWriteProtected;
        }

        /// <summary>
        /// Walks the view, not the raw list, so rows are saved in the order shown. A sorted view
        /// therefore saves points by ascending level, and row i goes to the i-th strapping pair.
        /// </summary>
        private void SaveDevicePoints()
        {
            var sortedPoints = this.PointsView.Cast<object>().ToList();
            for (int i = 0; i < sortedPoints.Count; i++)
            {
                var point = sortedPoints[i] as FloatParameterPair;
                // Rows past MaxTablePoints are skipped, and cache entries beyond the current row
                // count keep whatever they held.
                if (point != null && i < MaxTablePoints) // only saves up to the maximum number of table points
                {
                    var parameters = this.StrappingPointParameters[i];
                    this.pointParameters[parameters.InputValue].DisplayValue = point.InputValue.DisplayValue;
                    this.pointParameters[parameters.OutputValue].DisplayValue = point.OutputValue.DisplayValue;
                }
            }
        }

        private void PointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added rows are configured; removals just update the item count text below.
            if (e.Action == NotifyCollectionChangedAction.Add && !this.disposed && e.NewItems.Count > 0)
            {
                foreach (object newItem in e.NewItems)
                {
                    FloatParameterPair point = newItem as FloatParameterPair;
                    if (point != null)
                        this.CheckTablePoint(point);
                }
            }
            this.RaisePropertyChanged(() => this.ItemsNumberString);
        }

        /// <summary>
        /// Every row takes its validation limits from the first strapping pair, whatever its
        /// position. The values are stored in metres and cubic metres on the device side and shown
        /// in the device's presentation units.
        /// </summary>
        private void CheckTablePoint(FloatParameterPair point)
        {
            StringPair parameters = this.StrappingPointParameters.First();
            IParameterValidation tempValidation = this.pointParameters[parameters.InputValue].DeviceParameter.Validation;
            point.InputValue.DeviceParameter.Validation.Update(tempValidation);
            tempValidation = this.pointParameters[parameters.OutputValue].DeviceParameter.Validation;
            point.OutputValue.DeviceParameter.Validation.Update(tempValidation);
            point.InputValue.DeviceParameter.Access.IsWriteProtected = this.UipTools.Device.Options.IsWriteProtected;
            point.OutputValue.DeviceParameter.Access.IsWriteProtected = this.UipTools.Device.Options.IsWriteProtected;
            ((ParameterViewModelBase)point.InputValue).UnitConverter = this.UipTools.Device.Model.UnitConverter;
            ((ParameterViewModelBase)point.OutputValue).UnitConverter = this.UipTools.Device.Model.UnitConverter;
            point.InputValue.DeviceParameter.Unit.DeviceUnit = this.UipTools.Device.GetParameter("LengthUnit_m");
            point.OutputValue.DeviceParameter.Unit.DeviceUnit = this.UipTools.Device.GetParameter("VolumeUnit_m3");
            point.InputValue.PresentationUnit = this.UipTools.Device.GetParameter("PresentationLengthUnit");
            point.OutputValue.PresentationUnit = this.UipTools.Device.GetParameter("PresentationVolumeUnit");
        }

        private bool TableHasValidationError()
        {
            bool hasError = false;
            foreach (var point in this.points)
            {
                if (point.InputValue.ErrorStatus.Validation.IsSet ||
                    point.OutputValue.ErrorStatus.Validation.IsSet)
                {
                    hasError = true;
                    break;
                }
            }
            return hasError;
        }

        /// <summary>
        /// A count that differs from the row count is enough. Only when the counts match, or the
        /// count does not parse, are the rows checked one by one for edited values.
        /// </summary>
        private bool TableHasValuesUpdated()
        {
            bool updated = false;
            int newPoints;
            if (int.TryParse(this.StrapPointsParameter.DisplayValue, out newPoints))
                updated = newPoints != this.points.Count;

            if (!updated)
            {
                foreach (var point in this.points)
                {
                    if (point.InputValue.DisplayValueUpdated || point.OutputValue.DisplayValueUpdated)
                    {
                        updated = true;
                        break;
                    }
                }
            }
            return updated;
        }

        /// <summary>
        /// Deletion is refused at two rows or fewer, so this command never shrinks the table below
        /// two rows. While the grid has a pending new row, it only ends editing and moves to the
        /// last row, and the given point stays.
        /// </summary>
        private void DeleteCommandExecute(object value)
        {
            if (this.points.Count > 2)
            {
                FloatParameterPair point = value as FloatParameterPair;
                if (point != null)
                {
                    if (((ListCollectionView)this.PointsView).CurrentAddItem != null)
                    {
                        this.EndEditMode = !this.EndEditMode;
                        this.PointsView.MoveCurrentToLast();
                    }
                    else
                    {
                        this.EndEditMode = !this.EndEditMode;
                        // Currency moves off the row before it is removed so the grid has a
                        // current row once the selected one disappears.
                        this.PointsView.MoveCurrentToNext();
                        this.points.Remove(point);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the guard in DeleteCommandExecute, so the command disables itself at two rows.
        /// </summary>
        private bool DeleteCommandCanExecute(object value)
        {
            return this.points.Count > 2 && value is FloatParameterPair;
        }

        /// <summary>
        /// A temporary view sorts a snapshot, and SyncCollections writes those values back into the
        /// list in that order. Adding the same sort to PointsView then keeps later edits in order
        /// too.
        /// </summary>
        private void AddSortForTable()
        {
            if(!this.IsPointsViewSorted)
            {
                ICollectionView tempCollectionView = new ListCollectionView(this.points); // creates a temporary view of the points
                AddSortDescriptionTo(tempCollectionView); // sorts the temporary view
                SyncCollections(tempCollectionView, this.points); // copies the sorted values into the points
                AddSortDescriptionTo(this.PointsView); // sorts the displayed view
            }
        }

        /// <summary>
        /// For example, a length unit of m gives the localized level text followed by [m].
        /// </summary>
        private void RefreshColumnHeaders()
        {
            this.LevelHeader = $"{ResourceManager.FindString("STR_Level")} [{this.unitParameters["PresentationLengthUnit"].DisplayValueText}]";   // level heading
            this.VolumeHeader = $"{ResourceManager.FindString("STR_Volume")} [{this.unitParameters["PresentationVolumeUnit"].DisplayValueText}]"; // volume heading
        }

        /// <summary>
        /// Notifications for DisplayValueText are ignored; any other property change of the antenna
        /// parameter recomputes antenna and seal type.
        /// </summary>
        private void AntennaTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "DisplayValueText")
                this.UpdateAntennaType();
        }

        /// <summary>
        /// Notifications for ValidatedDisplayValueConverted are ignored here; other property
        /// changes recompute the types.
        /// </summary>
        private void AntennaExtensionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ValidatedDisplayValueConverted")
                this.UpdateAntennaType();
        }

        /// <summary>
        /// The provider maps the antenna display value and the extension length to both types. When
        /// there is no extension parameter, null is passed as the length. Events arriving after
        /// disposal are skipped.
        /// </summary>
        private void UpdateAntennaType()
        {
            if(this.disposed == false)
            {
                this.AntennaType = this.DeviceControlInformationProvider.ProvideAntennaType(this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
                this.SealType = this.DeviceControlInformationProvider.ProvideSealType(this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            }
        }
    }
}
