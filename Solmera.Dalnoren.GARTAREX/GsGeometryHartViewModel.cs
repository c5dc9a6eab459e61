/*
 * HART geometry page that, after writing, reloads the range values when the reference height has
 * changed.
 */
namespace Solmera.Dalnoren.GARTAREX
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	using Solmera.Dalnoren.Framework;
	using Solmera.Dalnoren.UI;

	public class GsGeometryHartViewModel : GsGeometryViewModel
	{
		public GsGeometryHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
		{
		}

		protected override void ApplyChangesSync(Action operationCallback)
		{
			// Captured before ApplyChanges writes the edit, so the check reflects what the user
			// changed.
			var changeTankHeight = this.Parameters["PM_Tank-ReferenceHeight"].DisplayValueUpdated;

			this.Parameters.ApplyChanges(false);

			if (changeTankHeight)
			{
				// After a 2 s pause, the four level and ullage range parameters are invalidated
				// and then read again from the device at critical priority.
				Thread.Sleep(2000);

				var parametersToReload = new List<string>
					{
						"PM_RangeInfo-LevelAtLRV",
						"PM_RangeInfo-LevelAtURV",
						"PM_RangeInfo-UllageAtLRV",
						"PM_RangeInfo-UllageAtURV",
					};

				this.UipTools.Device.InvalidateParameters(parametersToReload);
				this.UipTools.Device.ReadParameters(parametersToReload, QueuePriority.Critical);
			}

			this.UnlockCommunication();
			if (operationCallback != null)
			{
				operationCallback();
			}
		}
	}
}
