/*
 * Backs a device page that edits a scaled-variable table of up to 50 input/scaled value pairs
 * alongside the calculation method, display name, unit and input variable settings. The
 * constructor registers page parameters in the base cache and builds two extra caches: one for the
 * 50 numbered table parameter pairs and one for the unit parameters. After each refresh callback,
 * RefreshPage rebuilds the editable FloatParameterPair rows from the table cache, then
 * UpdatePoints sets the input column's units from the selected input variable. ApplyChangesSync
 * writes the row count, copies rows in view order back into the table cache and applies both
 * caches. Dispose restores the table units captured at construction.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls;

    /// <summary>
    /// Overrides DevicePageBase's refresh, apply, discard and error checks so that the table rows
    /// and the numbered table parameters are checked and handled together with the base parameter
    /// cache.
    /// </summary>
    public class LevelSetupScaledVariableViewModel : DevicePageBase
    {
        #region READONLY fields

        /// <summary>
        /// Upper bound on table rows: the constructor creates parameters numbered 1 to 50 for each
        /// column, SaveDevicePoints ignores view rows past index 49, and UpdatePoints sizes its
        /// scratch arrays to this value.
        /// </summary>
        private const int ScaledValuesMax = 50;

        /// <summary>
        /// Two-entry toggle group with values 0 and 1; SelectButtonExecute keeps its selection and
        /// the PM_ScaledVar-CalcMethod parameter in step.
        /// </summary>
        private readonly SelectableButtonsGroup buttons;
        private readonly ICommand selectButton;
        /// <summary>
        /// Enabled only when its argument is a FloatParameterPair and the table has more than two
        /// rows.
        /// </summary>
        private readonly ICommand deleteCommand;

        /// <summary>
        /// Editable table rows. Each row holds its own parameters that receive copies of device
        /// values through SetDeviceValue, so edits only reach the device when SaveDevicePoints
        /// copies them into pointParameters.
        /// </summary>
        private readonly ObservableCollection<FloatParameterPair> points;

        #endregion

        #region DYNAMIC fields

        /// <summary>
        /// Default collection view over points, used for sorting, current-item movement and the row
        /// order that SaveDevicePoints writes to the device.
        /// </summary>
        private ICollectionView pointsView;

        /// <summary>
        /// Holds ScaledTableVarValue1..50 and ScaledTableScaledValue1..50; it is refreshed, applied
        /// and discarded next to the base cache by the overrides below.
        /// </summary>
        private ParameterCache pointParameters;
        /// <summary>
        /// Device and presentation unit parameters per quantity; UpdatePoints copies one pair into
        /// DeviceScaledInputUnit and PresentationScaledInputUnit.
        /// </summary>
        private ParameterCache unitParameters;

        /// <summary>
        /// Hidden while calculation method 0 is selected, visible for method 1.
        /// </summary>
        private Visibility scaledSettingsVisibility;
        private bool isScaledVariableDisabled;

        private string variableHeader;
        private string scaledHeader;
        /// <summary>
        /// Only flipped, never set to a fixed value, so each flip raises a change notification the
        /// view can react to; true or false carries no meaning by itself.
        /// </summary>
        private bool endEditMode;

        /// <summary>
        /// Stays false until the first refresh callback; UpdatePoints and InputVariableChanged do
        /// nothing before then, so units are not rewritten before device values have been read.
        /// </summary>
        private bool isPageRefreshed;

        // Unit
        private string savedConstantUnit;
        /// <summary>
        /// Together with savedConstantUnit, a snapshot of ScaledTableVarValue1's units taken in the
        /// constructor before UpdatePoints changes them; Dispose writes this one snapshot back onto
        /// all 50 ScaledTableVarValue parameters.
        /// </summary>
        private Solmera.Dalnoren.Framework.IParameter savedDeviceUnit;

        /// <summary>
        /// Set by Dispose; checked by Dispose itself, the event handlers, UpdatePoints and
        /// ApplyChangesSync so no work is done on a disposed page.
        /// </summary>
        private bool disposed;

        #endregion

        #region CONSTRUCTION

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSetupScaledVariableViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">GARTAREX User Interface Platform</param>
        /// <param name="parentPage">Parent page</param>
        public LevelSetupScaledVariableViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Page Label
            this.Label.Reference = "STR_ScaledVariable";

            // ValidateValue parameters here and below take part in the base validation checks;
            // SwFuncActive changes drive OptionsChanged.
            this.Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.ValidateValue);

            this.Parameters.AddParameter("PM_ScaledVar-CalcMethod");

            this.Parameters.AddParameter("CM_Display-ScaledVarName");
            this.Parameters.AddParameter("CM_Display-ScaledVarUnit");

            this.Parameters.AddParameter("PM_ScaledVar-NumberOfScaledValues");
            this.Parameters.AddParameter("PM_ScaledVar-InputVariable");
            this.Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.ValidateValue);

            // Page-local status carrier: CheckTableStatus puts the table-wide read or write error
            // summary on it, and ApplyChangesCallback reads its quality state.
            this.Parameters.AddParameter("ScaledTableStatusLocal", ParameterHandling.ValidateValue);

            // Second cache on the same device; the unit parameters are read by UpdatePoints and
            // translated by Translate.
            this.unitParameters = new ParameterCache(this.UipTools.Device);

            this.unitParameters.AddParameter("DeviceScaledInputUnit", ParameterHandling.ValidateValue);
            this.unitParameters.AddParameter("PresentationScaledInputUnit", ParameterHandling.ValidateValue);
            this.unitParameters.AddParameter("LengthUnit_m", ParameterHandling.ValidateValue);
            this.unitParameters.AddParameter("PresentationLengthUnit", ParameterHandling.ValidateValue);
            this.unitParameters.AddParameter("VolumeUnit_m3", ParameterHandling.ValidateValue);
            this.unitParameters.AddParameter("PresentationVolumeUnit", ParameterHandling.ValidateValue);
            this.unitParameters.AddParameter("VelocityUnit_m/s", ParameterHandling.ValidateValue);
            this.unitParameters.AddParameter("PresentationVelocityUnit", ParameterHandling.ValidateValue);
            this.unitParameters.AddParameter("TemperatureUnit_C", ParameterHandling.ValidateValue);
            this.unitParameters.AddParameter("PresentationTemperatureUnit", ParameterHandling.ValidateValue);

            // Both name and unit feed the same handler because ScaledHeader is built from both
            // texts.
            this.Parameters["CM_Display-ScaledVarName"].PropertyChanged += new PropertyChangedEventHandler(this.ScaledHeaderChanged);
            this.Parameters["CM_Display-ScaledVarUnit"].PropertyChanged += new PropertyChangedEventHandler(this.ScaledHeaderChanged);

            // A new input variable changes the units of the input column, handled by
            // InputVariableChanged.
            this.Parameters["PM_ScaledVar-InputVariable"].PropertyChanged += new PropertyChangedEventHandler(this.InputVariableChanged);

            // Software option changes re-evaluate IsScaledVariableDisabled.
            this.Parameters["DeviceInfo-SwFuncActive"].PropertyChanged += new PropertyChangedEventHandler(this.OptionsChanged);

            // Calibration Module
            ((ParameterViewModelBase)this.Parameters["CM_Display-ScaledVarName"]).ValidateValue = DisplayValidator.ValidateValue;
            ((ParameterViewModelBase)this.Parameters["CM_Display-ScaledVarUnit"]).ValidateValue = DisplayValidator.ValidateValue;

            // Validation
            var validation = this.Parameters["PM_ScaledVar-InputVariable"].ValidationInfo as Solmera.Dalnoren.Framework.ValueWithItemsParameterValidation<uint>;
            // The selectable items are adjusted only when the input variable's validation is a
            // uint item list; otherwise they stay as the device provides them.
            if (validation != null)
            {
                // If FlexLevel
                if (this.UipTools.Device.DeviceInformation.Protocol == Solmera.Dalnoren.Framework.ProtocolType.FlexLevel)
                {
                    // Remove "% Level" for FlexLevel
                    var percentLevel = validation.Items.Find(t => t.Value == 7);
                    // Find returns null when no item has value 7, in which case nothing is
                    // removed.
                    if (percentLevel != null)
                    {
                        validation.Items.Remove(percentLevel);
                    }
                }

                // Rename "Free" to "User Defined Variable"
                var freeValue = validation.Items.Find(t => t.Value == 9);
                // The label is only replaced when the item with value 9 exists and is a
                // LocalizedEnumeratedParameterEntry.
                if (freeValue != null)
                {
                    var localized = freeValue as LocalizedEnumeratedParameterEntry;
                    if (localized != null)
                    {
                        localized.Label.Reference = "STR_UserDefinedVariable";
                    }
                }
            }

            //// Table
            this.pointParameters = new ParameterCache(this.UipTools.Device);
            // Runs 1 through 50 inclusive, creating names such as
            // PM_ScaledVar-ScaledTableVarValue1 and PM_ScaledVar-ScaledTableScaledValue50.
            for (var i = 1; i <= ScaledValuesMax; i++)
            {
                this.pointParameters.AddParameter("PM_ScaledVar-ScaledTableVarValue" + i);
                this.pointParameters.AddParameter("PM_ScaledVar-ScaledTableScaledValue" + i);
            }

            // Must run before any UpdatePoints call, because UpdatePoints overwrites these units
            // and Dispose relies on the values read here.
            this.savedConstantUnit = this.pointParameters["PM_ScaledVar-ScaledTableVarValue1"].DeviceParameter.Unit.ConstantUnit;
            this.savedDeviceUnit = this.pointParameters["PM_ScaledVar-ScaledTableVarValue1"].DeviceParameter.Unit.DeviceUnit;

            this.points = new ObservableCollection<FloatParameterPair>();
            // The view is created through UserInterfaceDispatcher so it is built on the UI thread.
            UserInterfaceDispatcher.DispatchAction(
                () => this.pointsView = CollectionViewSource.GetDefaultView(this.points));
            // Added rows get validation, write protection and a unit converter from
            // CheckTablePoint, and every change refreshes ItemsNumberString.
            this.points.CollectionChanged += new NotifyCollectionChangedEventHandler(this.PointsCollectionChanged);

            // Button values 0 and 1 are the calculation method values that SelectButtonExecute
            // writes to PM_ScaledVar-CalcMethod.
            var buttonsEntries = new List<SelectableButtonEntry>
                                  {
                                    new SelectableButtonEntry("STR_Disabled", 0, null),
                                    new SelectableButtonEntry("STR_Enabled", 1, null)
                                  };

            buttonsEntries[0].Size = new Size(32, 32);
            buttonsEntries[1].Size = new Size(32, 32);

            this.buttons = new SelectableButtonsGroup(buttonsEntries);

            // The bound command parameter is an int and is forwarded unchanged to
            // SelectButtonExecute.
            this.selectButton = new RelayCommand<int> 
                (p => 
                    {
                        this.SelectButtonExecute(p);
                    }
                );

            // Starts hidden to match button 0 until RefreshPage selects the device's calculation
            // method.
            this.scaledSettingsVisibility = Visibility.Hidden;

            // Execution and enabling both go through the two delete methods, which share the
            // more-than-two-rows rule.
            this.deleteCommand = new RelayCommand<object>(this.DeleteCommandExecute, this.DeleteCommandCanExecute);
        }

        #endregion

        #region TYPE OVERRIDE PROPERTIES

        /// <summary>
        /// Gets the page name.
        /// </summary>
        public override string Name
        {
            get
            {
                // Fixed page identifier, independent of the translated label.
                return "ScaledVariable";
            }
        }

        #endregion

        #region READONLY PROPERTIES

        /// <summary>
        /// Gets the Buttons.
        /// </summary>
        public SelectableButtonsGroup Buttons
        {
            get { return this.buttons; }
        }

        /// <summary>
        /// Gets the SelectButton.
        /// </summary>
        public ICommand SelectButton
        {
            get { return this.selectButton; }
        }

        /// <summary>
        /// Gets the DeleteCommand.
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return this.deleteCommand; }
        }

        /// <summary>
        /// Gets the ItemsNumberString.
        /// </summary>
        public string ItemsNumberString
        {
            // With five rows this returns "5 " followed by the localized STR_items text; it is
            // re-raised after collection changes, RefreshPage and Translate.
            get { return this.points.Count + " " + ResourceManager.FindString("STR_items"); }
        }

        /// <summary>
        /// Gets the PointsView.
        /// </summary>
        public ICollectionView PointsView 
        {
            // Stays null until the dispatched action in the constructor has created the view.
            get { return this.pointsView; }
        }

        #endregion

        #region DYNAMIC PROPERTIES

        /// <summary>
        /// Gets the ScaledSettingsVisibility.
        /// </summary>
        public Visibility ScaledSettingsVisibility
        {
            get
            {
                return this.scaledSettingsVisibility;
            }

            private set
            {
                this.Set("ScaledSettingsVisibility", ref this.scaledSettingsVisibility, value);
            }
        }

        /// <summary>
        /// Gets the IsScaledVariableDisabled.
        /// </summary>
        public bool IsScaledVariableDisabled
        {
            get
            {
                return this.isScaledVariableDisabled;
            }

            private set
            {
                this.Set("IsScaledVariableDisabled", ref this.isScaledVariableDisabled, value);
            }
        }

        /// <summary>
        /// Gets the VariableHeader.
        /// </summary>
        public string VariableHeader
        {
            get
            {
                return this.variableHeader;
            }

            private set
            {
                this.Set("VariableHeader", ref this.variableHeader, value);
            }
        }

        /// <summary>
        /// Gets the ScaledHeader.
        /// </summary>
        public string ScaledHeader
        {
            get
            {
                return this.scaledHeader;
            }

            private set
            {
                this.Set("ScaledHeader", ref this.scaledHeader, value);
            }
        }

        /// <summary>
        /// Gets the EndEditMode.
        /// </summary>
        public bool EndEditMode
        {
            get
            {
                return this.endEditMode;
            }

            private set
            {
                this.Set("EndEditMode", ref this.endEditMode, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether PointsView is sorted.
        /// </summary>
        public bool IsPointsViewSorted
        {
            get 
            {
                // The view counts as sorted when it has any sort description; AddSortDescriptions
                // adds two.
                return this.PointsView.SortDescriptions.Any();
            }

            set 
            {
                // Setting the current state again does nothing and raises no notification.
                if (value != this.IsPointsViewSorted)
                {
                    if (value)
                    {
                        // Sorting also reorders the row values themselves; see
                        // AddSortDescriptions.
                        this.AddSortDescriptions();
                    }
                    else
                    {
                        // Clearing only removes the sort descriptions; values already moved
                        // between rows by SyncCollections stay where they are.
                        this.PointsView.SortDescriptions.Clear();                    
                    }

                    this.RaisePropertyChanged("IsPointsViewSorted");
                }
            }
        }

        #endregion

        #region TYPE OVERRIDE METHODS

        /// <summary>
        /// Do Unload Page.
        /// </summary>
        public override void Unload()
        {
            base.Unload();

            // Flipping EndEditMode notifies the view so any row edit still open is ended when the
            // page unloads.
            this.EndEditMode = !this.EndEditMode;
        }

        /// <summary>
        /// Translates all parameter and surrounding texts on current language.
        /// </summary>
        public override void Translate()
        {
            // Unit parameters and rows are outside the base cache, so they are translated here
            // before base.Translate.
            this.unitParameters.Translate();

            this.Buttons.Translate();

            this.RaisePropertyChanged("ItemsNumberString");

            // Built as the input variable text plus the display unit of ScaledTableVarValue1 in
            // brackets, the same format UpdatePoints uses.
            this.VariableHeader = this.Parameters["PM_ScaledVar-InputVariable"].DisplayValueText + " [" + this.pointParameters["PM_ScaledVar-ScaledTableVarValue1"].DisplayUnit + "]";

            // Rows are not members of any cache and need their own translation call.
            foreach (var point in this.points)
            {
                point.InputValue.Translate();
                point.OutputValue.Translate();
            }

            base.Translate();
        }

        /// <summary>
        /// Checks if device has error on parameter of passed ParameterErrorStatus.
        /// </summary>
        /// <param name="errorStatus">Error status to check</param>
        /// <returns>True, if error</returns>
        public override bool CheckStatusError(Solmera.Dalnoren.Framework.ParameterErrorStatus errorStatus)
        {
            // Rows are checked first and the loop stops at the first row with an error; the table
            // cache result is OR-ed in, and the base cache is asked only if neither found an
            // error.
            var hasError = false;

            foreach (var tableRow in this.points)
            {
                // Error is checked if error in InputValue or OutputValue of table
                if (tableRow.InputValue.CheckStatusError(errorStatus) || tableRow.OutputValue.CheckStatusError(errorStatus))
                {
                    hasError = true;

                    break;
                }
            }

            // Error is checked if error in pointParameters
            hasError |= this.pointParameters.CheckStatusError(errorStatus);

            if (!hasError)
            {
                hasError = base.CheckStatusError(errorStatus);
            }

            return hasError;
        }

        /// <summary>
        /// Checks if device has error on parameter that is marked to be validated.
        /// </summary>
        /// <returns>True, if error</returns>
        protected override bool CheckStatusError()
        {
            // Same order as the overload above, but looks at each row's validation flag and the
            // table cache's overall status instead of a given error status.
            var hasError = false;

            foreach (var tableRow in this.points)
            {
                // Validation error is checked from InputValue or OutputValue of table
                if (tableRow.InputValue.ErrorStatus.Validation.IsSet || tableRow.OutputValue.ErrorStatus.Validation.IsSet)
                {
                    hasError = true;

                    break;
                }
            }

            // Error is checked from pointParameters
            hasError |= this.pointParameters.HasStatusError;

            if (!hasError)
            {
                hasError = base.CheckStatusError();
            }

            return hasError;
        }

        /// <summary>
        /// Unregister events, de-allocates all resources etc.
        /// </summary>
        /// <param name="disposing">Called from Dispose method explicitly</param>
        protected override void Dispose(bool disposing)
        {
            // A repeated call returns at once, so unsubscribing, unit restoring and base disposal
            // happen only once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Removing with a new delegate works because delegates to the same method on the
                // same instance compare equal.
                this.Parameters["CM_Display-ScaledVarName"].PropertyChanged -= new PropertyChangedEventHandler(this.ScaledHeaderChanged);
                this.Parameters["CM_Display-ScaledVarUnit"].PropertyChanged -= new PropertyChangedEventHandler(this.ScaledHeaderChanged);

                this.Parameters["PM_ScaledVar-InputVariable"].PropertyChanged -= new PropertyChangedEventHandler(this.InputVariableChanged);

                this.Parameters["DeviceInfo-SwFuncActive"].PropertyChanged -= new PropertyChangedEventHandler(this.OptionsChanged);

                this.points.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.PointsCollectionChanged);

                // Puts back the units captured in the constructor on all 50 input-column
                // parameters, undoing UpdatePoints.
                for (var i = 1; i <= ScaledValuesMax; i++)
                {
                    this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = this.savedConstantUnit;
                    this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.DeviceUnit = this.savedDeviceUnit;
                }

                // Disposed only after its units have been restored, because the loop above still
                // reads from it.
                this.pointParameters.Dispose();

                // Each row owns its parameters and is disposed before the collection is emptied.
                foreach (FloatParameterPair point in this.points)
                {
                    point.Dispose();
                }

                // The collection is bound to the view, so it is cleared on the UI thread.
                UserInterfaceDispatcher.DispatchAction(() => this.points.Clear());
            }

            // Set even when disposing is false, so a later call still returns early.
            this.disposed = true;
        
            base.Dispose(disposing);
        }

        /// <summary>
        /// Refresh the values and requests the callback.
        /// </summary>
        /// <param name="operationCallback">Callback event to be requested.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // The table cache is refreshed before the base operation, so its values are current
            // when the refresh callback rebuilds the rows.
            this.pointParameters.Refresh();

            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Forces refresh values and request the callback.
        /// </summary>
        /// <param name="operationCallback">Callback event to be requested.</param>
        protected override void ForceRefreshValuesSync(Action operationCallback)
        {
            this.pointParameters.ForceRefresh();

            base.ForceRefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Called when RefreshValues communication operation has completed.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Must be set before RefreshPage, because the UpdatePoints call inside RefreshPage
            // does nothing while the flag is false.
            this.isPageRefreshed = true;

            this.RefreshPage();
            // Read errors are counted after the rows have been rebuilt from the refreshed values.
            this.CheckTableStatus(Solmera.Dalnoren.Framework.ParameterErrorStatus.ReadStatus);

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Called when ForceRefreshValues communication operation has completed.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.isPageRefreshed = true;

            this.RefreshPage();
            this.CheckTableStatus(Solmera.Dalnoren.Framework.ParameterErrorStatus.ReadStatus);

            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Apply the changes and request the callback.
        /// </summary>
        /// <param name="operationCallback">Callback event to be requested.</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // "Number of points" should be updated based on the number of points in the table
            this.Parameters["PM_ScaledVar-NumberOfScaledValues"].DisplayValue = this.points.Count.ToString();

            // The count was set from the row count first, for example "7" for seven rows; the base
            // cache is applied before the table values are copied into pointParameters and
            // applied.
            this.Parameters.ApplyChanges(false);

            this.SaveDevicePoints();

            this.pointParameters.ApplyChanges(false);

            // This override unlocks communication itself before calling the callback.
            this.UnlockCommunication();

            // If the page was disposed during the apply, the callback is not called.
            if (!this.disposed)
            {
                if (operationCallback != null)
                {
                    operationCallback();
                }
            }
        }

        /// <summary>
        /// Called when ApplyChanges communication operation has completed.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            // Write errors are counted right after the apply; the rows are rebuilt only when that
            // count produced no error state.
            this.CheckTableStatus(Solmera.Dalnoren.Framework.ParameterErrorStatus.WriteStatus);

            // Automatic refresh if key parameters were successfully saved
            if (this.Parameters["ScaledTableStatusLocal"].ErrorStatus.Quality.State == ErrorDetailsQualityState.None)
            {
                // Rebuilding replaces the edited rows with new rows filled from the just-written
                // device values, and the write status is then counted again.
                this.RefreshPage();
                this.CheckTableStatus(Solmera.Dalnoren.Framework.ParameterErrorStatus.WriteStatus);
            }

            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Discard the changes.
        /// </summary>
        protected override void DiscardChangesSync()
        {
            // Table cache, then base cache, are discarded before the rows are rebuilt, so the new
            // rows show the restored values.
            this.pointParameters.DiscardChanges();

            base.DiscardChangesSync();

            this.RefreshPage();
        }

        /// <summary>
        /// Checks if device has validation error on parameter.
        /// </summary>
        /// <returns>True, if error</returns>
        protected override bool CheckValidationError()
        {
            // Row validation flags are checked first; the base check runs only when no row has
            // one.
            var hasError = this.TableHasValidationError();

            if (!hasError)
            {
                hasError = base.CheckValidationError();
            }

            return hasError;
        }

        /// <summary>
        /// Checks if parameters have potentially updated values on display.
        /// </summary>
        /// <returns>True, if parameters have potentially updated values</returns>
        protected override bool CheckValuesUpdated()
        {
            // Uses the same table check as CheckUnsavedChanges, so a changed row count or edited
            // row counts as both updated and unsaved.
            var hasUpdates = this.TableHasValuesUpdated();
 
            if (!hasUpdates)
            {
                hasUpdates = base.CheckValuesUpdated();
            }

            return hasUpdates;
        }

        /// <summary>
        /// Checks if page has changes that haven't been applied to the device.
        /// </summary>
        /// <returns>True, if page has unsaved changes</returns>
        protected override bool CheckUnsavedChanges()
        {
            var hasUnsavedChanged = this.TableHasValuesUpdated();

            if (!hasUnsavedChanged)
            {
                hasUnsavedChanged = base.CheckUnsavedChanges();
            }

            return hasUnsavedChanged;
        }

        #endregion

        #region PRIVATE STATIC METHODS

        /// <summary>
        /// Syncs the collections to text version of sourceCollection to destCollection.
        /// </summary>
        /// <param name="sourceCollection">Converts collection</param>
        /// <param name="destCollection">Destination collection</param>
        private static void SyncCollections(ICollectionView sourceCollection, IList<FloatParameterPair> destCollection)
        {
            // All display values are copied in source order before any row is written, because the
            // source view sorts the same rows that are being written. Example: inputs 5 and 2 sort
            // to 2 then 5; row 0 then gets the pair of 2 and row 1 the pair of 5. The destination
            // needs at least as many rows as the source.
            var tempList = sourceCollection.Cast<FloatParameterPair>().Select(s => Tuple.Create(s.InputValue.DisplayValue, s.OutputValue.DisplayValue)).ToList();
            for (var i = 0; i < tempList.Count; i++)
            {
                var tuple = tempList[i];
                var values = destCollection[i];
                // Rows that already hold the right pair are not written again.
                if (tuple.Item1 != values.InputValue.DisplayValue || tuple.Item2 != values.OutputValue.DisplayValue)
                {
                    values.InputValue.DisplayValue = tuple.Item1;
                    values.OutputValue.DisplayValue = tuple.Item2;
                }
            }
        }

        /// <summary>
        /// Adds sort descriptions to collection.
        /// </summary>
        /// <param name="collection">Destination collection</param>
        private static void AddSortDescriptionTo(ICollectionView collection)
        {
            // Rows sort by validated display value, and rows with equal display values by their
            // device value.
            collection.SortDescriptions.Add(new SortDescription("InputValue.ValidatedDisplayValue", ListSortDirection.Ascending));
            collection.SortDescriptions.Add(new SortDescription("InputValue.DeviceValue", ListSortDirection.Ascending));
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Rebuilds the whole page from the device values: unit parameters, calculation method,
        /// software options, table rows and their units. It runs on the UI thread, marshalling
        /// itself there synchronously when called from another thread.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "Will be cleaned up when constant UOM units are fixed.")]
        private void RefreshPage()
        {
            // Without an application dispatcher there is no UI thread to update, so nothing
            // happens.
            if (Application.Current.Dispatcher == null)
            {
                return;
            }

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // Invoke blocks until the UI-thread call of this same method has finished.
                Application.Current.Dispatcher.Invoke(new Action(this.RefreshPage));

                return;
            }

            // Presentation units are read again before UpdatePoints copies one of them into
            // PresentationScaledInputUnit.
            this.unitParameters["PresentationLengthUnit"].RefreshValue();
            this.unitParameters["PresentationVolumeUnit"].RefreshValue();
            this.unitParameters["PresentationVelocityUnit"].RefreshValue();
            this.unitParameters["PresentationTemperatureUnit"].RefreshValue();

            // "1" selects button 1; "0" and every other value, including empty text, select button
            // 0. SelectButtonExecute also writes the value back, so an unknown method becomes "0".
            switch (this.Parameters["PM_ScaledVar-CalcMethod"].DisplayValue)
            {
                case "0":
                    this.SelectButtonExecute(0);
                    break;
                case "1":
                    this.SelectButtonExecute(1);
                    break;
                default: 
                    this.SelectButtonExecute(0);
                    break;
            }

            this.UpdateSoftwareOptions();

            // If the count text does not parse, digits stays 0 and the table is left empty.
            int digits;
            int.TryParse(this.Parameters["PM_ScaledVar-NumberOfScaledValues"].DisplayValue, out digits);

            // Old rows are disposed before clearing because each owns parameters.
            if (this.points.Count > 0)
            {
                foreach (FloatParameterPair point in this.points)
                {
                    point.Dispose();
                }

                this.points.Clear();
            }

            // Sorting is switched off so the rebuilt rows appear in device order, point 1 first.
            this.IsPointsViewSorted = false;

            // Row i takes the device values of VarValue i and ScaledValue i; a null device value
            // leaves that side of the row at its default.
            for (var i = 1; i <= digits; i++)
            {
                var value = new FloatParameterPair();

                if (this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Value.DeviceValue != null)
                {
                    value.InputValue.DeviceParameter.Value.SetDeviceValue(this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Value.DeviceValue);
                }

                if (this.pointParameters["PM_ScaledVar-ScaledTableScaledValue" + i].DeviceParameter.Value.DeviceValue != null)
                {
                    value.OutputValue.DeviceParameter.Value.SetDeviceValue(this.pointParameters["PM_ScaledVar-ScaledTableScaledValue" + i].DeviceParameter.Value.DeviceValue);                
                }

                // Validation, write protection and unit converter are set before the row enters
                // the collection and the view.
                this.CheckTablePoint(value);

                this.points.Add(value);
            }

            // keepCurrentValues is false here, so the freshly read device values are kept and only
            // the units change.
            this.UpdatePoints(false);

            this.RaisePropertyChanged("ItemsNumberString");
        }

        /// <summary>
        /// Counts parameters whose error status equals the given one across all 50 pairs plus the
        /// count parameter, regardless of how many rows are in use. For example, two failing input
        /// values and a failing count give 3, which is formatted into the localized text; zero
        /// clears the status.
        /// </summary>
        private void CheckTableStatus(Solmera.Dalnoren.Framework.ParameterErrorStatus errorStatus)
        {
            var errors = 0;

            for (var i = 1; i <= ScaledValuesMax; i++)
            {
                if (this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Value.ErrorStatus == errorStatus)
                {
                    errors++;
                }

                if (this.pointParameters["PM_ScaledVar-ScaledTableScaledValue" + i].DeviceParameter.Value.ErrorStatus == errorStatus)
                {
                    errors++;
                }
            }

            if (this.Parameters["PM_ScaledVar-NumberOfScaledValues"].DeviceParameter.Value.ErrorStatus == errorStatus)
            {
                errors++;
            }

            var primaryHeader = string.Empty;
            var primaryText = string.Empty;

            if (errors > 0)
            {
                // Only read and write statuses have texts; any other status with errors sets the
                // Error state with empty header and text.
                if (errorStatus == Solmera.Dalnoren.Framework.ParameterErrorStatus.ReadStatus)
                {
                    primaryHeader = ResourceManager.FindString("STR_ValidationStatusTableReadErrorHeader");
                    primaryText = string.Format(ResourceManager.FindString("STR_ValidationStatusTableReadErrorText"), errors);
                }
                else if (errorStatus == Solmera.Dalnoren.Framework.ParameterErrorStatus.WriteStatus)
                {
                    primaryHeader = ResourceManager.FindString("STR_ValidationStatusTableWriteErrorHeader");
                    primaryText = string.Format(ResourceManager.FindString("STR_ValidationStatusTableWriteErrorText"), errors);
                }

                this.Parameters["ScaledTableStatusLocal"].ErrorStatus.Quality.SetPrimaryInfo(primaryHeader, primaryText, ErrorDetailsQualityState.Error);
            }
            else
            {
                this.Parameters["ScaledTableStatusLocal"].ErrorStatus.Quality.ClearPrimaryInfo();
            }

            // The status parameter follows the device's write protection like the rows do.
            this.Parameters["ScaledTableStatusLocal"].DeviceParameter.Access.IsWriteProtected = this.UipTools.Device.Options.IsWriteProtected;
        }

        /// <summary>
        /// Rows are taken in view order, so a sorted view writes sorted values: view row i goes to
        /// parameters numbered i + 1. Parameters past the row count keep whatever they held; the
        /// count written in ApplyChangesSync limits what the device uses.
        /// </summary>
        private void SaveDevicePoints()
        {
            var points = this.PointsView.Cast<object>().ToList();

            for (var i = 0; i < points.Count; i++)
            {
                var point = points[i] as FloatParameterPair;

                // Rows past the 50th have no parameters to go to and are skipped.
                if ((point != null) && (i < ScaledValuesMax))
                {
                    this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + (i + 1)].DisplayValue = point.InputValue.DisplayValue;
                    this.pointParameters["PM_ScaledVar-ScaledTableScaledValue" + (i + 1)].DisplayValue = point.OutputValue.DisplayValue;
                }
            }
        }

        /// <summary>
        /// Used both by the buttons and by RefreshPage, so the button selection, the CalcMethod
        /// parameter and the visibility always change together.
        /// </summary>
        private void SelectButtonExecute(int value)
        {
            this.buttons.Select(value);

            this.Parameters["PM_ScaledVar-CalcMethod"].DisplayValue = value.ToString();
            
            // Values other than 0 and 1 leave the visibility as it was.
            switch (value)
            {
                case 0:
                    this.ScaledSettingsVisibility = Visibility.Hidden;
                    break;
                case 1:
                    this.ScaledSettingsVisibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Event handler to change scaled header as required
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Maintained for backward compatibility. To be refactored.")]
        private void ScaledHeaderChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the shown text rebuilds the header, for example "<name> [<unit>]".
            if (!this.disposed && (e.PropertyName == "DisplayValueText"))
            {
                this.ScaledHeader = this.Parameters["CM_Display-ScaledVarName"].DisplayValueText + " [" + this.Parameters["CM_Display-ScaledVarUnit"].DisplayValueText + "]";
            }
        }

        /// <summary>
        /// Event handler to change variable header as required
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Maintained for backward compatibility. To be refactored.")]
        private void InputVariableChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.disposed && (e.PropertyName == "DisplayValueText"))
            {
                // Check if a disabled value has been selected
                var value = sender as IParameterViewModel;

                if (value != null)
                {
                    // The changed parameter and the device options are passed to
                    // PaidParameterHelper.CheckVariableAssignment.
                    PaidParameterHelper.CheckVariableAssignment(value, (R5408DeviceOptions)this.UipTools.Device.Options);
                }

                // Before the first refresh the table has not been built; afterwards, values
                // already typed into the table are kept while the units change.
                if (this.isPageRefreshed)
                {
                    this.UpdatePoints(true);
                }
            }
        }

        /// <summary>
        /// Re-targets the input column's units to the selected input variable. It saves the current
        /// display texts, clears constant units, picks device and presentation units, fills the
        /// scaled input unit pair or sets a constant unit, then optionally writes the saved texts
        /// back and rebuilds VariableHeader.
        /// </summary>
        private void UpdatePoints(bool keepCurrentValues)
        {
            if (!this.disposed && this.isPageRefreshed)
            {
                var oldInputDisplay = new string[ScaledValuesMax];
                var oldOutputDisplay = new string[ScaledValuesMax];

                // Original constant units are disabled
                for (var i = 1; i <= ScaledValuesMax; i++)
                {
                    // Each display text is saved before its unit changes, because the text is
                    // shown in the current unit.
                    oldInputDisplay[i - 1] = this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DisplayValue;
                    this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = string.Empty;
                }

                if (this.points.Count > 0)
                {
                    for (var i = 0; i < this.points.Count; i++)
                    {
                        // Saves each row's input display text by row index for the restore below.
                        oldOutputDisplay[i] = this.points[i].InputValue.DisplayValue;
                        this.points[i].InputValue.DeviceParameter.Unit.ConstantUnit = string.Empty;
                    }
                }

                // First switch: "0", "1", "2", "4" and "10" convert through the scaled input unit
                // pair; all other values remove device and presentation units.
                switch (this.Parameters["PM_ScaledVar-InputVariable"].DisplayValue)
                {
                    case "0":
                    case "1":
                    case "2":
                    case "4":
                    case "10":
                        // Units taken from the scaled input unit parameters
                        for (var i = 1; i <= ScaledValuesMax; i++)
                        {
                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.DeviceUnit = this.unitParameters["DeviceScaledInputUnit"].DeviceParameter;
                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].PresentationUnit = this.unitParameters["PresentationScaledInputUnit"].DeviceParameter;
                        }

                        if (this.points.Count > 0)
                        {
                            for (var i = 0; i < this.points.Count; i++)
                            {
                                this.points[i].InputValue.DeviceParameter.Unit.DeviceUnit = this.unitParameters["DeviceScaledInputUnit"].DeviceParameter;
                                this.points[i].InputValue.PresentationUnit = this.unitParameters["PresentationScaledInputUnit"].DeviceParameter;
                            }
                        }

                        break;
                    default:
                        for (var i = 1; i <= ScaledValuesMax; i++)
                        {
                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.DeviceUnit = null;
                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].PresentationUnit = null;
                        }

                        if (this.points.Count > 0)
                        {
                            for (var i = 0; i < this.points.Count; i++)
                            {
                                this.points[i].InputValue.DeviceParameter.Unit.DeviceUnit = null;
                                this.points[i].InputValue.PresentationUnit = null;
                            }
                        }

                        break;
                }

                // Second switch: the unit cases copy a device and presentation unit pair into the
                // scaled input unit parameters, for example "2" copies the velocity pair; the
                // other cases set a fixed constant unit text.
                switch (this.Parameters["PM_ScaledVar-InputVariable"].DisplayValue)
                {
                    case "0":
                    case "1":
                        this.unitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.unitParameters["PresentationLengthUnit"].DeviceParameter.Value.DeviceValue);
                        this.unitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.unitParameters["LengthUnit_m"].DeviceParameter.Value.DeviceValue);
                        break;
                    case "2":
                        this.unitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.unitParameters["PresentationVelocityUnit"].DeviceParameter.Value.DeviceValue);
                        this.unitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.unitParameters["VelocityUnit_m/s"].DeviceParameter.Value.DeviceValue);
                        break;
                    case "3":
                        // mV
                        for (var i = 1; i <= ScaledValuesMax; i++)
                        {
                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                        }

                        if (this.points.Count > 0)
                        {
                            for (var i = 0; i < this.points.Count; i++)
                            {
                                this.points[i].InputValue.DeviceParameter.Unit.ConstantUnit = ResourceManager.FindString("STR_mV");
                            }
                        }
                        break;
                    case "4":
                        this.unitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.unitParameters["PresentationVolumeUnit"].DeviceParameter.Value.DeviceValue);
                        this.unitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.unitParameters["VolumeUnit_m3"].DeviceParameter.Value.DeviceValue);
                        break;
                    case "5":
                        // no unit
                        for (var i = 1; i <= ScaledValuesMax; i++)
                        {
                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = string.Empty;
                        }

                        if (this.points.Count > 0)
                        {
                            for (var i = 0; i < this.points.Count; i++)
                            {
                                this.points[i].InputValue.DeviceParameter.Unit.ConstantUnit = string.Empty;
                            }
                        }

                        break;
                    case "7":
                        // % 
                        for (var i = 1; i <= ScaledValuesMax; i++)
                        {
                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = "%";
                        }

                        if (this.points.Count > 0)
                        {
                            for (var i = 0; i < this.points.Count; i++)
                            {
                                this.points[i].InputValue.DeviceParameter.Unit.ConstantUnit = "%";
                            }
                        }										
                        break;
                    case "8":
                        // % 
                        for (var i = 1; i <= ScaledValuesMax; i++)
                        {
                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = "%";
                        }

                        if (this.points.Count > 0)
                        {
                            for (var i = 0; i < this.points.Count; i++)
                            {
                                this.points[i].InputValue.DeviceParameter.Unit.ConstantUnit = "%";
                            }
                        }
                        break;
                    case "9":
                        for (var i = 1; i <= ScaledValuesMax; i++)
                        {
                            // For "9" the device unit comes from CM_Display-UserVarUnit, replacing
                            // the null set by the first switch, with no presentation unit.
                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].PresentationUnit = null;
                        }

                        if (this.points.Count > 0)
                        {
                            for (var i = 0; i < this.points.Count; i++)
                            {
                                this.points[i].InputValue.DeviceParameter.Unit.DeviceUnit = this.Parameters["CM_Display-UserVarUnit"].DeviceParameter;
                                this.points[i].InputValue.PresentationUnit = null;
                            }
                        }
                        break;
                    case "10":
                        this.unitParameters["PresentationScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.unitParameters["PresentationTemperatureUnit"].DeviceParameter.Value.DeviceValue);
                        this.unitParameters["DeviceScaledInputUnit"].DeviceParameter.Value.SetDeviceValue(this.unitParameters["TemperatureUnit_C"].DeviceParameter.Value.DeviceValue);
                        break;
                    case "11":
                        // no unit
                        for (var i = 1; i <= ScaledValuesMax; i++)
                        {
                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = string.Empty;
                        }

                        if (this.points.Count > 0)
                        {
                            for (var i = 0; i < this.points.Count; i++)
                            {
                                this.points[i].InputValue.DeviceParameter.Unit.ConstantUnit = string.Empty;
                            }
                        }

                        break;
                    default:
                        for (var i = 1; i <= ScaledValuesMax; i++)
                        {
                            // Any value not listed gets the constant text "UOM".
                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DeviceParameter.Unit.ConstantUnit = "UOM";
                        }

                        if (this.points.Count > 0)
                        {
                            for (var i = 0; i < this.points.Count; i++)
                            {
                                this.points[i].InputValue.DeviceParameter.Unit.ConstantUnit = "UOM";
                            }
                        }																
                        break;
                }

                if (keepCurrentValues)
                {
                    for (var i = 1; i <= ScaledValuesMax; i++)
                    {
                        // Placeholder text "..." is not written back.
                        if (oldInputDisplay[i - 1] != "...")
                        {
                            var oldDisplay = oldInputDisplay[i - 1];
                            float number;
                            // Parsed with the current culture; numeric text is reformatted with
                            // the parameter's new display mask, for example "3.5" with mask "0.00"
                            // becomes "3.50". Non-numeric text is written back unchanged.
                            if (float.TryParse(oldDisplay, out number))
                            {
                                var currentMask = this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DisplayMask;
                                oldDisplay = string.Format(CultureInfo.CurrentCulture, "{0:" + currentMask + "}", number);
                            }

                            this.pointParameters["PM_ScaledVar-ScaledTableVarValue" + i].DisplayValue = oldDisplay;
                        }
                    }

                    if (this.points.Count > 0)
                    {
                        for (var i = 0; i < this.points.Count; i++)
                        {
                            if (oldOutputDisplay[i] != "...")
                            {
                                // Row texts are written back as saved, without reformatting.
                                this.points[i].InputValue.DisplayValue = oldOutputDisplay[i];
                            }
                        }
                    }
                }

                // Rebuilt after the units change so the bracketed unit is the new one.
                this.VariableHeader = this.Parameters["PM_ScaledVar-InputVariable"].DisplayValueText + " [" + this.pointParameters["PM_ScaledVar-ScaledTableVarValue1"].DisplayUnit + "]";
            }
        }

        private void OptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only value changes of DeviceInfo-SwFuncActive re-read the options.
            if (!this.disposed && (e.PropertyName == "DisplayValue"))
            {
                this.UpdateSoftwareOptions();
            }
        }

        private void UpdateSoftwareOptions()
        {
            // The page flag is the inverse of the device's scaled-variable option.
            this.IsScaledVariableDisabled = !((R5408DeviceOptions)this.UipTools.Device.Options).IsOptionScaledVariableEnabled;
        }

        private void PointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are configured; removals and resets just update the item count below.
            if ((e.Action == NotifyCollectionChangedAction.Add) && !this.disposed && (e.NewItems.Count > 0))
            {
                foreach (var value in e.NewItems)
                {
                    var point = value as FloatParameterPair;
                    if (point != null)
                    {
                        this.CheckTablePoint(point);
                    }
                }
            }

            this.RaisePropertyChanged("ItemsNumberString");
        }

        /// <summary>
        /// Every row gets the validation of parameter 1 of its column, whatever its position, plus
        /// the device's write protection and the device unit converter.
        /// </summary>
        private void CheckTablePoint(FloatParameterPair point)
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
        /// Stops at the first row whose input or output has its validation flag set; an empty table
        /// has no error.
        /// </summary>
        private bool TableHasValidationError()
        {
            var hasError = false;

            foreach (var tableRow in this.points)
            {
                if (tableRow.InputValue.ErrorStatus.Validation.IsSet || tableRow.OutputValue.ErrorStatus.Validation.IsSet)
                {
                    hasError = true;

                    break;
                }
            }

            return hasError;           
        }

        /// <summary>
        /// A differing count counts as an update, for example six rows against a stored count of 5
        /// after adding a row. If the count does not parse, only the per-row updated flags are
        /// checked.
        /// </summary>
        private bool TableHasValuesUpdated()
        {
            var hasUpdates = false;

            int digits;
            if (int.TryParse(this.Parameters["PM_ScaledVar-NumberOfScaledValues"].DisplayValue, out digits))
            {
                hasUpdates = (digits != this.points.Count);
            }

            if (!hasUpdates)
            {
                foreach (var tableRow in this.points)
                {
                    if (tableRow.InputValue.DisplayValueUpdated || tableRow.OutputValue.DisplayValueUpdated)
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
            var point = value as FloatParameterPair;

            // At least two rows always remain; with two or fewer, or a non-row argument, nothing
            // happens.
            if ((this.points.Count > 2) && (point != null))
            {
                // While a new row is still being added, the edit is ended and the current item
                // moved to the last row, without deleting anything.
                if (((ListCollectionView)this.pointsView).CurrentAddItem != null)
                {
                    this.EndEditMode = !this.EndEditMode;

                    this.pointsView.MoveCurrentToLast();

                    return;
                }

                this.EndEditMode = !this.EndEditMode;

                // The current item moves to the next row before the given row is removed.
                this.pointsView.MoveCurrentToNext();

                this.points.Remove(point);
            }
        }

        private bool DeleteCommandCanExecute(object value)
        {
            var point = value as FloatParameterPair;

            return point != null && (this.points.Count > 2);
        }

        /// <summary>
        /// Sorts by building a separate view over the same rows, copying values into the rows in
        /// sorted order with SyncCollections, then adding the same sort descriptions to the bound
        /// view. Because the rows themselves now hold sorted values, the order survives clearing
        /// the sort.
        /// </summary>
        private void AddSortDescriptions()
        {
            if (!this.IsPointsViewSorted)
            {
                var sortedView = new ListCollectionView(this.points);
                AddSortDescriptionTo(sortedView);

                SyncCollections(sortedView, this.points);

                AddSortDescriptionTo(this.PointsView);
            }       
        }

        #endregion
    }
}
