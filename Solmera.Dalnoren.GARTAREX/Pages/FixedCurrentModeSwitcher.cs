/*
 * Switches the device output into and out of a fixed-current mode and records whether that mode is
 * on. Enable sends one Send65kCommand with the requested current, and Disable sends the same
 * command with zero, both at high queue priority. On an Ok status each method clears the progress
 * dialog text. On any other status it hides the progress dialog and shows a modal error whose hint
 * depends on the status. IsFixedCurrentModeActive is the shared state: Enable resets it before
 * sending, and Disable only contacts the device while it is set.
 */
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
	public class FixedCurrentModeSwitcher
	{
		public bool IsFixedCurrentModeActive { get; set; }

		public bool Enable(UipUiTools uipTools, uint current)
		{
			// Resetting first means a failed Enable reports the mode as off and returns false.
			IsFixedCurrentModeActive = false;
			Solmera65kCommandResult solmera65kCommandResult = uipTools.Device.Send65kCommand(1u, 12245933u, current, QueuePriority.High);
			if (solmera65kCommandResult.Status == Solmera65kCommandStatus.Ok)
			{
				// Only the text is cleared here; the progress dialog itself stays as the caller
				// left it.
				uipTools.Dialog.Progress.UpdateText(string.Empty);
				IsFixedCurrentModeActive = true;
			}
			else
			{
				string messageBoxHeader = ResourceManager.FindString("STR_SetDeviceOutputToFixedCurrentModeFailedMsg");
				string messageBoxText = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
				string messageBoxDetailedDescription = string.Format(ResourceManager.FindString("STR_ErrorSettingDeviceOutputToFixedCurrentMsg"), solmera65kCommandResult.Status, solmera65kCommandResult.DetailedStatus);
				// These two statuses point at the device rather than the link, so the hint asks to
				// check the device instead of the connection.
				if (solmera65kCommandResult.Status == Solmera65kCommandStatus.NoBackFromDevice || solmera65kCommandResult.Status == Solmera65kCommandStatus.CommandNotAllowed)
				{
					messageBoxText = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
				}
				uipTools.Dialog.Progress.Hide();
				uipTools.Dialog.Message.ShowModal(messageBoxHeader, messageBoxText, messageBoxDetailedDescription, MessageButtonPreset.Ok, MessageIcon.Error);
			}
			return IsFixedCurrentModeActive;
		}

		public bool Disable(UipUiTools uipTools)
		{
			bool result = true;
			// If the mode was never entered, Disable returns true without contacting the device.
			// On failure the flag stays set, so a later Disable sends the command again.
			if (IsFixedCurrentModeActive)
			{
				uipTools.Dialog.Progress.Show(ResourceManager.FindString("STR_ExitingFixedCurrentMode"));
				Solmera65kCommandResult solmera65kCommandResult = uipTools.Device.Send65kCommand(1u, 12245933u, 0u, QueuePriority.High);
				if (solmera65kCommandResult.Status == Solmera65kCommandStatus.Ok)
				{
					uipTools.Dialog.Progress.UpdateText(string.Empty);
					IsFixedCurrentModeActive = false;
				}
				else
				{
					result = false;
					string messageBoxHeader = ResourceManager.FindString("STR_ExitFixedCurrentModeFailedMsg");
					string messageBoxText = ResourceManager.FindString("STR_CheckConnectionAndTryAgainMsg");
					string messageBoxDetailedDescription = string.Format(ResourceManager.FindString("STR_ErrorExitingFixedCurrentModeMsg"), solmera65kCommandResult.Status, solmera65kCommandResult.DetailedStatus);
					if (solmera65kCommandResult.Status == Solmera65kCommandStatus.NoBackFromDevice || solmera65kCommandResult.Status == Solmera65kCommandStatus.CommandNotAllowed)
					{
						messageBoxText = ResourceManager.FindString("STR_CheckDeviceAndTryAgainMsg");
					}
					uipTools.Dialog.Progress.Hide();
					uipTools.Dialog.Message.ShowModal(messageBoxHeader, messageBoxText, messageBoxDetailedDescription, MessageButtonPreset.Ok, MessageIcon.Error);
				}
			}
			return result;
		}
	}
}
