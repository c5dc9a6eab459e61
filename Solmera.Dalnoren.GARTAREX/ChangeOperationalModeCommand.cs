/*
 * Opens the operational mode page only when the device is not write protected. Otherwise it shows
 * a warning, choosing the safety mode text when safety mode is enabled and the plain
 * write-protection text when it is not. No CanExecute is given, so the check happens at execution
 * time, on the calling thread.
 */
using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Command to change the operational mode.
	/// </summary>
	public class ChangeOperationalModeCommand : UiCommand
	{
		public ChangeOperationalModeCommand()
		{
			Command = new RelayCommand<String>(ChangeOperationalModeCommandExecute);
		}

		private void ChangeOperationalModeCommandExecute(String str)
		{
			if (((UipTools)this.UipTools).Device.Options.IsWriteProtected)
			{
				if (((R5408DeviceOptions)((UipTools)this.UipTools).Device.Options).IsSafetyModeEnabled)
				{
					UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_DeviceIsInSafetyMode"),
						ResourceManager.FindString("STR_ChangeWriteProtectionWhenInSafety"), String.Empty, 
						UI.Controls.Dialog.MessageButtonPreset.Ok, UI.Controls.Dialog.MessageIcon.Warning);
				}
				else
				{
					UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_DeviceIsWriteProtected"),
						ResourceManager.FindString("STR_ChangeOperationalModeWhenWriteProtected"), String.Empty, 
						UI.Controls.Dialog.MessageButtonPreset.Ok, UI.Controls.Dialog.MessageIcon.Warning);
				}
			}
			else
			{
				UipTools.Navigation.ExecuteNavigate("OperationalMode", true);
			}
		}
	}
}
