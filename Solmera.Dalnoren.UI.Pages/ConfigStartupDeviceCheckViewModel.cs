using System;
using System.Collections.Generic;
using System.Globalization;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.Hart;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// The startup page that checks the connected device against the UIP: it reads the device's identity (HART
    /// command 0) and compares it with the device the UIP serves, reads the device's software (GSW) revision and
    /// loads the device files of that revision if the UIP's device information names another one (falling back on
    /// the default revision if the UIP has none for it and the device accepts it). The UIP is closed if the device
    /// is not the UIP's or cannot be described.
    /// </summary>
    public class ConfigStartupDeviceCheckViewModel : StartupViewModelBase
    {
        /// <summary>
        /// The HART command reading the device identity.
        /// </summary>
        private const ushort ReadUniqueIdentifierCommand = 0;

        /// <summary>
        /// The time in milliseconds to wait for the device identity.
        /// </summary>
        private const int IdentityTimeout = 10000;

        /// <summary>
        /// The fields below are set by RefreshValuesSync off the UI thread and read afterwards in
        /// RefreshValuesCallback.
        /// </summary>
        private readonly ConfigStartupDeviceCheckInitInfo checkInitInfo;

        private bool identityRead;
        private ushort deviceManufacturerId;
        private ushort deviceType;
        private byte deviceRevision;

        private string gswRevision = string.Empty;
        private string minimumRequiredGswRevision = string.Empty;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigStartupDeviceCheckViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">UipTools</param>
        /// <param name="parentPage">Parent page</param>
        /// <param name="initInfo">Init info: the device the UIP serves and the parameters to check</param>
        public ConfigStartupDeviceCheckViewModel(UipUiTools uipTools, IPage parentPage, ConfigStartupDeviceCheckInitInfo initInfo)
            : base(uipTools, parentPage, initInfo)
        {
            this.checkInitInfo = initInfo;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets internal name of the page.
        /// </summary>
        public override string Name
        {
            get
            {
                return NameProvider.StartupDeviceCheck;
            }
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// Reads the device identity and software revisions (runs off the UI thread).
        /// </summary>
        /// <param name="operationCallback">Completion of the operation.</param>
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // The revisions are read even when the identity read fails. The callback checks the
            // identity first, so the revision results then go unused.
            this.identityRead = this.ReadIdentity();
            this.gswRevision = this.ReadRevision(this.checkInitInfo.GswVersionParameter);
            this.minimumRequiredGswRevision = this.ReadRevision(this.checkInitInfo.MinimumRequiredGswVersionParameter);

            // Unlocked before the callback, also when a read failed.
            this.UnlockCommunication();

            if (operationCallback != null)
            {
                operationCallback();
            }
        }

        /// <summary>
        /// Checks what was read, loads the device files of the device's revision and goes on to the next startup page.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            var uipDevInfo = this.UipTools.Device.DeviceInformation;

            // The identity is checked only for HART; other protocols go straight to the revision
            // check.
            if (this.checkInitInfo.Protocol == ProtocolType.Hart)
            {
                if (!this.identityRead)
                {
                    this.CloseWithMessage(
                        ResourceManager.FindString("STR_RadarMasterWillBeClosedCheckConnectionAndTryAgainMsg"),
                        ResourceManager.FindString("STR_ErrorReadingDeviceIdentityMsg"));
                    return;
                }

                if (!this.IsUipDevice())
                {
                    // For example, manufacturer 0x11, type 0x2A and revision 3 give "112A_03"; an
                    // expanded type 0x112A gives "11112A_03".
                    string found = string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}_{2:X2}", this.deviceManufacturerId, this.deviceType, this.deviceRevision);
                    string expected = string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}_{2:X2}", this.checkInitInfo.ManufacturerId, this.checkInitInfo.DeviceType, this.checkInitInfo.DeviceRevision);
                    Logger.Trace(TraceLevel.Error, "The connected device {0} is not the device of the UIP {1}.", found, expected);
                    this.CloseWithMessage(
                        ResourceManager.FindString("STR_RadarMasterWillBeClosedCheckConnectionAndTryAgainMsg"),
                        string.Format(ResourceManager.FindString("STR_DeviceIdentityMismatchMsg"), found, expected));
                    return;
                }
            }

            // Empty means the parameter is missing, unreadable or not an integer.
            if (string.IsNullOrEmpty(this.gswRevision))
            {
                this.CloseWithMessage(
                    ResourceManager.FindString("STR_RadarMasterWillBeClosedCheckConnectionAndTryAgainMsg"),
                    ResourceManager.FindString("STR_ErrorReadingGaugeSoftwareRevisionMsg"));
                return;
            }

            // The comparison ignores case, so "1b0" matches "1B0". Device files are loaded only
            // for a different revision.
            if (!this.gswRevision.Equals(uipDevInfo.GswRevision, StringComparison.OrdinalIgnoreCase))
            {
                // Load the device files of the device's software revision.
                this.LoadDeviceInfo(uipDevInfo, this.gswRevision);

                // A state other than Idle after loading means the files of that revision did not
                // load; the default revision is tried only if the device accepts it.
                if (this.UipTools.Device.Model.DeviceState != FieldDeviceState.Idle && this.IsDefaultRevisionAccepted())
                {
                    Logger.Trace(TraceLevel.Warning, "No device files of revision {0}: the device files of revision {1} are loaded.", this.gswRevision, this.checkInitInfo.DefaultIniVersion);
                    this.LoadDeviceInfo(uipDevInfo, this.checkInitInfo.DefaultIniVersion);
                }

                // Still not Idle after one or both attempts: the device cannot be described.
                if (this.UipTools.Device.Model.DeviceState != FieldDeviceState.Idle)
                {
                    this.CloseWithMessage(
                        ResourceManager.FindString("STR_RadarMasterWillBeClosedCheckDeviceFilesAvailabilityAndTryAgainMsg"),
                        string.Format(ResourceManager.FindString("STR_ErrorLoadingDeviceFilesMsg"), this.gswRevision));
                    return;
                }
            }

            // The device files name no range unit parameters: the UIP gives them.
            var rangeUnitParameters = this.UipTools.Device.Model.RangeUnitParameters;
            // Added only when absent, so no parameter is listed twice.
            if (this.checkInitInfo.RangeUnitParameters != null)
            {
                foreach (var parameter in this.checkInitInfo.RangeUnitParameters)
                {
                    if (!rangeUnitParameters.Contains(parameter))
                    {
                        rangeUnitParameters.Add(parameter);
                    }
                }
            }

            // Reached only when every check passed; each failure returns before this.
            base.RefreshValuesCallback();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Reads the identity of a HART device with command 0: manufacturer id, device type (the expanded device
        /// type of HART 7) and device revision.
        /// </summary>
        /// <returns>'True' if the identity was read (always 'True' for other protocols: nothing to read).</returns>
        private bool ReadIdentity()
        {
            if (this.checkInitInfo.Protocol != ProtocolType.Hart)
            {
                return true;
            }

            var dataService = (this.UipTools.Device as FieldDevice)?.DataService as HartDeviceDataService;
            if (dataService == null)
            {
                Logger.Trace(TraceLevel.Error, "The device has no HART data service: its identity cannot be read.");
                return false;
            }

            // Command 0 takes no request data.
            var requests = new List<HartDataRequest> { new HartDataRequest(new HartCommandData(ReadUniqueIdentifierCommand, new byte[0])) };
            List<HartDataResponse> responses = dataService.SendHartData(requests, QueuePriority.High, IdentityTimeout);
            if (responses == null || responses.Count == 0 || responses[0] == null || responses[0].Status != AsyncStatus.Success)
            {
                Logger.Trace(TraceLevel.Error, "The device identity could not be read.");
                return false;
            }

            // [Response Code] [Device Status] 254, device type (2), preambles, universal revision, device revision, ...
            byte[] data = responses[0].CommandData.Data;
            // Two header bytes (response code, device status) plus at least twelve identity bytes.
            // A response code other than 0 is rejected.
            if (data == null || data.Length < 2 + 12 || data[0] != 0 || data[2] != 254)
            {
                Logger.Trace(TraceLevel.Error, "The answer to the device identity request is no identity.");
                return false;
            }

            // data[6] and data[7] are identity bytes 4 and 5, after the two-byte header.
            byte universalRevision = data[6];
            this.deviceRevision = data[7];
            // data[20] needs 21 bytes. A HART 7 reply shorter than that is read as HART 5/6.
            if (universalRevision >= 7 && data.Length >= 2 + 19)
            {
                // HART 7: expanded device type in bytes 1-2, manufacturer id in bytes 17-18.
                this.deviceType = (ushort)((data[3] << 8) | data[4]);
                // data[19] and data[20] are identity bytes 17 and 18.
                this.deviceManufacturerId = (ushort)((data[19] << 8) | data[20]);
            }
            else
            {
                // HART 5 and 6: manufacturer id and device type as one byte each.
                this.deviceManufacturerId = data[3];
                this.deviceType = data[4];
            }

            return true;
        }

        /// <summary>
        /// Tells whether the device read is the device the UIP serves. A HART 7 device may give its expanded device
        /// type, made of the manufacturer id and the device type.
        /// </summary>
        /// <returns>'True' if it is.</returns>
        private bool IsUipDevice()
        {
            // Only the low bytes are used: manufacturer 0x11 and device type 0x2A give 0x112A.
            ushort expandedDeviceType = (ushort)(((this.checkInitInfo.ManufacturerId & 0xFF) << 8) | (this.checkInitInfo.DeviceType & 0xFF));
            // Either form of the device type matches, but manufacturer and revision must match
            // exactly.
            return this.deviceManufacturerId == this.checkInitInfo.ManufacturerId
                && (this.deviceType == this.checkInitInfo.DeviceType || this.deviceType == expandedDeviceType)
                && this.deviceRevision == this.checkInitInfo.DeviceRevision;
        }

        /// <summary>
        /// Reads a software revision parameter of the device.
        /// </summary>
        /// <param name="parameterName">The parameter holding the revision number (0x1B0 for revision 1.B0).</param>
        /// <returns>The revision as the device files name it ("1B0"); empty if it could not be read.</returns>
        private string ReadRevision(string parameterName)
        {
            // An empty name, or a device without that parameter, counts as unreadable.
            if (string.IsNullOrEmpty(parameterName) || this.UipTools.Device.GetParameter(parameterName) == null)
            {
                return string.Empty;
            }

            List<ReadResult> results = this.UipTools.Device.ReadParameters(new List<string> { parameterName }, QueuePriority.High);
            if (results == null || results.Count == 0 || results[0].Status != ReadStatus.Completed || results[0].Value == null)
            {
                Logger.Trace(TraceLevel.Error, "The revision parameter {0} could not be read.", parameterName);
                return string.Empty;
            }

            ulong revision;
            // The value must read as a non-negative integer; anything else counts as unreadable.
            if (!ulong.TryParse(Convert.ToString(results[0].Value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out revision))
            {
                return string.Empty;
            }

            // For example, 432 (0x1B0) gives 432 >> 8 = 1 and 432 & 0xFF = 0xB0, so "1.B0".
            var info = IniFileInfo.FromConvertedString(string.Format(CultureInfo.InvariantCulture, "{0:X}.{1:X2}", revision >> 8, revision & 0xFF));
            return info.VersionString;
        }

        /// <summary>
        /// Tells whether the device files of the default revision may describe the device: they must be of the
        /// oldest revision the device accepts or newer (any, if the device does not tell).
        /// </summary>
        /// <returns>'True' if they may.</returns>
        private bool IsDefaultRevisionAccepted()
        {
            var defaultRevision = IniFileInfo.FromConvertedString(this.checkInitInfo.DefaultIniVersion);
            // An invalid default is refused, and so is a default equal to the device's revision:
            // that revision already failed to load.
            if (!defaultRevision.IsValid || defaultRevision.VersionString.Equals(this.gswRevision, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var minimumRevision = IniFileInfo.FromConvertedString(this.minimumRequiredGswRevision);
            // When the minimum revision is unreadable or invalid, any valid default is accepted.
            return !minimumRevision.IsValid || defaultRevision.CompareTo(minimumRevision) >= 0;
        }

        private void LoadDeviceInfo(FieldDeviceInfo uipDevInfo, string revision)
        {
            FieldDeviceInfo deviceInfo = new SolmeraFieldDeviceInfo(
                uipDevInfo.Protocol,
                uipDevInfo.ManufacturerId,
                uipDevInfo.DeviceType,
                uipDevInfo.DeviceRevision,
                revision,
                uipDevInfo.UipVersion);
            // Only the revision differs from the UIP's device information; protocol, identity and
            // UIP version stay.
            this.UipTools.Device.LoadDeviceInfo(deviceInfo, this.UipTools.DeviceAssembly);
        }

        private void CloseWithMessage(string messageText, string messageDetails)
        {
            // The progress is hidden before the modal message. ShowModal waits for the user, so
            // the UIP closes only after the message is dismissed.
            this.UipTools.Dialog.Progress.Hide();
            this.UipTools.Dialog.Message.ShowModal(
                ResourceManager.FindString("STR_CantInitializeRadarMaster"),
                messageText,
                messageDetails,
                MessageButtonPreset.Ok,
                MessageIcon.Info);

            this.UipTools.CloseUip();
        }

        #endregion
    }
}
