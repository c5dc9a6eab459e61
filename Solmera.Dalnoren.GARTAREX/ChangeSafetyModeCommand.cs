/*
 * Routes a safety mode change by write-protection state. On an unprotected device, operational
 * mode 0 gets the BPCS warning and any other mode goes to the enable page. On a protected device,
 * the disable page opens only if safety mode is already on; otherwise a write-protection warning
 * is shown.
 */
using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
	public class ChangeSafetyModeCommand : UiCommand
	{
		public ChangeSafetyModeCommand()
		{
			Command = new RelayCommand<String>(ChangeSafetyModeCommandExecute);
		}

		private void ChangeSafetyModeCommandExecute(String str)
		{
			if (!((UipTools)this.UipTools).Device.Options.IsWriteProtected)
			{
				// Options are cast to R5408DeviceOptions, so any other options type throws
				// InvalidCastException here.
				if (((R5408DeviceOptions) ((UipTools) this.UipTools).Device.Options).OperationalMode == 0)
				{
					UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_DeviceIsInBPCS"),
						ResourceManager.FindString("STR_ChangeSafetyModeWhenInBPCS"), string.Empty,
						UI.Controls.Dialog.MessageButtonPreset.Ok, UI.Controls.Dialog.MessageIcon.Warning);
				}
				else
				{
					UipTools.Navigation.ExecuteNavigate("SafetyModeEnable", true);
				}
				
			}
			else
			{
				if (((R5408DeviceOptions) ((UipTools) this.UipTools).Device.Options).IsSafetyModeEnabled)
				{
					UipTools.Navigation.ExecuteNavigate("SafetyModeDisable", true);
				}
				else
				{
					UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_DeviceIsWriteProtected"),
						ResourceManager.FindString("STR_ChangeSafetyModeWhenWriteProtected"), String.Empty,
						UI.Controls.Dialog.MessageButtonPreset.Ok, UI.Controls.Dialog.MessageIcon.Warning);
				}
			}
		}
	}
}
