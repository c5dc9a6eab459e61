/*
 * Routes a HART write-protection change to a page instead of writing to the device. Safety mode
 * blocks it with a warning, a protected device goes to the disable page, and an unprotected one
 * goes to the enable page.
 */
using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Change write protection command for HART and enable write protection check setting disabled
	/// </summary>
	public class ChangeWriteProtectionCommandHart : UiCommand
	{
		public ChangeWriteProtectionCommandHart()
		{
			Command = new RelayCommand<String>(ChangeWriteProtectionCommandHartExecute);
		}

		protected void ChangeWriteProtectionSync()
		{
			
			if (((R5408DeviceOptions) ((UipTools) this.UipTools).Device.Options).IsSafetyModeEnabled)
			{
				UipTools.Dialog.Message.ShowModal(ResourceManager.FindString("STR_DeviceIsInSafetyMode"),
					ResourceManager.FindString("STR_ChangeWriteProtectionWhenInSafety"), string.Empty,
					MessageButtonPreset.Ok, MessageIcon.Warning);
				return;
			}
			if (((UipTools) this.UipTools).Device.Options.IsWriteProtected)
			{
				UipTools.Navigation.ExecuteNavigate("WriteProtectionDisable", true);
				return;
			}
			UipTools.Navigation.ExecuteNavigate("WriteProtectionEnable", true);
		}
		private void ChangeWriteProtectionCommandHartExecute(String str)
		{
			// Runs synchronously on the calling thread, since the flow only reads options and
			// navigates.
			ChangeWriteProtectionSync();
		}
	}
}
