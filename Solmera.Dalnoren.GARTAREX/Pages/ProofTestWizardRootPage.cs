/*
 * Drives a proof-test wizard: it walks its nested pages, keeps a pass flag per step in Results,
 * and writes the overall outcome to the device at the end. Step pages report through
 * OnStepFinished, and OnProofTestFinished folds all flags into one result and writes it with
 * ResultWriter, retrying on request. Closing or leaving the wizard disables the fixed-current or
 * smart-echo mode that IsSmartEchoTest selects. Before that, leaving goes through ProduceExit,
 * which asks for confirmation unless the last page is reached or an exit was forced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
	public abstract class ProofTestWizardRootPage : WizardRootPageWithNested
	{
		protected const string TargetOutput4mAParameterName = "TargetOutput4mA";

		protected const string TargetOutput20mAParameterName = "TargetOutput20mA";

		protected const string MeasuredOutput4mAParameterName = "MeasuredOutput4mA";

		protected const string MeasuredOutput20mAParameterName = "MeasuredOutput20mA";

		protected const string CalculatedDeviation4mAParameterName = "CalculatedDeviation4mA";

		protected const string CalculatedDeviation20mAParameterName = "CalculatedDeviation20mA";

		protected const string IndependentLevelMeasuredParameterName1 = "MeasuredLevel1";

		protected const string CalculatedDeviationLevelParameterName1 = "CalculatedDeviationLevel1";

		protected const string IndependentLevelMeasuredParameterName2 = "MeasuredLevel2";

		protected const string CalculatedDeviationLevelParameterName2 = "CalculatedDeviationLevel2";

		protected const string LocalLevel1Parameter = "LocalLevel1Parameter";

		protected const string LocalLevel2Parameter = "LocalLevel2Parameter";

		protected const string LocalMinimumLevelChangeParameter = "LocalMinimumLevelChangeParameter";

		protected const float TargetOutput4mA = 4f;

		protected const float TargetOutput20mA = 20f;

		protected const uint AlertsCountMask = 4127707863u;

		private bool isCancelVisible;

		private bool forceProofTestExit;

		protected Dictionary<int, uint> AlertMap { get; } = new Dictionary<int, uint>
		{
			{
				1,
				1174896640u
			},
			{
				2,
				16384u
			},
			{
				3,
				2952790016u
			},
			{
				4,
				4823u
			}
		};


		public bool IsSmartEchoTest { get; set; }

		public override List<PathElement> BreadcrumbsLabels => new List<PathElement>
		{
			new PathElement(base.Label.Reference, false)
			{
				Index = 50,
				IsLast = true
			}
		};

		public bool IsCancelVisible
		{
			get
			{
				return isCancelVisible;
			}
			set
			{
				Set("IsCancelVisible", ref isCancelVisible, value);
			}
		}

		public PtStepResult[] Results { get; set; }

		protected ParameterCache LocalParameters { get; set; }

		protected FixedCurrentModeSwitcher CurrentModeSwitcher { get; set; }

		protected SmartEchoModeSwitcher SmartEchoModeSwitcher { get; set; }

		protected PtResultWriter ResultWriter { get; set; }

		protected PtType ProofTestType { get; set; }

		/// <summary>
		/// LocalParameters must exist before InitLocalParameters refreshes it. That method is
		/// virtual and called here, so an override runs before the derived constructor body.
		/// </summary>
		protected ProofTestWizardRootPage(UipUiTools uipTools, IPage parentPage)
			: base(uipTools, parentPage)
		{
			LocalParameters = new ParameterCache(uipTools.Device);
			CurrentModeSwitcher = new FixedCurrentModeSwitcher();
			SmartEchoModeSwitcher = new SmartEchoModeSwitcher(base.UipTools);
			ResultWriter = new PtResultWriter();
			InitDeviceParameters();
			InitLocalParameters();
		}

		/// <summary>
		/// The current page first tries to advance inside itself; if that works on a steps page,
		/// its inner page is refreshed and nothing else happens. Otherwise, below the last page,
		/// pending changes are applied instead of switching whenever they can be. On the last page
		/// the wizard navigates back. The method returns true in every case.
		/// </summary>
		public override bool MoveToNextPage()
		{
			if (((IWizardPage)base.CurrentPage).MoveToNextPage())
			{
				PtStepsViewModel ptStepsViewModel = base.CurrentPage as PtStepsViewModel;
				if (ptStepsViewModel != null)
				{
					((DevicePageBase)ptStepsViewModel.CurrentPage).RefreshValuesCommand.Execute(string.Empty);
					return true;
				}
			}
			if (base.Pages.IndexOf(base.CurrentPage) < base.Pages.Count - 1)
			{
				if (ApplyChangesCommandCanExecute(null))
				{
					ApplyChangesCommandExecute(string.Empty);
				}
				else
				{
					SwitchToNextPage();
				}
			}
			else if (base.Pages.IndexOf(base.CurrentPage) == base.Pages.Count - 1)
			{
				base.UipTools.Navigation.ExecuteNavigateBack();
			}
			return true;
		}

		public override bool MoveToPreviousPage()
		{
			if (((IWizardPage)base.CurrentPage).MoveToPreviousPage())
			{
				PtStepsViewModel ptStepsViewModel = base.CurrentPage as PtStepsViewModel;
				if (ptStepsViewModel != null)
				{
					// Going back inside a steps page lowers StepIndex by one. MoveToNextPage
					// leaves StepIndex alone; IncreaseStepIndex is the public way to raise it.
					base.StepIndex--;
					((DevicePageBase)ptStepsViewModel.CurrentPage).RefreshValuesCommand.Execute(string.Empty);
					return true;
				}
			}
			if (CanMoveToPreviousPage())
			{
				SwitchToPreviousPage();
			}
			return true;
		}

		public override void Close(bool silentMode)
		{
			if (IsSmartEchoTest)
			{
				DisableSmartEchoMode();
			}
			else
			{
				DisableFixedCurrentMode();
			}
			base.Close(silentMode);
		}

		public override bool CheckNavigateOutConfirmation()
		{
			// With this flag set, the wizard is left without a question and without disabling
			// either mode.
			if (SmartEchoTestHelper.SkipNavigateOutConfirmationCheck)
			{
				return true;
			}
			if (!ProduceExit())
			{
				return false;
			}
			if (IsSmartEchoTest)
			{
				DisableSmartEchoMode();
			}
			else
			{
				DisableFixedCurrentMode();
			}
			// Disabling a mode can leave the progress dialog visible, so it is hidden before the
			// base check runs.
			base.UipTools.Dialog.Progress.Hide();
			return base.CheckNavigateOutConfirmation();
		}

		public override bool CheckNavigateBackConfirmation()
		{
			if (!ProduceExit())
			{
				return false;
			}
			if (IsSmartEchoTest)
			{
				DisableSmartEchoMode();
			}
			else
			{
				DisableFixedCurrentMode();
			}
			base.UipTools.Dialog.Progress.Hide();
			return base.CheckNavigateBackConfirmation();
		}

		public void IncreaseStepIndex()
		{
			base.StepIndex++;
		}

		public void SwitchToNext()
		{
			SwitchToNextPage();
		}

		/// <summary>
		/// StepIndex is used directly as an array index, so it must lie within Results; for
		/// example, StepIndex 2 sets the third entry.
		/// </summary>
		public void OnStepFinished(object sender, ProofTestStepFinishedArgs stepResult)
		{
			Results[(int)stepResult.StepIndex].IsPassed = stepResult.IsPassed;
		}

		public void OnProofTestFinished()
		{
			base.UipTools.Dialog.Progress.Show();
			// The test passes only if every step passed; with an empty Results, All returns true.
			bool flag = Results.All((PtStepResult result) => result.IsPassed);
			uint serialNo = (uint)base.Parameters["DeviceInfo-SerialNo"].ValidatedDisplayValueConverted;
			string messageBoxHeader = ResourceManager.FindString("STR_ProofTestResultsWritingFailed");
			string messageBoxText = ResourceManager.FindString("STR_ProofTestResultsWritingError");
			MessageResult messageBoxResult = MessageResult.Retry;
			// The write repeats while the user picks Retry, and a successful write ends the loop
			// with Ok.
			while (messageBoxResult == MessageResult.Retry)
			{
				base.UipTools.Dialog.Progress.Show();
				if (ResultWriter.Write(base.UipTools, ProofTestType, DateTime.Now, flag, serialNo))
				{
					messageBoxResult = MessageResult.Ok;
					break;
				}
				messageBoxResult = base.UipTools.Dialog.Message.ShowModal(messageBoxHeader, messageBoxText, string.Empty, MessageButtonPreset.CloseRetry, MessageIcon.Error);
			}
			base.UipTools.Dialog.Progress.Hide();
			// Close sets forceProofTestExit so ProduceExit skips its question during the
			// navigation back.
			if (messageBoxResult == MessageResult.Close)
			{
				forceProofTestExit = true;
				base.UipTools.Navigation.ExecuteNavigateBack();
			}
		}

		public override void Translate()
		{
			PtStepResult[] results = Results;
			foreach (PtStepResult ptStepResult in results)
			{
				ptStepResult.StepTitle.Translate();
			}
			base.Translate();
		}

		protected override void Initialize()
		{
			foreach (IPage page in base.Pages)
			{
				// A nested wizard adds its inner page count and any other page adds one. For
				// example, pages [step, nested wizard of 4, summary] add 1 + 4 + 1 = 6.
				StepCount += (((page as WizardRootPageBase) != null) ? ((WizardRootPageBase)page).Pages.Count : 1);
			}
			base.CurrentPage = base.Pages[0];
			base.StepIndex = 1;
			base.Initialize();
		}

		protected void InitDeviceParameters()
		{
			base.Parameters.AddParameter("DeviceInfo-SerialNo", ParameterHandling.ShowAndUpdateValue);
		}

		protected virtual void InitLocalParameters()
		{
			LocalParameters.Refresh();
		}

		protected override void RefreshValuesCallback()
		{
			// Cancel is hidden only on the summary page.
			IsCancelVisible = !(base.CurrentPage is PtSummaryViewModel);
			base.RefreshValuesCallback();
		}

		private void DisableFixedCurrentMode()
		{
			// Parameters are reloaded only after the device confirmed leaving the mode.
			if (CurrentModeSwitcher.Disable(base.UipTools))
			{
				base.Parameters.Refresh();
			}
		}

		private void DisableSmartEchoMode()
		{
			if (SmartEchoModeSwitcher.Disable())
			{
				base.Parameters.Refresh();
			}
		}

		private bool ProduceExit()
		{
			// There is no question on the last page or after a forced exit; any answer but Yes
			// cancels leaving.
			if (!forceProofTestExit && base.Pages.IndexOf(base.CurrentPage) != base.Pages.Count - 1)
			{
				string messageBoxHeader = ResourceManager.FindString("STR_ProofTestIsInProgress");
				string messageBoxText = ResourceManager.FindString("STR_AreYouSureToExitProofTest");
				string messageBoxDetailedDescription = string.Empty;
				MessageResult messageBoxResult = base.UipTools.Dialog.Message.ShowModal(messageBoxHeader, messageBoxText, messageBoxDetailedDescription, MessageButtonPreset.YesNo, MessageIcon.Question);
				if (messageBoxResult != MessageResult.Yes)
				{
					return false;
				}
			}
			return true;
		}
	}
}
