/*
 * Shows one proof-test step in which the user compares a measured value with a reference, sees the
 * deviation and answers Yes or No. Load copies any edited measured value into its device
 * parameter, clears the answer when the value changed, and recomputes the deviation. A button
 * press raises ProofTestStepFinished with ProofTestStepIndex, which the root page records. While
 * the held fixed-current or smart-echo switcher reports an active mode, apply is allowed, and it
 * disables that mode before the base apply.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
	public class PtCalculatedValueViewModel : PtStepViewModelBase
	{
		private float calculatedDeviation;

		private bool isChoiceMade;

		public SelectableButtonsGroup Buttons { get; private set; }

		public ICommand SelectButton { get; }

		public IParameterViewModel MeasuredValueParameter { get; set; }

		public IParameterViewModel CalculatedDeviationParameter { get; set; }

		public IParameterViewModel LevelValueDerivedAnalogOutputParameter { get; set; }

		public LocalizedString Title { get; set; }

		public LocalizedString SubTitle { get; set; }

		public uint ProofTestStepIndex { get; set; }

		public LocalizedString CalculatedDeviationInfo { get; set; }

		public FixedCurrentModeSwitcher CurrentModeSwitcher { get; set; }

		public SmartEchoModeSwitcher SmartEchoModeSwitcher { get; set; }

		public override string Name => "PtCalculatedValue";

		public event ProofTestStepFinishedHandler ProofTestStepFinished;

		public PtCalculatedValueViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional = false)
			: base(uipTools, parentPage, isOptional)
		{
			// Each entry's number is what SelectButton passes back: 0 for Yes, 1 for No.
			List<SelectableButtonEntry> list = new List<SelectableButtonEntry>
			{
				new SelectableButtonEntry("STR_Yes", 0, ResourceManager.FindString("IMG_IconGreenCheckmark")),
				new SelectableButtonEntry("STR_No", 1, ResourceManager.FindString("IMG_IconRedCross"))
			};
			SelectableButtonEntry yesEntry = list[0];
			SelectableButtonEntry noEntry = list[1];
			// Both icons get the same 20 by 20 size.
			System.Windows.Size size = (noEntry.Size = new System.Windows.Size(20.0, 20.0));
			yesEntry.Size = size;
			Buttons = new SelectableButtonsGroup(list);
			SelectButton = new RelayCommand<int>(StepFinishedExecute);
		}

		public override void Translate()
		{
			Title.Translate();
			SubTitle.Translate();
			CalculatedDeviationInfo.Translate();
			Buttons.Translate();
			base.Translate();
		}

		public override void Load()
		{
			CheckIfMeasuredValueChanged();
			RecalculateDeviation();
			base.Load();
		}

		public override bool CanMoveToNextPage()
		{
			// Next stays blocked until an answer is chosen, and again after the measured value is
			// edited.
			return isChoiceMade && base.CanMoveToNextPage();
		}

		protected override bool ApplyChangesCommandCanExecute(object param)
		{
			bool isModeActive = false;
			// The fixed-current switcher is checked first, and the smart-echo one only when no
			// fixed-current switcher is set.
			if (CurrentModeSwitcher != null)
			{
				isModeActive = CurrentModeSwitcher.IsFixedCurrentModeActive;
			}
			else if (SmartEchoModeSwitcher != null)
			{
				isModeActive = SmartEchoModeSwitcher.IsSmartEchoModeActive;
			}
			return isModeActive || base.ApplyChangesCommandCanExecute(param);
		}

		protected override void ApplyChangesSync(Action operationCallback)
		{
			// Here the order is reversed: smart-echo is disabled when it is set, otherwise
			// fixed-current.
			if (SmartEchoModeSwitcher != null)
			{
				SmartEchoModeSwitcher.Disable();
			}
			else if (CurrentModeSwitcher != null)
			{
				CurrentModeSwitcher.Disable(base.UipTools);
			}
			base.ApplyChangesSync(operationCallback);
		}

		protected override bool CheckStatusError()
		{
			bool isModeActive = false;
			if (CurrentModeSwitcher != null)
			{
				isModeActive = CurrentModeSwitcher.IsFixedCurrentModeActive;
			}
			else if (SmartEchoModeSwitcher != null)
			{
				isModeActive = SmartEchoModeSwitcher.IsSmartEchoModeActive;
			}
			return isModeActive || base.CheckStatusError();
		}

		private void CheckIfMeasuredValueChanged()
		{
			// An edited measured or level-derived value is copied into its device parameter, and
			// the Yes/No selection is cleared so it must be given again for the new value.
			if (MeasuredValueParameter.DisplayValueUpdated || (LevelValueDerivedAnalogOutputParameter != null && LevelValueDerivedAnalogOutputParameter.DisplayValueUpdated))
			{
				if (LevelValueDerivedAnalogOutputParameter != null)
				{
					LevelValueDerivedAnalogOutputParameter.DeviceParameter.Value.SetDeviceValue(LevelValueDerivedAnalogOutputParameter.ValidatedDisplayValueConverted);
				}
				MeasuredValueParameter.DeviceParameter.Value.SetDeviceValue(MeasuredValueParameter.ValidatedDisplayValueConverted);
				isChoiceMade = false;
				Buttons.Select(-1);
			}
		}

		private void RecalculateDeviation()
		{
			// Deviation is the reference minus the measured value. The reference is the
			// level-derived output when present, else TargetOutputParameter; for example, target
			// 20 and measured 19.8 give about 0.2. If a value is null, the previous deviation
			// (initially 0) is written again.
			if (LevelValueDerivedAnalogOutputParameter != null)
			{
				if (MeasuredValueParameter.ValidatedDisplayValueConverted != null && LevelValueDerivedAnalogOutputParameter.ValidatedDisplayValueConverted != null)
				{
					calculatedDeviation = (float)LevelValueDerivedAnalogOutputParameter.ValidatedDisplayValueConverted - (float)MeasuredValueParameter.ValidatedDisplayValueConverted;
				}
			}
			else if (MeasuredValueParameter.ValidatedDisplayValueConverted != null && TargetOutputParameter.ValidatedDisplayValueConverted != null)
			{
				calculatedDeviation = (float)TargetOutputParameter.ValidatedDisplayValueConverted - (float)MeasuredValueParameter.ValidatedDisplayValueConverted;
			}
			CalculatedDeviationParameter.DeviceParameter.Value.SetDeviceValue(calculatedDeviation);
		}

		private void StepFinishedExecute(int result)
		{
			Buttons.Select(result);
			isChoiceMade = true;
			// Index 0 (Yes) counts as passed and any other index as failed.
			this.ProofTestStepFinished?.Invoke(this, new ProofTestStepFinishedArgs(ProofTestStepIndex, result == 0));
		}
	}
}
