/*
 * Holds one proof-test step's title, its pass flag, and the device, measured and deviation
 * parameters shown for it; the flag starts false unless given.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
	public class PtStepResult
	{
		public LocalizedString StepTitle { get; set; }

		public bool IsPassed { get; set; }

		public IParameterViewModel DeviceValue { get; set; }

		public IParameterViewModel MeasuredValue { get; set; }

		public IParameterViewModel CalculatedDeviation { get; set; }

		public PtStepResult(LocalizedString stepTitle, bool isPassed = false)
		{
			StepTitle = stepTitle;
			IsPassed = isPassed;
		}
	}
}
