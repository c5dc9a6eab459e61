/*
 * Backs a device page that picks how volume is calculated (disabled, tank dimensions or strapping
 * table) and edits a table of level/volume points stored in 50 numbered pairs of device
 * parameters. The constructor registers the page parameters, reusing the parent page's instances
 * where it has them, plus unit parameters and the 100 point parameters. Refresh callbacks rebuild
 * the observable rows from the point cache through RefreshPage. Applying changes writes the row
 * count and the rows, in the view's current order, into the point cache, applies it, and then
 * reports read or write failures on the local table-status parameter. Validation, update and
 * unsaved-change checks look at the table first and ask the base class only when the table reports
 * nothing.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace Solmera.Dalnoren.GARTAREX
{
    public class LevelSetupVolumeViewModel : DevicePageBase
    {
        #region Fields

        /// <summary>
        /// Rows shown in the grid. Each FloatParameterPair is created and owned here, and is
        /// disposed before the collection is cleared.
        /// </summary>
        private readonly ObservableCollection<FloatParameterPair> points;
        /// <summary>
        /// Device-side cache of StrapPointLevel1..50 and StrapPointVolume1..50. Rows are copied out
        /// of it in RefreshPage and written back into it in SaveDevicePoints.
        /// </summary>
        private readonly ParameterCache pointParameters;
        /// <summary>
        /// Length and volume presentation units. They are refreshed in RefreshPage and their
        /// display text feeds the column headers.
        /// </summary>
        private readonly ParameterCache unitParameters;

        /// <summary>
        /// These three are changed only by SelectButtonExecute, according to the chosen calculation
        /// mode.
        /// </summary>
        private Visibility tankVisibility;
        private Visibility tableVisibility;
        private Visibility offsetVisibility;

        private string levelHeader;
        private string volumeHeader;

        /// <summary>
        /// Only ever flipped, never set to a fixed value, so each flip raises a change notification
        /// for the bound view.
        /// </summary>
        private bool endEditMode;
        
        private bool isPageRefreshed;
        /// <summary>
        /// Reset to 0 and false before a forced refresh, and set to 1 and true after each refresh
        /// callback has rebuilt the page.
        /// </summary>
        private double tankHeightDisplayValueDelay;
        private bool calculateTankHeight;

        private bool disposed;

        #endregion Fields

        #region Constructors

        public LevelSetupVolumeViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Volume";

            // INFO: Refresh from other pages
            this.AddParameter("PM_Tank-ReferenceHeight");
            // Each of these goes through the private AddParameter, which shares the parent page's
            // parameter object when it has one under the same name.
            this.AddParameter("PM_Tank-ReferenceOffset");
            this.AddParameter("PM_Tank-BottomOffset");
            this.AddParameter("PM_Tank-PipeDiameter");
            this.AddParameter("PM_Tank-AntennaType");
            this.AddParameter("PM_Tank-MountingType");
            this.AddParameter("PM_Tank-TankShape");
            this.AddParameter("PM_Tank-TankTopShape");
            this.AddParameter("PM_Tank-TankBottomShape");
            this.AddParameter("PM_Tank-TankEndShape");
            this.AddParameter("PM_Tank-TankShapeHeight");
            this.AddParameter("PM_Tank-TankShapeWidth");
            this.AddParameter("PM_Tank-TankShapeLength");
            this.AddParameter("PM_Tank-TopShapeHeight");
            this.AddParameter("PM_Tank-BottomShapeHeight");
            this.AddParameter("PM_Tank-EndShapeLength");
            this.AddParameter("PM_Tank-AntennaExtensionLength");

            // These four are always created in this page's own cache and are never taken from the
            // parent.
            this.Parameters.AddParameter("PM_Volume-VolumeOffset");
            this.Parameters.AddParameter("PM_Volume-VolCalcMethod");
            this.Parameters.AddParameter("PM_Volume-NofStrapPoints");
            this.Parameters.AddParameter("VolumeTableStatusLocal");

            // Kept in a separate cache with Unit handling, so they are refreshed, translated and
            // disposed apart from the page parameters.
            unitParameters = new ParameterCache(this.UipTools.Device);
            unitParameters.AddParameter("PresentationLengthUnit", ParameterHandling.Unit);
            unitParameters.AddParameter("PresentationVolumeUnit", ParameterHandling.Unit);

            pointParameters = new ParameterCache(this.UipTools.Device);

            // Registers 100 parameters, a level and a volume for each slot number from 1 to 50,
            // with no zero slot.
            for (int i = 1; i <= 50; i++)
            {
                pointParameters.AddParameter("PM_Volume-StrapPointLevel" + i);
                pointParameters.AddParameter("PM_Volume-StrapPointVolume" + i);
            }

            points = new ObservableCollection<FloatParameterPair>();
            // PointsView is assigned through the UI dispatcher; IsPointsViewSorted,
            // SaveDevicePoints and the delete command all read it.
            UserInterfaceDispatcher.DispatchAction(() => PointsView = CollectionViewSource.GetDefaultView(points));
            // Every row added after this point, including those added by RefreshPage, passes
            // through PointsCollectionChanged.
            points.CollectionChanged += PointsCollectionChanged;

            // Button values 0, 1 and 2 match the VolCalcMethod display values read in RefreshPage
            // and the cases in SelectButtonExecute.
            var selectableButtonEntries = new List<SelectableButtonEntry> { new SelectableButtonEntry("STR_Disabled", 0, null), new SelectableButtonEntry("STR_Tank_Dimensions", 1, null), new SelectableButtonEntry("STR_Strapping_Table", 2, null) };
            selectableButtonEntries[0].Size = new System.Windows.Size(32d, 32d);
            selectableButtonEntries[1].Size = new System.Windows.Size(32d, 32d);
            selectableButtonEntries[2].Size = new System.Windows.Size(32d, 32d);
            Buttons = new SelectableButtonsGroup(selectableButtonEntries);

            SelectButton = new RelayCommand<int>(p => SelectButtonExecute(p));

            // Everything starts hidden, which is the same state that mode 0 sets.
            tankVisibility = Visibility.Hidden;
            tableVisibility = Visibility.Hidden;
            offsetVisibility = Visibility.Hidden;

            // The command is enabled only when there are more than two rows and the argument is a
            // FloatParameterPair.
            DeleteCommand = new RelayCommand<object>(DeleteCommandExecute, DeleteCommandCanExecute);

            // Builds the headers once from whatever unit text is present before the first refresh.
            RefreshColumnHeaders();
        }



        public override string Name { get { return "Volume"; } }

        public SelectableButtonsGroup Buttons { get; }

        public ICommand SelectButton { get; }

        public ICommand DeleteCommand { get; }
         
        /// <summary>
        /// With 3 rows this reads "3 " followed by the localized STR_items text. It is re-raised on
        /// collection changes, on translation and at the end of RefreshPage.
        /// </summary>
        public string ItemsNumberString 
        {
            get 
            {
                return points.Count.ToString() + " " + ResourceManager.FindString("STR_items");
            }
        }

        public ICollectionView PointsView { get; private set; }

        public Visibility TankVisibility
        {
            get { return tankVisibility; }
            private set { Set("TankVisibility", ref tankVisibility, value); }
        }

        public Visibility TableVisibility
        {
            get { return tableVisibility; }
            private set { Set("TableVisibility", ref tableVisibility, value); }
        }

        public Visibility OffsetVisibility
        {
            get { return offsetVisibility; }
            private set { Set("OffsetVisibility", ref offsetVisibility, value); }
        }

        public string LevelHeader
        {
            get { return levelHeader; }
            private set { Set("LevelHeader", ref levelHeader, value); }
        }

        public string VolumeHeader
        {
            get { return volumeHeader; }
            private set { Set("VolumeHeader", ref volumeHeader, value); }
        }

        public bool EndEditMode
        {
            get { return endEditMode; }
            private set { Set("EndEditMode", ref endEditMode, value); }    
        }

        public double TankHeightDisplayValueDelay
        {
            get { return tankHeightDisplayValueDelay; }
            set { Set("TankHeightDisplayValueDelay", ref tankHeightDisplayValueDelay, value); }
        }

        public bool CalculateTankHeight
        {
            get { return calculateTankHeight; }
            set { Set("CalculateTankHeight", ref calculateTankHeight, value); }
        }

        /// <summary>
        /// The sorted state comes only from whether PointsView has any sort description. Setting it
        /// true copies sorted values into the rows and then sorts the view. Setting it false only
        /// clears the descriptions, so values already moved by AddSortForTable stay where they are.
        /// A notification is raised only when the state actually changes.
        /// </summary>
        public bool IsPointsViewSorted
        {
            get { return PointsView.SortDescriptions.Any(); }

            set
            {
                if (value != IsPointsViewSorted)
                {
                    if (value)
                    {
                        AddSortForTable();
                    }
                    else
                    {
                        PointsView.SortDescriptions.Clear();
                    }

                    RaisePropertyChanged("IsPointsViewSorted");
                }
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Flips EndEditMode after the base unload so the bound view receives a change
        /// notification.
        /// </summary>
        public override void Unload()
        {
            base.Unload();

            this.EndEditMode = !this.EndEditMode;
        }

        /// <summary>
        /// Resets the tank-height delay and flag before the base refresh; the refresh callbacks set
        /// them back to 1 and true.
        /// </summary>
        public override bool ForceRefreshValues(Action operationCallback)
        {
            this.TankHeightDisplayValueDelay = 0d;
            this.CalculateTankHeight = false;

            return base.ForceRefreshValues(operationCallback);
        }

        /// <summary>
        /// Unit parameters are translated before RefreshColumnHeaders rebuilds the headers from
        /// their display text. Each row's values are then translated through the ILocalizable cast.
        /// </summary>
        public override void Translate()
        {
            unitParameters.Translate();
            this.Buttons.Translate();
            this.RefreshColumnHeaders();

            RaisePropertyChanged("ItemsNumberString");

            foreach (var point in points)
            {
                ((ILocalizable)point.InputValue).Translate();
                ((ILocalizable)point.OutputValue).Translate();
            }

            base.Translate();
        }

        /// <summary>
        /// Returns true as soon as any row value or any point parameter carries the given status.
        /// The base check runs only when none of them does.
        /// </summary>
        public override bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            var hasError = false;

            foreach (var point in points)
            {
                if (point.InputValue.CheckStatusError(errorStatus) || point.OutputValue.CheckStatusError(errorStatus))
                {
                    hasError = true;
                    break;
                }
            }

            hasError |= pointParameters.CheckStatusError(errorStatus);
            
            if (!hasError)
            {
                return base.CheckStatusError(errorStatus);
            }
            else
            {
                return hasError;
            }
        }

        /// <summary>
        /// Same order as the overload above, but it uses row validation flags and the point cache's
        /// HasStatusError.
        /// </summary>
        protected override bool CheckStatusError()
        {
            var hasError = false;

            foreach (var point in points)
            {
                if (point.InputValue.ErrorStatus.Validation.IsSet || point.OutputValue.ErrorStatus.Validation.IsSet)
                {
                    hasError = true;
                    break;
                }
            }

            hasError |= pointParameters.HasStatusError;

            if (!hasError)
            {
                return base.CheckStatusError();
            }
            else
            {
                return hasError;
            }
        }

        /// <summary>
        /// The disposed flag makes repeated calls return at once. The handler is detached before
        /// the rows are disposed, and the clear is sent to the UI dispatcher. The flag is set
        /// before base.Dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                this.unitParameters.Dispose();
                this.points.CollectionChanged -= PointsCollectionChanged;
                this.pointParameters.Dispose();

                foreach (var item in points)
                {
                    item.Dispose();
                }

                UserInterfaceDispatcher.DispatchAction(() => points.Clear());
            }

            disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disables the page parameters, then refreshes the point cache before the base refresh,
        /// whose callback rebuilds the rows from that cache.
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
        /// Rows are rebuilt first, and only then are the point parameters scanned for read errors
        /// to set the table status.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            isPageRefreshed = true;

            RefreshPage();
            CheckTableStatus(ParameterErrorStatus.DeviceReadError);

            this.TankHeightDisplayValueDelay = 1d;
            this.CalculateTankHeight = true;

            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            isPageRefreshed = true;

            RefreshPage();
            CheckTableStatus(ParameterErrorStatus.DeviceReadError);

            this.TankHeightDisplayValueDelay = 1d;
            this.CalculateTankHeight = true;

            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// The count parameter is set from the row count before anything is applied, so a table
        /// trimmed from 5 rows to 4 sends 4. Page parameters are applied before the point cache.
        /// Rows are saved in the view's order, so a sorted view is stored sorted. Instead of
        /// calling the base method, this unlocks communication itself, and it runs the callback
        /// only while the object is not disposed.
        /// </summary>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            this.Parameters["PM_Volume-NofStrapPoints"].DisplayValue = points.Count.ToString();

            this.Parameters.ApplyChanges(false);

            SaveDevicePoints();
            pointParameters.ApplyChanges(false);

            this.UnlockCommunication();

            if (!disposed && operationCallback != null)
            {
                operationCallback();
            }
        }

        /// <summary>
        /// Sets the table status from write errors. Only if that status is still Ok are the rows
        /// rebuilt from the cache and the status evaluated again.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            CheckTableStatus(ParameterErrorStatus.DeviceWriteError);

            if (Parameters["VolumeTableStatusLocal"].ErrorStatus.Quality.State == ErrorDetailsQualityState.Ok)
            {
                RefreshPage();
                CheckTableStatus(ParameterErrorStatus.DeviceWriteError);
            }

            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Discards the point cache and then the base changes, and after that rebuilds the rows so
        /// the grid shows the restored values.
        /// </summary>
        protected override void DiscardChangesSync()
        {
            this.pointParameters.DiscardChanges();
            base.DiscardChangesSync();
            RefreshPage();
        }

        /// <summary>
        /// Table validation is checked first; base.CheckValidationError is consulted only when no
        /// row is flagged.
        /// </summary>
        protected override bool CheckValidationError()
        {
            var hasError = TableHasValidationError();

            if (!hasError)
            {
                return base.CheckValidationError();
            }
            else
            {
                return hasError;
            }
        }

        /// <summary>
        /// Uses the same table test as CheckUnsavedChanges below, so both report a change for a
        /// count mismatch or for any edited row.
        /// </summary>
        protected override bool CheckValuesUpdated()
        {
            var hasUpdates = TableHasValuesUpdated();

            if (!hasUpdates)
            {
                return base.CheckValuesUpdated();    
            }
            else
            {
                return hasUpdates;
            }
        }

        protected override bool CheckUnsavedChanges()
        {
            var hasChanges = TableHasValuesUpdated();

            if (!hasChanges)
            {
                return base.CheckUnsavedChanges();
            }
            else
            {
                return hasChanges;
            }
        }

        #endregion Methods

        #region Private

        /// <summary>
        /// Copies display values by position and never moves row objects. For example, rows (5, 50)
        /// and (2, 20) seen through a sorted source give [(2, 20), (5, 50)], so row 0 receives 2/20
        /// and row 1 receives 5/50. The snapshot of all values is taken before any row is written,
        /// because both sides hold the same row objects. The destination needs at least as many
        /// items as the source.
        /// </summary>
        private static void SyncCollections(ICollectionView sourceCollection, IList<FloatParameterPair> destCollection)
        {
            var sourceNew = sourceCollection.Cast<FloatParameterPair>().Select(s => Tuple.Create(s.InputValue.DisplayValue, s.OutputValue.DisplayValue)).ToList();

            for (int i = 0; i < sourceNew.Count; i++)
            {
                var sourceValue = sourceNew[i];
                var destValue = destCollection[i];
                if (sourceValue.Item1 != destValue.InputValue.DisplayValue || sourceValue.Item2 != destValue.OutputValue.DisplayValue)
                {
                    destValue.InputValue.DisplayValue = sourceValue.Item1;
                    destValue.OutputValue.DisplayValue = sourceValue.Item2;
                }
            }
        }

        /// <summary>
        /// Rows are ordered by validated display value and then by device value, both ascending;
        /// the keys are property paths resolved on each row.
        /// </summary>
        private static void AddSortDescriptionTo(ICollectionView collection)
        {
            collection.SortDescriptions.Add(new SortDescription("InputValue.ValidatedDisplayValue", ListSortDirection.Ascending));
            collection.SortDescriptions.Add(new SortDescription("InputValue.DeviceValue", ListSortDirection.Ascending));
        }

        /// <summary>
        /// If called off the UI thread, it re-invokes itself on the dispatcher and returns. With no
        /// dispatcher it does nothing at all.
        /// </summary>
        private void RefreshPage()
        {
            if (Application.Current.Dispatcher != null)
            {
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.Invoke((Action)RefreshPage);
                    return;
                }
            }
            else
            {
                return;
            }

            unitParameters["PresentationLengthUnit"].RefreshValue();
            unitParameters["PresentationVolumeUnit"].RefreshValue();

            // SelectButtonExecute also writes the value back, so an unknown VolCalcMethod value
            // such as "7" ends up as "0" with everything hidden.
            switch (base.Parameters["PM_Volume-VolCalcMethod"].DisplayValue)
            {
                case "0":
                    SelectButtonExecute(0);
                    break;

                case "1":
                    SelectButtonExecute(1);
                    break;

                case "2":
                    SelectButtonExecute(2);
                    break;

                default:
                    SelectButtonExecute(0);
                    break;
            }

            int pointsCount;
            // If the count does not parse, pointsCount stays 0 and the table is left empty.
            int.TryParse(base.Parameters["PM_Volume-NofStrapPoints"].DisplayValue, out pointsCount);

            if (points.Count > 0)
            {
                // Old rows are disposed before being cleared because they are owned here.
                foreach (var p in points)
                {
                    p.Dispose();
                }

                points.Clear();
            }

            // Sorting is removed before the rows are re-added, so they appear in device slot
            // order.
            IsPointsViewSorted = false;

            for (int i = 1; i <= pointsCount; i++)
            {
                // A device value is copied only when it is non-null; otherwise the row keeps its
                // default. The Add below triggers PointsCollectionChanged, which runs
                // CheckTablePoint on the row again.
                var newPoint = new FloatParameterPair();

                if (pointParameters["PM_Volume-StrapPointLevel" + i].DeviceParameter.Value.DeviceValue != null)
                {
                    newPoint.InputValue.DeviceParameter.Value.SetDeviceValue(pointParameters["PM_Volume-StrapPointLevel" + i].DeviceParameter.Value.DeviceValue);
                }

                if (pointParameters["PM_Volume-StrapPointVolume" + i].DeviceParameter.Value.DeviceValue != null)
                {
                    newPoint.OutputValue.DeviceParameter.Value.SetDeviceValue(pointParameters["PM_Volume-StrapPointVolume" + i].DeviceParameter.Value.DeviceValue);
                }

                CheckTablePoint(newPoint);

                points.Add(newPoint);
            }

            RefreshColumnHeaders();
            RaisePropertyChanged("ItemsNumberString");
        }

        /// <summary>
        /// Counts how many of the 100 point parameters, plus the count parameter, carry the given
        /// status (0 to 101). For example, three level slots with read errors put 3 into the
        /// read-error text. Any other status with a nonzero count sets the Error state with empty
        /// header and text. A zero count clears the status.
        /// </summary>
        private void CheckTableStatus(ParameterErrorStatus errorStatus)
        {
            int errorsCount = 0;

            for (int i = 1; i <= 50; i++)
            {
                if (pointParameters["PM_Volume-StrapPointLevel" + i].DeviceParameter.Value.ErrorStatus == errorStatus)
                {
                    errorsCount++;
                }

                if (pointParameters["PM_Volume-StrapPointVolume" + i].DeviceParameter.Value.ErrorStatus == errorStatus)
                {
                    errorsCount++;
                }
            }

            if (base.Parameters["PM_Volume-NofStrapPoints"].DeviceParameter.Value.ErrorStatus == errorStatus)
            {
                errorsCount++;
            }

            var errorHeader = string.Empty;
            var errorText = string.Empty;

            if (errorsCount > 0)
            {
                if (errorStatus == ParameterErrorStatus.DeviceReadError)
                {
                    errorHeader = ResourceManager.FindString("STR_ValidationStatusTableReadErrorHeader");
                    errorText = string.Format(ResourceManager.FindString("STR_ValidationStatusTableReadErrorText"), errorsCount);
                }
                else if (errorStatus == ParameterErrorStatus.DeviceWriteError)
                {
                    errorHeader = ResourceManager.FindString("STR_ValidationStatusTableWriteErrorHeader");
                    errorText = string.Format(ResourceManager.FindString("STR_ValidationStatusTableWriteErrorText"), errorsCount);
                }

                base.Parameters["VolumeTableStatusLocal"].ErrorStatus.Quality.SetPrimaryInfo(errorHeader, errorText, ErrorDetailsQualityState.Error);
            }
            else
            {
                base.Parameters["VolumeTableStatusLocal"].ErrorStatus.Quality.ClearPrimaryInfo();
            }

            // Mirrors the device's write protection onto the status parameter on every check.
            base.Parameters["VolumeTableStatusLocal"].DeviceParameter.Access.IsWriteProtected = UipTools.Device.Options.IsWriteProtected;
        }

        /// <summary>
        /// Uses the view's order, so any sort applies. The index counts every item in the view, and
        /// items that are not a FloatParameterPair are skipped without shifting the slots. Only the
        /// first 50 positions are written, to slots i+1; slots past the row count are left
        /// unchanged, and the count parameter limits how many are used.
        /// </summary>
        private void SaveDevicePoints()
        {
            var tempList = PointsView.Cast<Object>().ToList();

            for (int i = 0; i < tempList.Count; i++)
            {
                if (tempList[i] is FloatParameterPair point2)
                {
                    if (i < 50)
                    {
                        pointParameters["PM_Volume-StrapPointLevel" + (i + 1)].DisplayValue = point2.InputValue.DisplayValue;
                        pointParameters["PM_Volume-StrapPointVolume" + (i + 1)].DisplayValue = point2.OutputValue.DisplayValue;
                    }
                }
            }
        }

        /// <summary>
        /// Mode 1 shows the tank and offset parts, mode 2 shows the table and offset, and mode 0
        /// hides all three. Any other value selects the button and writes the parameter but leaves
        /// visibility as it was.
        /// </summary>
        private void SelectButtonExecute(int value)
        {
            this.Buttons.Select(value);
            this.Parameters["PM_Volume-VolCalcMethod"].DisplayValue = value.ToString();

            switch (value)
            {
                case 0:
                    TankVisibility = Visibility.Hidden;
                    TableVisibility = Visibility.Hidden;
                    OffsetVisibility = Visibility.Hidden;
                    break;

                case 1:
                    TankVisibility = Visibility.Visible;
                    TableVisibility = Visibility.Hidden;
                    OffsetVisibility = Visibility.Visible;
                    break;

                case 2:
                    TankVisibility = Visibility.Hidden;
                    TableVisibility = Visibility.Visible;
                    OffsetVisibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// New rows are configured only for Add actions and only while the object is not disposed.
        /// The item count is re-raised for every kind of change.
        /// </summary>
        private void PointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && !disposed)
            {
                if (e.NewItems.Count > 0)
                {
                    foreach (var newPoint in e.NewItems)
                    {
                        if (newPoint is FloatParameterPair point2)
                        {
                            CheckTablePoint(point2);
                        }
                    }
                }
            }

            RaisePropertyChanged("ItemsNumberString");
        }

        /// <summary>
        /// Every row takes its validation limits from slot 1's parameters, whichever slot it is
        /// stored in. It also gets the device's write protection, unit converter, device units and
        /// presentation units, so edited values convert in the same way as the device parameters.
        /// </summary>
        private void CheckTablePoint(FloatParameterPair point)
        {
            // INFO: define parameters
            var paramLevel = pointParameters["PM_Volume-StrapPointLevel1"].DeviceParameter.Validation;
            point.InputValue.DeviceParameter.Validation.Update(paramLevel);

            var paramVolume = pointParameters["PM_Volume-StrapPointVolume1"].DeviceParameter.Validation;
            point.OutputValue.DeviceParameter.Validation.Update(paramVolume);

            point.InputValue.DeviceParameter.Access.IsWriteProtected = UipTools.Device.Options.IsWriteProtected;
            point.OutputValue.DeviceParameter.Access.IsWriteProtected = UipTools.Device.Options.IsWriteProtected;

            ((ParameterViewModelBase)point.InputValue).UnitConverter = UipTools.Device.UnitConverter;
            ((ParameterViewModelBase)point.OutputValue).UnitConverter = UipTools.Device.UnitConverter;

            point.InputValue.DeviceParameter.Unit.DeviceUnit = UipTools.Device.GetParameter("LengthUnit_m");
            point.OutputValue.DeviceParameter.Unit.DeviceUnit = UipTools.Device.GetParameter("VolumeUnit_m3");
            point.InputValue.PresentationUnit = UipTools.Device.GetParameter("PresentationLengthUnit");
            point.OutputValue.PresentationUnit = UipTools.Device.GetParameter("PresentationVolumeUnit");
        }

        /// <summary>
        /// Returns at the first row with a validation flag on either value.
        /// </summary>
        private bool TableHasValidationError()
        {
            bool hasError = false;
            foreach (FloatParameterPair p in points)
            {
                if (p.InputValue.ErrorStatus.Validation.IsSet || p.OutputValue.ErrorStatus.Validation.IsSet)
                {
                    hasError = true;
                    break;
                }
            }
            return hasError;
        }

        /// <summary>
        /// A count mismatch counts as an update. For example, if the device reports 5 points and 4
        /// rows remain after a delete, this returns true. If the count does not parse, only the
        /// per-row edit flags are checked.
        /// </summary>
        private bool TableHasValuesUpdated()
        {
            bool hasUpdates = false;
            int strapPoints;
            if (int.TryParse(base.Parameters["PM_Volume-NofStrapPoints"].DisplayValue, out strapPoints))
            {
                hasUpdates = strapPoints != points.Count;
            }

            if (!hasUpdates)
            {
                foreach (FloatParameterPair p in points)
                {
                    if (p.InputValue.DisplayValueUpdated || p.OutputValue.DisplayValueUpdated)
                    {
                        hasUpdates = true;
                        break;
                    }
                }
            }
            return hasUpdates;
        }

        private void DeleteCommandExecute(object value)
        {
            // Requiring more than two rows means a delete never leaves fewer than two.
            if (points.Count > 2)
            {
                var pair = value as FloatParameterPair;

                if (pair != null)
                {
                    // NOTE: There is something being edited already
                    if (((ListCollectionView)PointsView).CurrentAddItem != null)
                    {
                        EndEditMode = !EndEditMode;
                        PointsView.MoveCurrentToLast();
                    }
                    // NOTE: We are safe to remove after that
                    else
                    {
                        // Moves the current item forward before removing the pair; the removal
                        // raises PointsCollectionChanged, which updates the item count.
                        EndEditMode = !EndEditMode;
                        PointsView.MoveCurrentToNext();
                        points.Remove(pair);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same guard as DeleteCommandExecute, so the button state matches what a delete
        /// would actually do.
        /// </summary>
        private bool DeleteCommandCanExecute(object value)
        {
            var pair = value as FloatParameterPair;
            return points.Count > 2 && pair != null;
        }

        private void AddParameter(string name)
        {
            // Page parameters default to read-write handling when they are not taken from the
            // parent.
            this.AddParameter(name, ParameterHandling.Read_Write);
        }

        /// <summary>
        /// Shares the parent's parameter object when the parent is a DevicePageBase holding a
        /// non-null entry under this name; otherwise it creates a new one with the given handling.
        /// </summary>
        private void AddParameter(string name, ParameterHandling handling)
        {
            bool result = false;
            if (this.ParentPage != null)
            {
                DevicePageBase p = this.ParentPage as DevicePageBase;
                if (p != null && p.Parameters.Parameters.ContainsKey(name))
                {
                    var param = p.Parameters.Parameters[name];
                    if (param != null)
                    {
                        this.Parameters.AddParameter(param);
                        result = true;
                    }
                }
            }

            if (!result)
            {
                this.Parameters.AddParameter(name, handling);
            }
        }

        /// <summary>
        /// A separate ListCollectionView over the same rows computes the sorted order, the rows'
        /// values are rewritten into that order by SyncCollections, and only then is PointsView
        /// itself given the same sort.
        /// </summary>
        private void AddSortForTable()
        {
            if (IsPointsViewSorted) return;

            // Synchronize Points-Collections
            var omPointsSorted = new ListCollectionView(points);
            AddSortDescriptionTo(omPointsSorted);

            SyncCollections(omPointsSorted, points);

            AddSortDescriptionTo(PointsView);
        }

        /// <summary>
        /// Builds headers such as the localized "Level" followed by the length unit's display text
        /// in square brackets.
        /// </summary>
        private void RefreshColumnHeaders()
        {
            LevelHeader = ResourceManager.FindString("STR_Level") + " [" + unitParameters["PresentationLengthUnit"].DisplayValueText + "]";
            VolumeHeader = ResourceManager.FindString("STR_Volume") + " [" + unitParameters["PresentationVolumeUnit"].DisplayValueText + "]";
        }

        #endregion Private
    }
}
