/*
 * Offers only the disable direction for Fieldbus write protection. The command is enabled only
 * while the device reports write protection, and its worker delegates to the inherited toggle when
 * software protection is the cause. Hardware protection and block mode each show their own warning
 * instead. If none of the three flags is set, nothing happens.
 */
using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Disable write protection for Fieldbus, not regardless of setting.
	/// </summary>
	public class DisableWriteProtectionCommandFieldbus : ChangeWriteProtectionCommandFieldbus
	{
		public DisableWriteProtectionCommandFieldbus()
		{
			// The base constructor runs first, so this assignment replaces the toggle command it
			// created.
			Command = new RelayCommand<String>(DisableWriteProtectionCommandFieldbusExecute, DisableWriteProtectionCommandFieldbusCanExecute);
		}

		private void DisableWriteProtectionCommandFieldbusExecute(String str)
		{
			// Protection is checked here as well as in CanExecute, so a direct Execute on an
			// unprotected device does nothing.
			if (((UipTools)this.UipTools).Device.Options.IsWriteProtected)
			{
				System.Threading.ThreadPool.QueueUserWorkItem(delegate { this.DisableWriteProtectionSync(); });
			}
		}

		private Boolean DisableWriteProtectionCommandFieldbusCanExecute(Object param)
		{
			return ((UipTools)this.UipTools).Device.Options.IsWriteProtected;
		}
		private void DisableWriteProtectionSync()
		{
			String dialogTitle;
			String dialogMessage;
			if (((R5408DeviceOptions) ((UipTools) this.UipTools).Device.Options).IsWriteProtectedFieldbusHardware)
			{
				dialogTitle = ResourceManager.FindString("STR_CantChangeWriteProtection");
				dialogMessage = ResourceManager.FindString("STR_HardwareWriteProtectedMsg");
				UipTools.Dialog.Message.ShowModal(dialogTitle, dialogMessage, String.Empty,
					UI.Controls.Dialog.MessageButtonPreset.Ok, UI.Controls.Dialog.MessageIcon.Warning);

				return;
			}
			// With software protection set, the inherited flow takes its unlock branch.
			if (((R5408DeviceOptions) ((UipTools) this.UipTools).Device.Options).IsWriteProtectedFieldbusSoftware)
			{
				ChangeWriteProtectionSync();
				return;
			}
			if (((R5408DeviceOptions) ((UipTools) this.UipTools).Device.Options).IsWriteProtectedFieldbusBlockMode)
			{
				dialogTitle = ResourceManager.FindString("STR_DeviceIsInServiceMode");
				dialogMessage = ResourceManager.FindString("STR_ChangeWriteProtectionWhenInService");
				UipTools.Dialog.Message.ShowModal(dialogTitle, dialogMessage, String.Empty,
					UI.Controls.Dialog.MessageButtonPreset.Ok, UI.Controls.Dialog.MessageIcon.Warning);
				return;
			}
		}
	}
}
