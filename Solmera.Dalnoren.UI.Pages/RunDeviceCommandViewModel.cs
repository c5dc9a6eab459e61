using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Lists the device's Solmera65kCommands behind a prompt entry and sends the selected one with
    /// two 32-bit arguments.
    /// </summary>
    public class RunDeviceCommandViewModel : DevicePageBase
    {
        #region fields
        /// <summary>
        /// RunCommand encapsulation
        /// </summary>
        /// <encapsulation cref="RunCommand"/>
        private readonly ICommand runCommand;
        /// <summary>
        /// true if it is first time to load view model's commands
        /// </summary>
        private readonly bool isFirstTimeCommand;

        /// <summary>
        /// commands of TRI device
        /// </summary>
        private ObservableCollection<string> commands;
        /// <summary>
        /// first argument of command
        /// </summary>
        private string firstArgument;
        /// <summary>
        /// second argument of command
        /// </summary>
        private string secondArgument;
        /// <summary>
        /// selected command in UI
        /// </summary>
        private string selectedCommand;
        /// <summary>
        /// checking command is selected
        /// </summary>
        private bool isCommandSelected;
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="RunDeviceCommandViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public RunDeviceCommandViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            Label.Reference = "STR_DeviceCommand";

            commands = new ObservableCollection<string>();
            Dictionary<string, Solmera65kCommand> d65Commands = UipTools.Device.Model.Solmera65kCommands;
            // The prompt is at index 0 and is not a command key. Selecting it at 199 therefore
            // leaves IsCommandSelected false and the run command disabled.
            commands.Add(ResourceManager.FindString("STR_SelectCommand"));
            isFirstTimeCommand = true;
            foreach (string commandName in d65Commands.Keys)
            {
                commands.Add(commandName);
            }

            SelectedCommand = commands[0];
            IsCommandSelected = false;

            // Initialize commands
            runCommand = new RelayCommand<string>(RunCommandExecute, RunCommandCanExecute);
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets the view unique name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public override string Name
        {
            get { return "RunDeviceCommand"; }
        }

        /// <summary>
        /// Gets or sets the commands of TRI device.
        /// </summary>
        /// <value>
        /// The commands of TRI device.
        /// </value>
        public ObservableCollection<string> Commands
        {
            get { return commands; }
            set { Set(nameof(Commands), ref commands, value); }
        }

        /// <summary>
        /// Gets or sets the first argument of command.
        /// </summary>
        /// <value>
        /// The first argument of command.
        /// </value>
        public string FirstArgument
        {
            get { return firstArgument; }
            set { Set(nameof(FirstArgument), ref firstArgument, value); }
        }

        /// <summary>
        /// Gets or sets the second argument of command
        /// </summary>
        /// <value>
        /// The second argument of command.
        /// </value>
        public string SecondArgument
        {
            get { return secondArgument; }
            set { Set(nameof(SecondArgument), ref secondArgument, value); }
        }

        /// <summary>
        /// Gets or sets the selected command in UI.
        /// </summary>
        /// <value>
        /// The selected command in UI.
        /// </value>
        public string SelectedCommand
        {
            get { return selectedCommand; }
            set 
            { 
                // The field must be set before UpdateArguments, which reads SelectedCommand.
                // Arguments are reset to the command defaults even when the same value is set
                // again.
                Set(nameof(SelectedCommand), ref selectedCommand, value);
                UpdateArguments();
            }
        }

        /// <summary>
        /// Gets the run command
        /// </summary>
        /// <value>
        /// The run command.
        /// </value>
        public ICommand RunCommand
        {
            get { return runCommand; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is command selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is command selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsCommandSelected
        {
            get { return isCommandSelected; }
            set { Set(nameof(IsCommandSelected), ref isCommandSelected, value); }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Translates this instance to the current localized language.
        /// </summary>
        public override void Translate()
        {
            // The prompt is still at index 0 only while nothing valid has been selected. After a
            // selection it has been removed, and index 0 is a real command that must not be
            // overwritten.
            if (!IsCommandSelected)
            {
                Commands[0] = ResourceManager.FindString("STR_SelectCommand");
                // Reselects the retranslated prompt so the view shows the text in the new
                // language.
                SelectedCommand = commands[0];
            }
            base.Translate();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Updates the arguments of command according to commands's type
        /// </summary>
        private void UpdateArguments()
        {
            Dictionary<string, Solmera65kCommand> d65Commands = UipTools.Device.Model.Solmera65kCommands;
            if (SelectedCommand != null && d65Commands.TryGetValue(SelectedCommand, out Solmera65kCommand command65k))
            {
                IsCommandSelected = true;
                if (command65k.FirstArgType == "DWORD")
                {
                    // A default that fails to parse shows as "0". Argument types other than DWORD
                    // and FLOAT leave the previous text in place.
                    uint.TryParse(command65k.FirstArgDefault, out uint argument);
                    FirstArgument = string.Format("{0}", argument);
                }
                else
                {
                    if (command65k.FirstArgType == "FLOAT")
                    {
                        float.TryParse(command65k.FirstArgDefault, out float floatArgument);
                        // FLOAT defaults show three decimals, for example "1.5" becomes "1.500".
                        FirstArgument = string.Format("{0:0.000}", floatArgument);
                    }
                }
                if (command65k.SecondArgType == "DWORD")
                {
                    uint.TryParse(command65k.SecondArgDefault, out uint argument);
                    SecondArgument = string.Format("{0}", argument);
                }
                else
                {
                    if (command65k.SecondArgType == "FLOAT")
                    {
                        float.TryParse(command65k.SecondArgDefault, out float floatArgument);
                        SecondArgument = string.Format("{0:0.000}", floatArgument);
                    }
                }
                // isFirstTimeCommand is set true and never changes, so every valid selection tries
                // this removal. Once the prompt is gone, Remove finds nothing.
                if (isFirstTimeCommand)
                {
                    // Removes by the current-language text, which matches index 0 because
                    // Translate replaces it with the same lookup.
                    commands.Remove(ResourceManager.FindString("STR_SelectCommand"));
                    RaisePropertyChanged(nameof(Commands));
                }
            }
            else
            {
                IsCommandSelected = false;
            }
        }

        /// <summary>
        /// Determines whether this instance can run &lt;c&gt;RunRegCommand&lt;/c&gt; method.
        /// </summary>
        /// <param name="param">Command parameter</param>
        /// <returns>
        ///   <c>true</c> if this instance can run this method; otherwise, <c>false</c>.
        /// </returns>
        private bool RunCommandCanExecute(object param)
        {
            // param is ignored. Running is allowed only while SelectedCommand is a known command
            // key.
            return IsCommandSelected;
        }

        /// <summary>
        /// Run command function
        /// </summary>
        /// <param name="str">string of command</param>
        private void RunCommandExecute(string str)
        {
            UipTools.Dialog.Progress.Show();
            // The device call runs on a pool thread so the progress dialog stays responsive.
            // RunCommandSync reads the bound properties from that thread.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                RunCommandSync();
            });
        }

        /// <summary>
        /// Runs the command sync.
        /// </summary>
        private void RunCommandSync()
        {
            Dictionary<string, Solmera65kCommand> dCommands = UipTools.Device.Model.Solmera65kCommands;
            if (dCommands.TryGetValue(SelectedCommand, out Solmera65kCommand command65K))
            {
                // Types other than DWORD and FLOAT send 0 and count as valid.
                uint arg1 = 0;
                uint arg2 = 0;
                bool firstValid = true;
                bool secondValid = true;
                if (command65K.FirstArgType == "DWORD")
                {
                    firstValid = uint.TryParse(FirstArgument, out arg1);
                }
                else if (command65K.FirstArgType == "FLOAT")
                {
                    firstValid = float.TryParse(FirstArgument, out float argument);
                    // The float goes through RegistersData32 to become the 32-bit argument sent to
                    // the device. When parsing fails it is not sent, because firstValid is false.
                    RegistersData32 regData = new RegistersData32();
                    regData.PutFloat(argument);
                    arg1 = regData.GetUInt32(0);
                }

                if (command65K.SecondArgType == "DWORD")
                {
                    secondValid = uint.TryParse(SecondArgument, out arg2);
                }
                else if (command65K.SecondArgType == "FLOAT")
                {
                    secondValid = float.TryParse(SecondArgument, out float argument);
                    RegistersData32 regData = new RegistersData32();
                    regData.PutFloat(argument);
                    arg2 = regData.GetUInt32(0);
                }

                if (firstValid && secondValid)
                {
                    Solmera65kCommandResult result65K = UipTools.Device.Send65kCommand(command65K.CommandNumber, arg1, arg2);
                    // The progress dialog always closes, with a success flag for OK. Any other
                    // status also shows the status and detailed status in a modal.
                    UipTools.Dialog.Progress.Hide(result65K.Status == Solmera65kCommandStatus.OK, 2000);
                    if (result65K.Status != Solmera65kCommandStatus.OK)
                    {
                        string message = ResourceManager.FindString("STR_Command") + " " + SelectedCommand + "\n" +
                        ResourceManager.FindString("STR_Status") + " = " + result65K.Status.ToString() + "\n" +
                        ResourceManager.FindString("STR_DetailedStatus") + " = " + result65K.DetailedStatus.ToString();

                        UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_FailedRunCommand"), ResourceManager.FindString("STR_FailedRunCommandDetails"),
                            message, MessageButtonPreset.OK, MessageIcon.Information);
                    }
                }
                else
                {
                    UipTools.Dialog.Progress.Hide();
                    string arguementIssue = ResourceManager.FindString("STR_InvalidArguments");
                    // Picks the message: only the first invalid gives the first-argument text, and
                    // first valid (so the second is invalid) gives the second-argument text. Both
                    // invalid keep the generic text.
                    if (!firstValid && secondValid)
                    {
                        arguementIssue = ResourceManager.FindString("STR_InvalidFirstArgument");
                    }
                    if (firstValid)
                    {
                        arguementIssue = ResourceManager.FindString("STR_InvalidSecondArgument");
                    }

                    UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_65kCommandCannotBeExecuted"),arguementIssue,
                        string.Empty, MessageButtonPreset.OK, MessageIcon.Information);
                }
            }
            else
            {
                // If the selection is no longer a known key, the dialog just closes and nothing is
                // sent.
                UipTools.Dialog.Progress.Hide();
            }
        }
        #endregion
    }
}
