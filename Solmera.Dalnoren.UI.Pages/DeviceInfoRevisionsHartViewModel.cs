/*
 * Runs the HART revisions page: it shows revision parameters and fixed version strings, tracks
 * whether the device has Bluetooth, and offers a command that switches the device between HART 6
 * and HART 7. The base class refresh callbacks keep HartRevision current from the
 * "CM_HART-HartVersion" parameter. The switch command checks that the device is not
 * write-protected, then moves work to a pool thread. There ChangeHartRevisionSync asks for
 * confirmation, sends command 0x0011 with a packed-ASCII label, and closes the UIP on success or
 * offers a retry on failure. The builder sets the Bluetooth mask and parameter, and then that
 * parameter's DisplayValue changes drive BluetoothAvailable.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Input;

    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.Hart;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    /// <summary>
    /// Data model for the DeviceInfo/Revisions page.
    /// </summary>
    public class DeviceInfoRevisionsHartViewModel : DevicePageBase
    {
        /// <summary>
        /// Wraps ChangeHartRevisionCommandExecute and ChangeHartRevisionCommandCanExecute, so the
        /// command is enabled only while the device is not write-protected.
        /// </summary>
        private readonly ICommand changeHartRevisionCommand;
        private readonly string uipVersion;
        private readonly string ddVersion;
        /// <summary>
        /// Holds "..." until the first refresh, and ChangeHartRevisionSync compares it literally
        /// against "HART 6" and "HART 7".
        /// </summary>
        private string hartRevision;
        private IParameterViewModel bluetoothAvailabilityParameter;
        /// <summary>
        /// Stays false until the availability parameter raises a DisplayValue change, because
        /// assigning the parameter does not evaluate it right away.
        /// </summary>
        private bool bluetoothAvailable;
        /// <summary>
        /// Makes Dispose idempotent so the handler is detached at most once.
        /// </summary>
        private bool disposed;

        internal DeviceInfoRevisionsHartViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Revisions";

            this.changeHartRevisionCommand = new RelayCommand<string>(this.ChangeHartRevisionCommandExecute, this.ChangeHartRevisionCommandCanExecute);

            this.uipVersion = uipTools.Device.DeviceInformation.UipVersion;
            // Fixed text, not read from the device.
            this.ddVersion = "1.21";
            this.hartRevision = "...";
        }

        /// <summary>
        /// Gets the Device Revision parameter accessor.
        /// </summary>
        public IParameterViewModel DeviceRevisionParameter { get; internal set; }

        /// <summary>
        /// Gets the Device Software Revision parameter accessor.
        /// </summary>
        public IParameterViewModel DeviceSoftwareRevisionParameter { get; internal set; }

        /// <summary>
        /// Gets the Device Hardware Revision parameter accessor.
        /// </summary>
        public IParameterViewModel DeviceHardwareRevisionParameter { get; internal set; }

        /// <summary>
        /// Gets the HART Protocol Revision parameter accessor.
        /// </summary>
        public IParameterViewModel HartProtocolRevisionParameter { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the option to change the HART revision is shown.
        /// </summary>
        public bool IsChangeHartRevisionShown { get; internal set; }

        /// <inheritdoc />
        public override string Name
        {
            get { return "Revisions"; }
        }

        /// <summary>
        /// Gets a reference to the Change Hart command.
        /// </summary>
        public ICommand ChangeHartRevisionCommand
        {
            get { return this.changeHartRevisionCommand; }
        }

        /// <summary>
        /// Gets the UIP version.
        /// </summary>
        public string UipVersion
        {
            get { return this.uipVersion; }
        }

        /// <summary>
        /// Gets the DD Version.
        /// </summary>
        public string DdVersion
        {
            get { return this.ddVersion; }
        }

        /// <summary>
        /// Gets the HART revision.
        /// </summary>
        public string HartRevision
        {
            get { return this.hartRevision; }
            private set { Set("HartRevision", ref this.hartRevision, value); }
        }

        /// <summary>
        /// Gets the Bluetooth firmware version parameter accessor.
        /// </summary>
        public IParameterViewModel BluetoothFirmwareVersionParameter { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the device has bluetooth.
        /// </summary>
        public bool BluetoothAvailable
        {
            get
            {
                return this.bluetoothAvailable;
            }

            set
            {
                Set("BluetoothAvailable", ref this.bluetoothAvailable, value);
            }
        }

        internal IParameterViewModel BluetoothAvailabilityParameter
        {
            private get
            {
                return this.bluetoothAvailabilityParameter;
            }

            set
            {
                // Only a different instance subscribes, so assigning the same parameter again does
                // not attach the handler twice.
                if (this.bluetoothAvailabilityParameter != value)
                {
                    this.bluetoothAvailabilityParameter = value;
                    value.PropertyChanged += this.OnBluetoothAvailabilityChanged;
                }
            }
        }

        /// <summary>
        /// ANDed with the parsed availability value, and any shared bit means Bluetooth is present.
        /// For example, mask 4 with value 6 gives 4, which is true, while value 3 gives 0, which is
        /// false.
        /// </summary>
        internal uint BluetoothAvailabilityMask { private get; set; }

        /// <inheritdoc />
        protected override void ForceRefreshValuesCallback()
        {
            // The "HART " prefix turns a display value of "7" into "HART 7", which is the form
            // ChangeHartRevisionSync matches.
            this.HartRevision = "HART " + Parameters.Parameters["CM_HART-HartVersion"].DisplayValue;
            base.ForceRefreshValuesCallback();
        }

        /// <inheritdoc />
        protected override void RefreshValuesCallback()
        {
            this.HartRevision = "HART " + Parameters.Parameters["CM_HART-HartVersion"].DisplayValue;
            base.RefreshValuesCallback();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            // Unsubscribes only on the managed-dispose path.
            if (disposing && this.BluetoothAvailabilityParameter != null)
            {
                this.BluetoothAvailabilityParameter.PropertyChanged -= this.OnBluetoothAvailabilityChanged;
            }

            this.disposed = true;
            base.Dispose(disposing);
        }

        private void ChangeHartRevisionCommandExecute(string str)
        {
            // Runs on the thread pool because the sync method blocks on modal dialogs, on a send
            // with a timeout of up to 60 seconds and on a 2-second sleep. The command argument is
            // ignored.
            ThreadPool.QueueUserWorkItem(obj => { this.ChangeHartRevisionSync(); });
        }

        private bool ChangeHartRevisionCommandCanExecute(object param)
        {
            return !this.UipTools.Device.Options.IsWriteProtected;
        }

        private void ChangeHartRevisionSync()
        {
            string rev7LabelString = "HART7";
            string rev6LabelString = "HART6";

            string message = ResourceManager.FindString("STR_ConfirmHARTSwitch");
            string description = ResourceManager.FindString("STR_HARTSwitchUIPClose1")
                                 + "\n\n"
                                 + ResourceManager.FindString("STR_HARTSwitchUIPClose2")
                                 + "\n\n"
                                 + ResourceManager.FindString("STR_HARTSwitchUIPClose3");
            string postDesc = string.Empty;

            var dataRequestsList = new List<HartDataRequest>();
            // The success check below expects the response to echo this same command number.
            var commandData = new HartCommandData(0x0011);
            // Sized to 32 characters, matching the PadRight(32, ' ') applied to the label.
            var codec = new PackedAsciiCodec(32);

            byte[] databytes = null;

            // Chooses the opposite revision: "HART 6" writes the HART7 label and "HART 7" writes
            // the HART6 label. Any other text, including the "..." shown before the first refresh,
            // returns without showing a dialog.
            if (this.hartRevision == "HART 6")
            {
                databytes = codec.ToBytes(rev7LabelString.PadRight(32, ' '));
                postDesc = string.Format(ResourceManager.FindString("STR_HARTSwitchSure"), rev7LabelString);
            }
            else if (this.hartRevision == "HART 7")
            {
                databytes = codec.ToBytes(rev6LabelString.PadRight(32, ' '));
                postDesc = string.Format(ResourceManager.FindString("STR_HARTSwitchSure"), rev6LabelString);
            }
            else
            {
                return;
            }

            var result = this.UipTools.Dialog.Message.ShowModal(
                    message,
                    description + "\n\n" + postDesc,
                    string.Empty,
                    MessageButtonPreset.Yes | MessageButtonPreset.No,
                    MessageIcon.Question);

            // Any result other than Yes leaves the device untouched.
            if (result != MessageResult.Yes)
            {
                return;
            }

            // The request is built once, after confirmation, and every retry resends it unchanged.
            commandData.PutBytes(databytes);

            dataRequestsList.Add(new HartDataRequest(commandData));

            MessageResult dialogResult = MessageResult.None;

            // Repeats only when the user picks Retry in the error dialog. The success path leaves
            // dialogResult at None, so the loop ends.
            do
            {
                this.UipTools.Dialog.Progress.Show();

                List<HartDataResponse> responseList = new List<HartDataResponse>();

                // The casts require the device to be a FieldDevice with a HartDeviceDataService.
                // The request goes out at high priority with a 60000 ms timeout, and only the
                // first response is examined.
                responseList = ((HartDeviceDataService)((FieldDevice)this.UipTools.Device).DataService).SendHartData(dataRequestsList, QueuePriority.High, 60000);

                // Success means the response echoes command 0x0011 with exactly 26 data bytes. The
                // 2-second sleep matches the progress hide duration so the success indication
                // stays visible before the UIP closes.
                if (responseList[0].CommandData.CommandNumber == 0x0011 && responseList[0].CommandData.Data.Length == 26)
                {
                    this.UipTools.Dialog.Progress.Hide(true, 2000);
                    Thread.Sleep(2000);
                    this.UipTools.CloseUip();
                }
                else
                {
                    this.UipTools.Dialog.Progress.Hide(false, 2000);

                    message = ResourceManager.FindString("STR_ChangeHartRevisionFailedMsg");

                    Solmera65kCommandStatus status = Solmera65kCommandStatus.Ok;
                    int responseCode = 0;

                    // With at least 2 data bytes, the first byte is the response code, and a
                    // nonzero code marks the status CommandResponseCodeNotOk. A zero code keeps
                    // the status Ok even though the exchange failed, for example when the length
                    // was wrong. Shorter data gives CommandResponseTooShort with code 0 and the
                    // connection hint.
                    if (responseList[0].CommandData.Data.Length >= 2)
                    {
                        responseCode = responseList[0].CommandData.Data[0];

                        if (responseCode != 0)
                        {
                            status = Solmera65kCommandStatus.CommandResponseCodeNotOk;
                        }

                        description = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    }
                    else
                    {
                        status = Solmera65kCommandStatus.CommandResponseTooShort;
                        description = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    }

                    // Formats the status name and the numeric response code into the detail text,
                    // for example CommandResponseCodeNotOk with 5.
                    string postdesc = string.Format(ResourceManager.FindString("STR_ErrorChangingHartRevisionMsg"), status, responseCode);

                    dialogResult = this.UipTools.Dialog.Message.ShowModal(
                    message,
                    description,
                    postdesc,
                    MessageButtonPreset.Retry | MessageButtonPreset.Cancel,
                    MessageIcon.Error);
                }
            }
            while (dialogResult == MessageResult.Retry);
        }

        private void OnBluetoothAvailabilityChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only DisplayValue notifications re-evaluate availability, and all other property
            // changes are ignored.
            if (e.PropertyName == "DisplayValue")
            {
                uint value;
                var isSuccess = uint.TryParse(this.BluetoothAvailabilityParameter.DisplayValue, out value);

                if (isSuccess)
                {
                    this.BluetoothAvailable = (value & this.BluetoothAvailabilityMask) != 0;
                }
                else
                {
                    // Text that does not parse as a uint, such as empty, negative or non-numeric
                    // text, counts as no Bluetooth.
                    this.BluetoothAvailable = false;
                }
            }
        }
    }
}
