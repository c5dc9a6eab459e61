/*
 * Carries a proof-test step's index and whether it passed when that step finishes.
 */
using System;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
	public class ProofTestStepFinishedArgs : EventArgs
	{
		public uint StepIndex { get; }

		public bool IsPassed { get; }

		public ProofTestStepFinishedArgs(uint stepIndex, bool isPassed)
		{
			StepIndex = stepIndex;
			IsPassed = isPassed;
		}
	}
}
