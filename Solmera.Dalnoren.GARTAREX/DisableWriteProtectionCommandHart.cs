/*
 * Restricts the HART write-protection command to the disable direction. It is enabled and acts
 * only while the device reports write protection, then runs the inherited routing, which still
 * stops at the safety mode warning.
 */
using System;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Disable write protection for HART, not regardless of setting.
	/// </summary>
	public class DisableWriteProtectionCommandHart : ChangeWriteProtectionCommandHart
	{
		public DisableWriteProtectionCommandHart()
		{
			Command = new RelayCommand<String>(DisableWriteProtectionCommandHartExecute, DisableWriteProtectionCommandHartCanExecute);
		}

		private void DisableWriteProtectionCommandHartExecute(String str)
		{
			if (((UipTools) this.UipTools).Device.Options.IsWriteProtected)
			{
				ChangeWriteProtectionSync();
			}
		}
		
		private Boolean DisableWriteProtectionCommandHartCanExecute(Object param)
		{
			return ((UipTools)this.UipTools).Device.Options.IsWriteProtected;
		}


	}
}
