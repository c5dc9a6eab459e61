using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Smart Meter Verification page base.
    /// </summary>
    public abstract class SmvViewModelBase : DevicePageBase
    {
        #region --Attributes--
        /// <summary>
        /// Value indicating whether the result is shown.
        /// </summary>
        private bool isResultShown;

        /// <summary>
        /// Reference to the data holder for SMV
        /// </summary>
        private SmartMeterVerificationRecordViewModel smartMeterVerificationRecordPage;

        /// <summary>
        /// Indicates whether object is disposed.
        /// </summary>
        private bool disposed;
        #endregion

        #region --Constructors--
        /// <summary>
        /// Initializes a new instance of the <see cref="SmvViewModelBase"/> class.
        /// </summary>
        /// <param name="uipTools">The PAP TOols to use.</param>
        /// <param name="parentPage">The parent page for this page.</param>
        /// <param name="deviceInfo">Information about device</param>
        public SmvViewModelBase(UipUiTools uipTools, IPage parentPage, SmvDeviceInfo deviceInfo)
            : base(uipTools, parentPage)
        {
            // DeviceInfo is assigned first because the remaining checks read it through the
            // property. Each check below rejects construction, so a built instance always has a
            // unit handler, tags and non-empty name, serial, model code and option name.
            this.DeviceInfo = deviceInfo ?? throw new ArgumentNullException(nameof(deviceInfo));

            if (deviceInfo.UnitHandler == null)
            {
                throw new ArgumentNullException("deviceInfo.UnitHandler");
            }

            if (string.IsNullOrEmpty(this.DeviceInfo.DeviceName))
            {
                throw new ArgumentException("DeviceName should not be empty.", nameof(deviceInfo));
            }

            if (this.DeviceInfo.Tags == null || this.DeviceInfo.Tags.Count == 0)
            {
                throw new ArgumentException("Tags should not be empty.", nameof(deviceInfo));
            }

            if (string.IsNullOrEmpty(this.DeviceInfo.SerialNumber))
            {
                throw new ArgumentException("SerialNumber should not be empty.", nameof(deviceInfo));
            }

            if (string.IsNullOrEmpty(this.DeviceInfo.ModelCode))
            {
                throw new ArgumentException("ModelCode should not be empty.", nameof(deviceInfo));
            }

            if (string.IsNullOrEmpty(this.DeviceInfo.ProfessionalOptionName))
            {
                throw new ArgumentException("ProfessionalOptionName should not be empty.", nameof(deviceInfo));
            }
        }
        #endregion

        #region --Properties--
        /// <summary>
        /// Gets the name of this view model.
        /// </summary>
        public override string Name
        {
            get
            {
                // The same fixed name is returned for every instance.
                return "Empty";
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the result is shown.
        /// </summary>
        public bool IsResultShown
        {
            get
            {
                return this.isResultShown;
            }

            set
            {
                this.Set(nameof(this.IsResultShown), ref this.isResultShown, value);
            }
        }

        /// <summary>
        /// Gets or sets the state of this SMV view model.
        /// </summary>
        protected SmvState State { get; set; }
        #endregion

        /// <summary>
        /// Gets or sets the record.
        /// </summary>
        protected SmartMeterVerificationRecord Record { get; set; }

        /// <summary>
        /// Gets the device information.
        /// </summary>
        protected SmvDeviceInfo DeviceInfo { get; }

        /// <summary>
        /// Reference to the SMV data holder.
        /// </summary>
        protected SmartMeterVerificationRecordViewModel SmartMeterVerificationRecordPage
        {
            get
            {
                return this.smartMeterVerificationRecordPage;
            }

            set
            {
                // Unbind the event.
                if (this.smartMeterVerificationRecordPage != null)
                {
                    // Unsubscribe from the previous page before replacing it, so it no longer
                    // calls into this view model.
                    this.smartMeterVerificationRecordPage.RecordDetailsSelected -= this.OnRecordChangesSelected;
                    this.smartMeterVerificationRecordPage.RecordDetailsSilentSelected -= this.OnRecordChangesSilentSelected;
                }                

                // Set value.
                this.smartMeterVerificationRecordPage = value;

                // Bind the event.
                if (this.smartMeterVerificationRecordPage != null)
                {
                    // The page's details-selected event is routed to the changes handler, so
                    // selecting details on the record page opens the changes view.
                    this.smartMeterVerificationRecordPage.RecordDetailsSelected += this.OnRecordChangesSelected;
                    this.smartMeterVerificationRecordPage.RecordDetailsSilentSelected += this.OnRecordChangesSilentSelected;
                }
            }
        }
        #region --Methods--

        /// <summary>
        /// Releases the unmanaged resources used by the object and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources;
        /// false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Clearing the page through the property also detaches both event handlers.
                this.SmartMeterVerificationRecordPage = null;
            }

            // Repeated Dispose calls return early, so the handlers are detached and the base is
            // disposed only once.
            this.disposed = true;

            // Always call base class at the end.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handler for record details selected event.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnRecordDetailsSelected(object sender, SmvRecordSelectedEventArgs e)
        {
            // On failure the collect call has already hidden the progress dialog and shown an
            // error. The caller hides it only after a successful show.
            if (this.CollectVerificationResults(e.RecordId))
            {
                this.ShowVerificationResults();
                this.UipTools.Dialog.Progress.Hide();
            }
        }

        /// <summary>
        /// Handler for record changes Selected event.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnRecordChangesSelected(object sender, SmvRecordSelectedEventArgs e)
        {
            if (this.CollectChangesResults(e.RecordId))
            {
                this.ShowChangesResults();
                this.UipTools.Dialog.Progress.Hide();
            }
        }

        /// <summary>
        /// Handler for record changes silent selected event.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnRecordChangesSilentSelected(object sender, SmvRecordSelectedEventArgs e)
        {
            // Nothing is shown on success. Only Record is replaced, and the progress dialog is
            // closed here.
            if (this.CollectChangesResultsSilent(e.RecordId))
            {
                this.UipTools.Dialog.Progress.Hide();
            }
        }

        /// <summary>
        /// Collects verification results from device (latest).
        /// </summary>
        /// <returns>True on successful transfer and prepare.</returns>
        protected virtual bool CollectVerificationResults()
        {
            // Record is cleared first, so any failure below leaves it null.
            this.Record = null;
            this.UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_ReadingDataFromDeviceMsg"));
            SmartMeterVerificationReader reader = new SmartMeterVerificationReader(this.UipTools);

            uint lastId;

            // Read condensed header.
            if (reader.ReadCondensedHeader(out _, out _, out lastId))
            {
                // Read last index record.
                if (lastId != 0)
                {
                    this.Record = reader.ReadRecord(lastId);
                }
                else
                {
                    string readFailedMessage = ResourceManager.FindString("STR_ReadingDataFromDeviceFailedMsg");
                    string resultsNotAvailableMessage = ResourceManager.FindString("STR_VerificationResultNotAvalilableErrorMsg");

                    this.UipTools.Dialog.Progress.Hide();
                    this.UipTools.Dialog.Message.ShowModal(readFailedMessage, resultsNotAvailableMessage, string.Empty, MessageButtonPreset.OkOnly, MessageIcon.Error);

                    return false;
                }
            }

            // Also reached when the header read fails, since Record is then still null.
            if (this.Record == null)
            {
                string readFailedMessage = ResourceManager.FindString("STR_ReadingDataFromDeviceFailedMsg");
                string checkDeviceMessage = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");

                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal(readFailedMessage, checkDeviceMessage, string.Empty, MessageButtonPreset.OkOnly, MessageIcon.Error);
            }

            return this.Record != null;
        }

        /// <summary>
        /// Collects verification results from device (for given ID).
        /// </summary>
        /// <param name="id">ID of record that should be collected.</param>
        /// <returns>True on successful transfer and prepare.</returns>
        protected virtual bool CollectVerificationResults(uint id)
        {
            // Cleared first so a failed read leaves no stale record behind.
            this.Record = null;
            this.UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_ReadingDataFromDeviceMsg"));
            SmartMeterVerificationReader reader = new SmartMeterVerificationReader(this.UipTools);

            // Read record with given ID.
            this.Record = reader.ReadRecord(id);

            if (this.Record == null)
            {
                string readFailedMessage = ResourceManager.FindString("STR_ReadingDataFromDeviceFailedMsg");
                string checkDeviceMessage = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");

                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal(readFailedMessage, checkDeviceMessage, string.Empty, MessageButtonPreset.OkOnly, MessageIcon.Error);
            }

            return this.Record != null;
        }

        /// <summary>
        /// Show verification results.
        /// </summary>
        protected virtual void ShowVerificationResults()
        {
            // Assigning through the property detaches the previous record page and binds the new
            // one.
            this.SmartMeterVerificationRecordPage = new SmartMeterVerificationRecordViewModel(this.UipTools, this, this.Record, this.DeviceInfo);

            this.CurrentPage = this.SmartMeterVerificationRecordPage;
            this.IsResultShown = true;
            this.State = SmvState.RecordBasic;
        }

        /// <summary>
        /// Collects SMV changes records from device.
        /// </summary>
        /// <param name="id">ID of SMV record for which the changes are to be fetched.</param>
        /// <returns>True on successful transfer and prepare.</returns>
        protected virtual bool CollectChangesResults(uint id)
        {
            // Unlike the verification collectors, Record is not cleared here. A failure keeps the
            // previous record.
            this.UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_ReadingDataFromDeviceMsg"));
            SmartMeterVerificationReader reader = new SmartMeterVerificationReader(this.UipTools);

            SmartMeterVerificationRecord recordWithChanges = reader.ReadRecordWithChanges(id);

            if (recordWithChanges != null && recordWithChanges.Details != null)
            {
                // The record is accepted only when every change in its HCL id range was read.
                if (recordWithChanges.Details.Changes != null && recordWithChanges.Details.IsAllChangesAvailable)
                {
                    this.Record = recordWithChanges;
                    return true;
                }
                else
                {
                    // Show error message.
                    int hclRecordCount = recordWithChanges.Details.HclStartId < recordWithChanges.Details.HclStopId ? (int)(recordWithChanges.Details.HclStopId - recordWithChanges.Details.HclStartId) : 0;

                    string readFailedMessage = ResourceManager.FindString("STR_ReadingDataFromDeviceFailedMsg");
                    string failureReason = string.Format(ResourceManager.FindString("STR_SmvConfigurationChangesDetailsError"), hclRecordCount);

                    this.UipTools.Dialog.Progress.Hide();
                    this.UipTools.Dialog.Message.ShowModal(readFailedMessage, failureReason, string.Empty, MessageButtonPreset.OkOnly, MessageIcon.Error);

                    return false;
                }
            }
            else
            {
                // Show error message.
                string readFailedMessage = ResourceManager.FindString("STR_ReadingDataFromDeviceFailedMsg");
                string checkDeviceMessage = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");

                this.UipTools.Dialog.Progress.Hide();
                this.UipTools.Dialog.Message.ShowModal(readFailedMessage, checkDeviceMessage, string.Empty, MessageButtonPreset.OkOnly, MessageIcon.Error);

                return false;
            }
        }

        /// <summary>
        /// Collects SMV changes records from device silently in background.
        /// </summary>
        /// <param name="id">ID of SMV record for which the changes are to be fetched.</param>
        /// <returns>True on successful transfer and prepare.</returns>
        protected virtual bool CollectChangesResultsSilent(uint id)
        {
            this.UipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_ReadingDataFromDeviceMsg"));
            SmartMeterVerificationReader reader = new SmartMeterVerificationReader(this.UipTools);

            SmartMeterVerificationRecord recordWithChanges = reader.ReadRecordWithChanges(id);

            if (recordWithChanges != null && recordWithChanges.Details != null)
            {
                // The acceptance rule is the same as for the non-silent read, but failures close
                // the progress dialog without showing any message.
                if (recordWithChanges.Details.Changes != null && recordWithChanges.Details.IsAllChangesAvailable)
                {
                    // On success the progress dialog is left open for the caller to hide.
                    this.Record = recordWithChanges;
                    return true;
                }
                else
                {
                    this.UipTools.Dialog.Progress.Hide();
                    return false;
                }
            }
            else
            {
                this.UipTools.Dialog.Progress.Hide();
                return false;
            }
        }

        /// <summary>
        /// Show configuration changes results.
        /// </summary>
        protected virtual void ShowChangesResults()
        {
            // The record page is not cleared here, so its event handlers stay bound while the
            // changes view is current.
            this.CurrentPage = new SmartMeterVerificationChangesViewModel(this.UipTools, this, this.Record, this.DeviceInfo.UnitHandler);
            this.IsResultShown = true;
            this.State = SmvState.ConfigurationChanges;
        }
        #endregion
    }
}
