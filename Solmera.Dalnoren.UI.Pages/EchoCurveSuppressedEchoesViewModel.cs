/*
 * Presents a fixed table of up to ten suppressed echoes, each a distance and width parameter pair,
 * for one device page. RowsList holds every row the builder created, and EchoesList is the subset
 * on screen. EchoesList is rebuilt from device values after each read or successful write, and the
 * add and delete commands edit it in between, using each row's IsAdded flag as the shared marker.
 * Column headers carry the presentation length unit and are rebuilt on translate, refresh and unit
 * changes. CheckTableStatus needs every table slot and the status parameter to be set before any
 * refresh, translate or apply callback runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    ///     EchoCurveSuppressedEchoes page class.
    /// </summary>
    public class EchoCurveSuppressedEchoesViewModel : DevicePageBase
    {
        #region Constructors.

        /// <summary>
        ///     Initializes a new instance of the EchoCurveSuppressedEchoesViewModel class.
        /// </summary>
        /// <param name="uipTools">Convenience class that combines the most common tools to access device, framework and settings.</param>
        /// <param name="parentPage">Reference to parent page (to notify of dirty flag) - only used for pages in process data tabs.</param>
        public EchoCurveSuppressedEchoesViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_SuppressedEchoes";

            // Each command's CanExecute checks the same limits its Execute method does, so buttons
            // disable at ten listed rows or with no selection.
            AddEchoCommand = new RelayCommand<string>(AddEchoCommandExecute, AddEchoCommandCanExecute);
            DeleteEchoCommand = new RelayCommand<string>(DeleteEchoCommandExecute, DeleteEchoCommandCanExecute);

            // Minus one means no row is selected, which keeps the delete command disabled until
            // the view sets an index.
            SelectedRowIndex = -1;

            this.unitParameters = new ParameterCache(UipTools.Device);
            // This cache is separate from the page's own parameters; its change handler, attached
            // next, must be detached in Dispose before the cache is disposed.
            this.unitParameters.AddParameter("PresentationLengthUnit", ParameterHandling.DeviceValues);

            ((INotifyPropertyChanged)this.unitParameters["PresentationLengthUnit"]).PropertyChanged += this.PresentationUnitsChanged;
        }

        /// <summary>
        /// Sizes both parameter arrays and caps EchoesList; CheckTableStatus walks all slots, so
        /// every index up to this count must be filled.
        /// </summary>
        private const int TableRows = 10;

        #endregion

        #region Fields.

        private readonly ParameterCache unitParameters;

        private string distanceHeader;
        private string widthHeader;
        /// <summary>
        /// Stays false until the first device refresh, so unit changes raised during setup do not
        /// rebuild headers early.
        /// </summary>
        private bool isPageRefreshed;
        private bool disposed;

        #endregion

        #region Properties.

        /// <summary>
        /// Both lists are plain auto-properties, so every rebuild assigns a new list and then calls
        /// RaisePropertyChanged by hand for the view to update.
        /// </summary>
        public List<EchoRowData> EchoesList { get; set; } = new List<EchoRowData>();
        public List<EchoRowData> RowsList { get; set; } = new List<EchoRowData>();
        /// <summary>
        /// Backed by fixed-length arrays, so slots can be assigned by index but Add or Remove would
        /// throw.
        /// </summary>
        internal IList<IParameterViewModel> DistanceParameters { get; } = new IParameterViewModel[TableRows];
        internal IList<IParameterViewModel> WidthParameters { get; } = new IParameterViewModel[TableRows];
        /// <summary>
        /// Register names that UpdateEchoesList re-reads from the device after rebuilding the
        /// visible list.
        /// </summary>
        internal List<string> SuppressedEchoRegisters { get; } = new List<string>();
        public string DistanceHeader { get => this.distanceHeader; private set => Set(nameof(this.DistanceHeader), ref this.distanceHeader, value); }
        public string WidthHeader { get => this.widthHeader; private set => Set(nameof(this.WidthHeader), ref this.widthHeader, value); }
        public override string Name => "EchoCurveSuppressedEchoes";
        public IParameterViewModel SuppressedEchoesTableStatusParameter { get; internal set; }
        public ICommand AddEchoCommand { get; }
        public ICommand DeleteEchoCommand { get; }
        /// <summary>
        /// Indexes EchoesList, not RowsList, so it shifts whenever the visible list is rebuilt.
        /// </summary>
        public int SelectedRowIndex { get; set; }

        #endregion

        #region Methods.

        /// <summary>
        /// Translates resources.
        /// </summary>
        public override void Translate()
        {
            // The unit text is refreshed before base translation so the rebuilt headers use the
            // current unit display text.
            this.unitParameters.Translate();
            this.RefreshPage();

            base.Translate();

            this.CheckTableStatus(ParameterErrorStatus.Write);
        }

        #endregion

        #region Protected methods.

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> if discarding managed resources; otherwise, <c>false</c>.</param>
        protected override void Dispose(bool disposing)
        {
            // Guards against a second call detaching the handler and disposing the cache twice.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                ((INotifyPropertyChanged)this.unitParameters["PresentationLengthUnit"]).PropertyChanged -= this.PresentationUnitsChanged;

                this.unitParameters.Dispose();
            }

            disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        ///     Call back invoked after a refresh of values in the page.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Set before refreshing so later unit changes are allowed to rebuild the headers.
            this.isPageRefreshed = true;

            this.RefreshPage();
            UpdateEchoesList();

            // Read errors are counted here, while Translate and ApplyChangesCallback count write
            // errors.
            this.CheckTableStatus(ParameterErrorStatus.Read);
        }

        /// <summary>
        /// Call back invoked after a forced refresh of values in the page.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.isPageRefreshed = true;

            this.RefreshPage();
            UpdateEchoesList();

            this.CheckTableStatus(ParameterErrorStatus.Read);
        }

        /// <summary>
        /// Executes the apply changes command, showing the progress dialog while the settings are applied to the device.
        /// </summary>
        /// <param name="str">String value to be converted to specific data type to be consumed by the callback.</param>
        protected override void ApplyChangesCommandExecute(string str)
        {
            // Shown before the base apply starts; ApplyChangesCallback hides it on every path.
            this.UipTools.Dialog.Progress.Show();

            base.ApplyChangesCommandExecute(str);
        }

        /// <summary>
        ///     Call back invoked after settings have been applied to the device.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            // Write errors are checked first; the list is reloaded only when that check left the
            // status quality without an error state.
            this.CheckTableStatus(ParameterErrorStatus.Write);

            if (this.SuppressedEchoesTableStatusParameter.ErrorStatus.Quality.State == ErrorDetailsQualityState.None)
            {
                this.RefreshPage();

                UpdateEchoesList();

                this.CheckTableStatus(ParameterErrorStatus.Write);
            }

            // Hidden whether or not the write succeeded.
            this.UipTools.Dialog.Progress.Hide();

            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Rebuilds EchoesList in RowsList order from rows whose device distance is at least 0.001
        /// in magnitude. Every row's IsAdded is reset first and set again only when kept, so rows
        /// cleared on the device drop out. For example, a distance of 0.0005 counts as an empty
        /// slot, while -2.5 is kept. The cast unboxes DeviceValue as a float, so a boxed value of
        /// another type throws.
        /// </summary>
        private void UpdateEchoesList()
        {
            List<EchoRowData> tempList = new List<EchoRowData>();

            for (int i = 0; i < this.RowsList.Count; i++)
            {
                if (this.RowsList[i] != null)
                {
                    this.RowsList[i].IsAdded = false;
                }

                if (this.RowsList[i] != null && this.RowsList[i].Distance?.DeviceParameter != null && this.RowsList[i].Distance.DeviceParameter.Value.DeviceValue != null)
                {
                    double distance = (float)this.RowsList[i].Distance.DeviceParameter.Value.DeviceValue;

                    if (Math.Abs(distance) >= 0.001)
                    {
                        tempList.Add(this.RowsList[i]);

                        this.RowsList[i].IsAdded = true;
                    }
                }
            }

            EchoesList = tempList;

            this.RaisePropertyChanged(nameof(this.EchoesList));

            // Starts a high-priority read of the registers and blocks the calling thread on the
            // wait handle until it completes.
            IAsyncResult result = UipTools.Device.BeginReadParameters(this.SuppressedEchoRegisters, QueuePriority.High, null, null);
            result.AsyncWaitHandle.WaitOne();
        }
        /// <summary>
        /// Keeps rows already marked as added and adds the first unmarked row that has a device
        /// value. That row is given a distance of zero and a default width, and the result is
        /// sorted by Number. For example, with rows 1 and 3 listed, row 2 is taken and the list
        /// becomes 1, 2, 3. If no row is free, the list is rebuilt with its current members only.
        /// </summary>
        private void AddEchoCommandExecute(string str)
        {
            if (this.EchoesList.Count < TableRows)
            {
                List<EchoRowData> tempList = new List<EchoRowData>();
                EchoRowData echoSuppressed = null;

                for (int i = 0; i < this.RowsList.Count; i++)
                {
                    if (this.RowsList[i] != null && this.RowsList[i].Distance?.DeviceParameter != null && this.RowsList[i].Distance.DeviceParameter.Value.DeviceValue != null)
                    {
                        if (this.RowsList[i].IsAdded)
                        {
                            tempList.Add(this.RowsList[i]);
                        }
                        else
                        {
                            if (echoSuppressed == null)
                            {
                                echoSuppressed = this.RowsList[i];
                            }
                        }
                    }
                }

                if (echoSuppressed != null)
                {
                    tempList.Add(echoSuppressed);

                    echoSuppressed.Distance.DisplayValue = (0.0).ToString(CultureInfo.CurrentCulture);
                    // The default width of 0.1 is taken in the width parameter's device unit and
                    // converted to its presentation unit before being shown.
                    echoSuppressed.Width.DisplayValue = echoSuppressed.Width.UnitConverter.ConvertValueToPresentationUnit(0.1, Convert.ToUInt32(echoSuppressed.Width.DeviceParameter.Unit.DeviceUnit.Value.DeviceValue), (UnitCode)Convert.ToUInt32(echoSuppressed.Width.PresentationUnit.Value.DeviceValue)).ToString(CultureInfo.CurrentCulture);
                    echoSuppressed.IsAdded = true;
                }

                // Restores row-number order, because the newly taken row was appended after the
                // existing ones.
                tempList.Sort(delegate (EchoRowData x, EchoRowData y) { return x.Number.CompareTo(y.Number); });

                EchoesList = tempList;

                this.RaisePropertyChanged(nameof(this.EchoesList));
            }
        }

        private bool AddEchoCommandCanExecute(object param)
        {
            return this.EchoesList.Count < TableRows;
        }

        /// <summary>
        /// Removes the row at SelectedRowIndex from EchoesList, sets its distance to zero and its
        /// width to the 0.1 default, and clears IsAdded so the add command can reuse it. A zero
        /// distance is what UpdateEchoesList treats as an empty slot. An index outside the list
        /// removes nothing, but the list is still replaced and change is raised.
        /// </summary>
        private void DeleteEchoCommandExecute(string str)
        {
            if (this.EchoesList.Count > 0)
            {
                List<EchoRowData> tempList = new List<EchoRowData>();

                for (int i = 0; i < this.EchoesList.Count; i++)
                {
                    if (i == this.SelectedRowIndex)
                    {
                        if (this.EchoesList[i].Distance != null)
                        {
                            this.EchoesList[i].Distance.DisplayValue = (0.0).ToString(CultureInfo.CurrentCulture);
                            var width = this.EchoesList[i].Width;
                            width.DisplayValue = width.UnitConverter.ConvertValueToPresentationUnit(0.1, Convert.ToUInt32(width.DeviceParameter.Unit.DeviceUnit.Value.DeviceValue), (UnitCode)Convert.ToUInt32(width.PresentationUnit.Value.DeviceValue)).ToString(CultureInfo.CurrentCulture);
                        }

                        this.EchoesList[i].IsAdded = false;
                    }
                    else
                    {
                        tempList.Add(this.EchoesList[i]);
                    }
                }

                EchoesList = tempList;

                this.RaisePropertyChanged(nameof(this.EchoesList));
            }
        }

        private bool DeleteEchoCommandCanExecute(object param)
        {
            return this.SelectedRowIndex >= 0 && this.EchoesList.Count > 0;
        }

        /// <summary>
        /// Only a change to the unit's display text rebuilds the headers, and only once the page is
        /// initialized, has been refreshed and is not disposed.
        /// </summary>
        private void PresentationUnitsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.disposed && e.PropertyName == nameof(ParameterViewModelBase.DisplayValueText) && this.IsInitialized && this.isPageRefreshed)
            {
                this.RefreshPage();
            }
        }

        /// <summary>
        /// Re-reads the unit first so both headers show the same current unit text; for example, a
        /// resource "Distance" and unit text "m" give "Distance [m]".
        /// </summary>
        private void RefreshPage()
        {
            this.unitParameters["PresentationLengthUnit"].RefreshValue();

            DistanceHeader = ResourceManager.FindString("STR_Distance") + " [" + this.unitParameters["PresentationLengthUnit"].DisplayValueText + "]";
            WidthHeader = ResourceManager.FindString("STR_Width") + " [" + this.unitParameters["PresentationLengthUnit"].DisplayValueText + "]";
        }

        /// <summary>
        /// Checks error statuses and updates the status parameter button.
        /// </summary>
        /// <param name="errorStatus">Error status to check for.</param>
        private void CheckTableStatus(ParameterErrorStatus errorStatus)
        {
            // Counts width and distance slots separately, so the count ranges from 0 to twice
            // TableRows.
            int count = 0;

            for (int i = 0; i < TableRows; i++)
            {
                if (this.WidthParameters[i].DeviceParameter.Value.ErrorStatus == errorStatus)
                {
                    count++;
                }

                if (this.DistanceParameters[i].DeviceParameter.Value.ErrorStatus == errorStatus)
                {
                    count++;
                }
            }

            // For a status other than Read or Write, header and text stay empty but the error
            // state is still set when the count is above zero.
            string header = string.Empty;
            string text = string.Empty;

            if (count > 0)
            {
                if (errorStatus == ParameterErrorStatus.Read)
                {
                    header = ResourceManager.FindString("STR_ValidationStatusTableReadErrorHeader");
                    text = string.Format(ResourceManager.FindString("STR_ValidationStatusTableReadErrorText"), count);
                }
                else if (errorStatus == ParameterErrorStatus.Write)
                {
                    header = ResourceManager.FindString("STR_ValidationStatusTableWriteErrorHeader");
                    text = string.Format(ResourceManager.FindString("STR_ValidationStatusTableWriteErrorText"), count);
                }

                this.SuppressedEchoesTableStatusParameter.ErrorStatus.Quality.SetPrimaryInfo(header, text, ErrorDetailsQualityState.Error);
            }
            else
            {
                this.SuppressedEchoesTableStatusParameter.ErrorStatus.Quality.ClearPrimaryInfo();
            }

            // The status parameter's write protection is copied from the device options on every
            // check.
            var suppressedEchoesTableStatusParameter = this.SuppressedEchoesTableStatusParameter.DeviceParameter;
            suppressedEchoesTableStatusParameter.Access.IsWriteProtected = this.UipTools.Device.Options.IsWriteProtected;
        }

        #endregion
    }
}
