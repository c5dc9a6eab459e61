/*
 * Shows the device's revision page and lets the user switch the device between HART 6 and HART 7.
 * Four parameters are registered, and only the HART version one is dynamic. Each refresh callback
 * turns the HART version into the HartRevision text, and that text alone decides which revision
 * the switch requests. Running the command hands ChangeHartRevisionSync to the thread pool. It
 * asks for confirmation, sends command 17 with the new revision name, and then either closes the
 * UIP on a 26-byte reply or offers Abort, Retry or Ignore, resending the same request on Retry.
 */
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using System;
using System.Threading;
using System.Windows.Input;
using Solmera.Dalnoren.Hart;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public class DeviceInfoRevisionsViewModel : DevicePageBase
    {
        #region Fields

        /// <summary>
        /// Used both to build the request and to recognize the matching reply.
        /// </summary>
        private const ushort ChangeHartRevisionCommandNumber = 17;

        private readonly ICommand changeHartRevisionCommand;
        private readonly string uipVersion;
        private readonly string ddVersion;

        /// <summary>
        /// Holds "..." until a refresh callback runs, then holds "HART " followed by the device's
        /// version display value.
        /// </summary>
        private string hartRevision;

        #endregion

        #region Constructors

        public DeviceInfoRevisionsViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Revisions";

            this.Parameters.AddParameter("CM_HartInfo-Cmd0DeviceRevision");
            this.Parameters.AddParameter("DeviceInfo-ApplSWVerNum");
            this.Parameters.AddParameter("CM_HartInfo-Cmd0HardwareRevision");
            this.Parameters.AddParameter("CM_HART-HartVersion", ParameterHandling.Dynamic);

            // The command's enabled state comes from the device's write protection.
            this.changeHartRevisionCommand = new RelayCommand<string>(this.ChangeHartRevisionCommandExecute, this.ChangeHartRevisionCommandCanExecute);

            this.uipVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

            // Fixed text; it is not read from the device.
            this.ddVersion = "1.21";

            // ChangeHartRevisionSync does nothing while this placeholder remains, because it
            // matches neither "HART 6" nor "HART 7".
            this.hartRevision = "...";
        }

        #endregion

        #region Public Properties

        public override string Name
        {
            get { return "Revisions"; }
        }

        public ICommand ChangeHartRevisionCommand
        {
            get { return this.changeHartRevisionCommand; }
        }

        public string UipVersion
        {
            get { return this.uipVersion; }
        }

        public string DdVersion
        {
            get { return this.ddVersion; }
        }

        public string HartRevision
        {
            get { return this.hartRevision; }
            private set { this.Set(ref this.hartRevision, value); }
        }

        #endregion

        #region Protected Methods

        protected override void ForceRefreshValuesCallback()
        {
            // A display value of "7" gives "HART 7", the exact text ChangeHartRevisionSync
            // compares against; the text is updated before the base callback runs.
            this.HartRevision = "HART " + this.Parameters.Parameters["CM_HART-HartVersion"].DisplayValue;

            base.ForceRefreshValuesCallback();
        }

        protected override void RefreshValuesCallback()
        {
            // Same update as the forced refresh, done before the base callback.
            this.HartRevision = "HART " + this.Parameters.Parameters["CM_HART-HartVersion"].DisplayValue;
            base.RefreshValuesCallback();
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// The string argument is ignored. The work is queued on a thread-pool thread, so the
        /// command returns at once while the modal dialogs and the blocking device send run off the
        /// calling thread.
        /// </summary>
        private void ChangeHartRevisionCommandExecute(string str)
        {
            ThreadPool.QueueUserWorkItem(obj =>
            {
                this.ChangeHartRevisionSync();
            });
        }

        /// <summary>
        /// Enabled only while the device options do not report write protection; the parameter is
        /// not used.
        /// </summary>
        private bool ChangeHartRevisionCommandCanExecute(object param)
        {
            return !this.UipTools.Device.Options.IsWriteProtected;
        }

        /// <summary>
        /// The target revision is always the opposite of the current HartRevision text, and nothing
        /// is sent unless the user answers Yes.
        /// </summary>
        private void ChangeHartRevisionSync()
        {
            var hart7 = "HART7";
            var hart6 = "HART6";

            //Sure you want to switch? message
            string messageLine1 = ResourceManager.FindString("STR_ConfirmHARTSwitch");
            //Uip will close message
            string messageLine2 = ResourceManager.FindString("STR_HARTSwitchUIPClose1") + "\n\n" +
                            ResourceManager.FindString("STR_HARTSwitchUIPClose2") + "\n\n" +
                            ResourceManager.FindString("STR_HARTSwitchUIPClose3");
            // Filled in below with the line that names the target revision.
            string messageLine3 = string.Empty;

            List<HartDataRequest> request = new List<HartDataRequest>();

            HartCommandData commandData = new HartCommandData(ChangeHartRevisionCommandNumber);

            //Revision name is sent as packed ASCII of 32 characters
            PackedAsciiCodec ascii = new PackedAsciiCodec(32);
            byte[] convertedPackedAsciiHartRevision = null;

            // HART 6 switches to HART7 and HART 7 to HART6. The target name is space-padded to
            // exactly 32 characters before encoding; for example, "HART7" is followed by 27
            // spaces.
            if (this.hartRevision == "HART 6")
            {
                convertedPackedAsciiHartRevision = ascii.ToBytes(hart7.PadRight(32, ' '));
                messageLine3 = string.Format(ResourceManager.FindString("STR_HARTSwitchSure"), hart7);
            }
            else if (this.hartRevision == "HART 7")
            {
                convertedPackedAsciiHartRevision = ascii.ToBytes(hart6.PadRight(32, ' '));
                messageLine3 = string.Format(ResourceManager.FindString("STR_HARTSwitchSure"), hart6);
            }
            else
            {
                // Any other text, including the "..." placeholder, ends the method with no dialog
                // and no send.
                return;
            }

            // The message body is the UIP-close lines and the target line, with blank lines
            // between them.
            MessageResult messageButton = this.UipTools.Dialog.Message.ShowModal(
                        messageLine1,
                        messageLine2 + "\n\n" + messageLine3,
                        string.Empty,
                        MessageButtonPreset.YesNo,
                       MessageIcon.Question);

            // Any result other than Yes cancels before anything is sent.
            if (MessageResult.Yes != messageButton)
            {
                return;
            }

            // The request list holds this one command and is resent unchanged on every retry.
            commandData.PutBytes(convertedPackedAsciiHartRevision);
            request.Add(new HartDataRequest(commandData));

            // Starts as Cancel so the loop ends after a success, since no retry dialog runs to
            // change it.
            MessageResult buttonPressed = MessageResult.Cancel;
            do
            {
                this.UipTools.Dialog.Progress.Show();

                List<HartDataResponse> response = new List<HartDataResponse>();
                // Only the first response in the returned list is examined.
                response = ((HartDeviceDataService)((FieldDevice)this.UipTools.Device).DataService).SendHartData(request, QueuePriority.Output, 60000);

                //If the response from command 17 is the size of 26bytes, the device response is positive and the communications is single drop (26bytes is the expected response)
                if (response[0].CommandData.CommandNumber == ChangeHartRevisionCommandNumber &&
                   response[0].CommandData.Data.Length == 26)
                {
                    // On success, buttonPressed is still Cancel, so after the UIP closes the loop
                    // does not repeat.
                    this.UipTools.Dialog.Progress.Hide(true, 2000);
                    //Pause for 2 seconds so the "Hart Revision switch Successful" progress bar is visible when the page closes
                    System.Threading.Thread.Sleep(2000);
                    this.UipTools.CloseUip();
                }
                else
                {
                    this.UipTools.Dialog.Progress.Hide(false, 2000);
                    //Change hart revision failed message
                    messageLine1 = ResourceManager.FindString("STR_ChangeHartRevisionFailedMsg");

                    // A reply of at least two data bytes keeps NoResponse when its first byte is 0
                    // and becomes DeviceError otherwise. A shorter reply becomes UnableToSend with
                    // response code 0.
                    Solmera65kCommandStatus commandStatus = Solmera65kCommandStatus.NoResponse;
                    int responseCode = 0;
                    if (response[0].CommandData.Data.Length >= 2)
                    {
                        //First byte holds the response code
                        responseCode = response[0].CommandData.Data[0];
                        if (responseCode != 0)
                        {
                            commandStatus = Solmera65kCommandStatus.DeviceError;
                        }
                        messageLine2 = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
                    }
                    else
                    {
                        commandStatus = Solmera65kCommandStatus.UnableToSend;
                        messageLine2 = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
                    }

                    // Status and code go into the third message line, for example DeviceError and
                    // 5. Choosing Retry repeats the whole attempt, while Abort or Ignore ends the
                    // method.
                    string messageLine4 = string.Format(ResourceManager.FindString("STR_ErrorChangingHartRevisionMsg"), commandStatus, responseCode);
                    //Retry? message
                    buttonPressed = this.UipTools.Dialog.Message.ShowModal(
                        messageLine1,
                        messageLine2,
                        messageLine4,
                        MessageButtonPreset.AbortRetryIgnore,
                       MessageIcon.Warning);
                }
            }
            while (buttonPressed == MessageResult.Retry);
        }

        #endregion
    }
}
