namespace Solmera.Dalnoren.GARTAREX
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Threading;
	using System.Windows.Input;
	using Framework;
	using UI;
	using UI.Controls.Dialog;

	/// <summary>
	/// Run Device Command View Model class.
	/// </summary>
	public class RunDeviceCommandViewModel : DevicePageBase
	{
		/// <summary>
		/// The run command.
		/// </summary>
		private readonly ICommand runCommand;

		/// <summary>
		/// Commands.
		/// </summary>
		private ObservableCollection<string> commands;

		/// <summary>
		/// The 65k command first argument.
		/// </summary>
		private string firstArgument;

		/// <summary>
		/// The 65k command second argument.
		/// </summary>
		private string secondArgument;

		/// <summary>
		/// Value - Selected command.
		/// </summary>
		private string selectedCommand;

		/// <summary>
		/// The Is command selected.
		/// </summary>
		private bool isCommandSelected;

		/// <summary>
		/// Value - Is first time command.
		/// </summary>
		private bool isFirstTimeCommand;

		/// <summary>
		/// Initializes a new instance of the <see cref="RunDeviceCommandViewModel"/> class.
		/// </summary>
		/// <param name="uipTools">The UIP Tools.</param>
		/// <param name="parentPage">The parent page.</param>
		public RunDeviceCommandViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
		{
			// The page title comes from this resource key.
			this.Label.Reference = "STR_DeviceCommand";

			// Add default command text to the commads.
			this.commands = new ObservableCollection<string>();

			// Get all commands.
			IDictionary<string, Solmera65kCommand> commands = ((ISolmeraFieldDevice)this.UipTools.Device).Solmera65kCommands;

			// A translated placeholder goes in at index 0, ahead of the device command names. It
			// counts as no command selected.
			this.commands.Add(ResourceManager.FindString("STR_SelectCommand"));

			// This flag is used to remove the default command if it exists
			this.isFirstTimeCommand = true;

			// Load the commands to the commands list
			foreach (string key in commands.Keys)
			{
				// Command names are listed in the dictionary's key enumeration order.
				this.commands.Add(key);
			}

			// Selecting the placeholder finds no command in the table, so UpdateArguments leaves
			// IsCommandSelected false.
			this.SelectedCommand = this.commands[0];
			this.IsCommandSelected = false;

			// Run command.
			this.runCommand = new RelayCommand<string>(this.RunCommandExecute, this.RunCommandCanExecute);
		}

		#region Properties

		/// <inheritdoc />
		public override string Name
		{
			get
			{
				return "RunDeviceCommand";
			}
		}

		/// <summary>
		/// Gets or sets the 65k Commands.
		/// </summary>
		public ObservableCollection<string> Commands
		{
			get
			{
				return this.commands;
			}

			set
			{
				this.Set("Commands", ref this.commands, value);
			}
		}

		/// <summary>
		/// Gets or sets the first argument of 65K Command.
		/// </summary>
		public string FirstArgument
		{
			get
			{
				return this.firstArgument;
			}

			set
			{
				this.Set("FirstArgument", ref this.firstArgument, value);
			}
		}

		/// <summary>
		/// Gets or sets the second argument of 65K Command.
		/// </summary>
		public string SecondArgument
		{
			get
			{
				return this.secondArgument;
			}

			set
			{
				this.Set("SecondArgument", ref this.secondArgument, value);
			}
		}

		/// <summary>
		/// Gets or sets the selected command.
		/// </summary>
		public string SelectedCommand
		{
			get
			{
				return this.selectedCommand;
			}

			set
			{
				this.Set("SelectedCommand", ref this.selectedCommand, value);
				// Every selection change reloads the argument defaults from the command table,
				// which replaces any argument text the user typed.
				this.UpdateArguments();
			}
		}

		/// <summary>
		/// Gets the run command.
		/// </summary>
		public ICommand RunCommand
		{
			get
			{
				return this.runCommand;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether is command selected.
		/// </summary>
		public bool IsCommandSelected
		{
			get
			{
				return this.isCommandSelected;
			}

			set
			{
				this.Set("IsCommandSelected", ref this.isCommandSelected, value);
			}
		}
		#endregion

		/// <inheritdoc />
		public override void Translate()
		{
			// Index 0 is rewritten only while no real command is selected. Otherwise index 0 could
			// be a device command name.
			if (!this.IsCommandSelected)
			{
				// The placeholder is re-read in the current language and reselected so the bound
				// selection shows the new text.
				this.Commands[0] = ResourceManager.FindString("STR_SelectCommand");
				this.SelectedCommand = this.commands[0];
			}

			base.Translate();
		}

		/// <summary>
		/// Updates the arguments.
		/// </summary>
		private void UpdateArguments()
		{
			// Get all commands.
			IDictionary<string, Solmera65kCommand> commands = ((ISolmeraFieldDevice)this.UipTools.Device).Solmera65kCommands;

			Solmera65kCommand cmd;
			// A null selection or the placeholder text finds no entry, which clears
			// IsCommandSelected.
			if (this.SelectedCommand != null && commands.TryGetValue(this.SelectedCommand, out cmd))
			{
				this.IsCommandSelected = true;
					
				// If the first argument is DWORD type, try to parse it else FLOAT convert 3 decimal pts
				if (cmd.FirstArgType == "DWORD")
				{
					uint fisrtArg;
					// If the parse fails the value stays 0, so an unreadable default is shown as
					// "0".
					uint.TryParse(cmd.FirstArgDefault, out fisrtArg);
					this.FirstArgument = string.Format("{0}", fisrtArg);
				}
				else if (cmd.FirstArgType == "FLOAT")
				{
					float firstArg;
					float.TryParse(cmd.FirstArgDefault, out firstArg);
					// FLOAT defaults are shown with three decimals. For example, "12.34567" is
					// shown as "12.346".
					this.FirstArgument = string.Format("{0:0.000}", firstArg);
				}

				// If the second argument is DWORD type, try to parse it else FLOAT convert 3 decimal pts
				if (cmd.SecondArgType == "DWORD")
				{
					uint secondArg;
					uint.TryParse(cmd.SecondArgDefault, out secondArg);
					this.SecondArgument = string.Format("{0}", secondArg);
				}
				else if (cmd.SecondArgType == "FLOAT")
				{
					float secondArg;
					float.TryParse(cmd.SecondArgDefault, out secondArg);
					this.SecondArgument = string.Format("{0:0.000}", secondArg);
				}

				if (this.isFirstTimeCommand)
				{
					// Remove matches by value, so only an entry equal to the current placeholder
					// translation is dropped.
					this.commands.Remove(ResourceManager.FindString("STR_SelectCommand"));
					this.RaisePropertyChanged("Commands");
				}
			}
			else
			{
				this.IsCommandSelected = false;
			}
		}

		/// <summary>
		/// The run command can execute.
		/// </summary>
		/// <param name="param"> Parameter.</param>
		/// <returns>The run command.</returns>
		private bool RunCommandCanExecute(object param)
		{
			// The command is enabled only after the selection has matched an entry in the device's
			// command table.
			return this.IsCommandSelected;
		}

		/// <summary>
		/// Execute the run command.
		/// </summary>
		/// <param name="str"> Parameter.</param>
		private void RunCommandExecute(string str = null)
		{
			// Progress is shown on the calling thread before queuing. RunCommandSync hides it on
			// every path.
			UipTools.Dialog.Progress.Show();
			ThreadPool.QueueUserWorkItem(_ => this.RunCommandSync());
		}

		/// <summary>
		/// Runs the synchronize command.
		/// </summary>
		private void RunCommandSync()
		{
			// Get all commands.
			IDictionary<string, Solmera65kCommand> commands = ((ISolmeraFieldDevice)this.UipTools.Device).Solmera65kCommands;

			Solmera65kCommand command;

			if (commands.TryGetValue(this.SelectedCommand, out command))
			{
				// An argument whose type is neither DWORD nor FLOAT is sent as 0 and counts as
				// valid.
				uint firstArg = 0;
				uint secondArg = 0;
				bool firstArgTryResult = true;
				bool secondArgTryResult = true;

				// If the first argument is DWORD type, try to parse it 
				// else if it is FLOAT convert float value to UINT value

				if (command.FirstArgType == "DWORD")
				{
					firstArgTryResult = uint.TryParse(this.FirstArgument, out firstArg);
				}
				else if (command.FirstArgType == "FLOAT")
				{
					float tempFirstArg;
					firstArgTryResult = float.TryParse(this.FirstArgument, out tempFirstArg);
					// A FLOAT argument is passed through RegistersData32 to become the 32-bit word
					// that is sent.
					RegistersData32 reg = new RegistersData32();
					reg.PutFloat(tempFirstArg);
					firstArg = reg.GetUInt32(0);
				}

				// If the second argument is DWORD type, try to parse it 
				// else if it is FLOAT convert float value to UINT value

				if (command.SecondArgType == "DWORD")
				{
					secondArgTryResult = uint.TryParse(this.SecondArgument, out secondArg);
				}
				else if (command.SecondArgType == "FLOAT")
				{
					float tempSecondArg;
					secondArgTryResult = float.TryParse(this.SecondArgument, out tempSecondArg);
					RegistersData32 reg = new RegistersData32();
					reg.PutFloat(tempSecondArg);
					secondArg = reg.GetUInt32(0);
				}

				// Both parse results are already known, so the non-short-circuit & changes
				// nothing. Either failure blocks the send.
				if (firstArgTryResult & secondArgTryResult)
				{
					// Send the command to the device.
					Solmera65kCommandResult result = ((ISolmeraFieldDevice)this.UipTools.Device).Send65kCommand(command.CommandNumber, firstArg, secondArg, QueuePriority.Low);
					// The success flag goes to Hide. A failure also gets a modal with the status
					// and detailed status.
					this.UipTools.Dialog.Progress.Hide(result.Status == Solmera65kCommandStatus.Success, 2000);

					// If command status is failed then show a message.
					if (result.Status != Solmera65kCommandStatus.Success)
					{
						string details =
							ResourceManager.FindString("STR_Command") + " " + this.SelectedCommand + "\n" +
							ResourceManager.FindString("STR_Status") + " = " + result.Status.ToString() + "\n" +
							ResourceManager.FindString("STR_DetailedStatus") + " = " + result.DetailedStatus.ToString();

						UipTools.Dialog.Message.ShowModal(
							ResourceManager.FindString("STR_FailedRunCommand"),
							ResourceManager.FindString("STR_FailedRunCommandDetails"),
							details,
							MessageButtonPreset.Ok, 
							MessageIcon.Warning);
					}
				}
				else
				{
					// If argument value out of bound then will show a message.
					UipTools.Dialog.Progress.Hide();

					// This generic text stays when both arguments fail. Exactly one failure picks
					// the matching specific message.
					string details = ResourceManager.FindString("STR_InvalidArguments");

					if (!firstArgTryResult)
					{
						if (secondArgTryResult)
						{
							details = ResourceManager.FindString("STR_InvalidFirstArgument");
						}
					}

					if (firstArgTryResult && !secondArgTryResult)
					{
						details = ResourceManager.FindString("STR_InvalidSecondArgument");
					}

					UipTools.Dialog.Message.ShowModal(
						ResourceManager.FindString("STR_65kCommandCannotBeExecuted"),
						details,
						string.Empty,
						MessageButtonPreset.Ok,
						MessageIcon.Warning);
				}
			}
			else
			{
				// A selection missing from the table only hides progress, and no message is shown.
				UipTools.Dialog.Progress.Hide();
			}
		}
	}
}
