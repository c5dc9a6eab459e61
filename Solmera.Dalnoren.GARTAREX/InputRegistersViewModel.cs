namespace Solmera.Dalnoren.GARTAREX
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Windows.Data;
	using System.Windows.Input;
	using Framework;
	using UI.Pages;
	using UI;
	using UI.Controls.Dialog;

	/// <summary>
	/// Input Registers View Model class.
	/// </summary>
	public class InputRegistersViewModel : DevicePageBase
	{
		/// <summary>
		/// The register collection.
		/// </summary>
		private readonly List<IRegister> registers;

		/// <summary>
		/// The register prefix list.
		/// </summary>
		private readonly List<string> blocks;

		/// <summary>
		/// The address of the register.
		/// </summary>
		private readonly IParameterViewModel regAddress;

		/// <summary>
		/// The number of registers.
		/// </summary>
		private readonly IParameterViewModel regCount;

		/// <summary>
		/// Show bit field details command.
		/// </summary>
		private readonly ICommand bitfieldDetailsCommand;

		/// <summary>
		/// The block selected.
		/// </summary>
		private string selectedBlock;

		/// <summary>
		/// Selected parameters.
		/// </summary>
		private ParameterCache localParameters;

		/// <summary>
		/// The filtered view.
		/// </summary>
		private ICollectionView registersView;

		/// <summary>
		/// The protect the view from unloaded value.
		/// </summary>
		private bool endEditMode;

		/// <summary>
		/// Selection between "filter by block" and "filter by range".
		/// </summary>
		private bool isShownByBlock = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="InputRegistersViewModel"/> class.
		/// </summary>
		/// <param name="uipTools"> The UIP tools.</param>
		/// <param name="parentPage"> The parent page.</param>
		public InputRegistersViewModel(UipUiTools uipTools, IPage parentPage)
			: base(uipTools, parentPage)
		{
			this.Label.Reference = "STR_InputRegisters";

			// Load input registers.
			IDictionary<string, IParameter> solmeraPrameters = this.UipTools.Device.GetAllParameters();
			this.registers = new List<IRegister>();

			// Only parameters that are registers of type RegisterInput are kept; all others are
			// ignored.
			foreach (KeyValuePair<string, IParameter> parameter in solmeraPrameters)
			{
				IRegister currRegister = parameter.Value as IRegister;
				RegisterType currRegisterType;

				if (currRegister != null)
				{
					currRegisterType = currRegister.RegisterInfo.RegisterType;
					if (currRegisterType == RegisterType.RegisterInput)
					{
						this.registers.Add(currRegister);
					}
				}
			}

			this.blocks = new List<string>();
			for (int i = 0; i < this.registers.Count; i++)
			{
				// A block name is the text before '-', taken only when the name holds exactly one
				// '-'. Names with no dash or several dashes add no block. Repeats are skipped, so
				// blocks keep first-seen order.
				string[] s = this.registers[i].Info.Name.Split('-');
				if (s.Count() == 2 && !this.blocks.Contains(s[0]))
				{
					this.blocks.Add(s[0]);
				}
			}

			if (this.blocks.Count() != 0)
			{
				// The first block becomes the default. When no name yields a block, SelectedBlock
				// stays null and refreshing by block shows nothing.
				this.SelectedBlock = this.blocks[0];
			}

			// Parameters that are shown on screen.
			this.localParameters = new ParameterCache(this.UipTools.Device);

			// Registers start address.
			IParameter regAddressParameter = null;
			regAddressParameter = ParameterFactory.Create(
				new ParameterInfo(
					"RegisterAddress",
					ParameterClass.Run,
					ParameterType.Native,
					4),
				new ValueParameterValidation<uint>(0, 65535, 1000));

			this.regAddress = new UnsignedIntegerParameterViewModel(regAddressParameter);
			this.regAddress.DeviceParameter.Value.SetDeviceValue(this.regAddress.DeviceParameter.Validation.GetDefaultValue());

			// Registers count.
			IParameter regCountParameter = null;
			regCountParameter = ParameterFactory.Create(
				new ParameterInfo(
					"RegisterCount",
					ParameterClass.Run,
					ParameterType.Native,
					4),
				new ValueParameterValidation<uint>(0, 65535, 10));

			this.regCount = new UnsignedIntegerParameterViewModel(regCountParameter);
			this.regCount.DeviceParameter.Value.SetDeviceValue(this.regCount.DeviceParameter.Validation.GetDefaultValue());

			// Open bitfield details.
			this.bitfieldDetailsCommand = new RelayCommand<object>(this.BitfieldDetailsCommandExecute);
		}

		#region Properties

		/// <inheritdoc />
		public override string Name
		{
			get
			{
				return "InputRegisters";
			}
		}

		/// <summary>
		/// Gets the register prefix list.
		/// </summary>
		public List<string> Blocks
		{
			get { return this.blocks; }
		}

		/// <summary>
		/// Gets the address of the register.
		/// </summary>
		public IParameterViewModel RegAddress
		{
			get { return this.regAddress; }
		}

		/// <summary>
		/// Gets the number of registers.
		/// </summary>
		public IParameterViewModel RegCount
		{
			get { return this.regCount; }
		}

		/// <summary>
		/// Gets show bit field details command.
		/// </summary>
		public ICommand BitfieldDetailsCommand
		{
			get { return this.bitfieldDetailsCommand; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether selection between "filter by block" and "filter by range".
		/// </summary>
		public bool IsShownByBlock
		{
			get
			{
				return this.isShownByBlock;
			}

			set
			{
				this.Set("IsShownByBlock", ref this.isShownByBlock, value);
			}
		}

		/// <summary>
		/// Gets or sets the block selected.
		/// </summary>
		public string SelectedBlock
		{
			get
			{
				return this.selectedBlock;
			}

			set
			{
				this.Set("SelectedBlock", ref this.selectedBlock, value);
			}
		}

		/// <summary>
		/// Gets the filtered view.
		/// </summary>
		public ICollectionView RegistersView
		{
			get
			{
				return this.registersView;
			}

			private set
			{
				this.Set("RegistersView", ref this.registersView, value);
			}
		}

		/// <summary>
		/// Gets the end status.
		/// </summary>
		public bool EndEditMode
		{
			get
			{
				return this.endEditMode;
			}

			private set
			{
				this.Set("EndEditMode", ref this.endEditMode, value);
			}
		}

		/// <inheritdoc />
		public override void Unload()
		{
			base.Unload();
			// The value is flipped rather than set, so every unload changes it and the view sees a
			// new value each time.
			this.EndEditMode = !this.EndEditMode;
		}
		#endregion

		#region Protected Methods

		/// <inheritdoc />
		public override bool CheckStatusError(ParameterErrorStatus errorStatus)
		{
			// Errors in the shown registers take priority; the base page is asked only when they
			// have none.
			bool hasError = this.localParameters.CheckStatusError(errorStatus);
			if (hasError)
			{
				return hasError;
			}
			else
			{
				return base.CheckStatusError(errorStatus);
			}
		}

		/// <inheritdoc />
		public override void Load()
		{
			R5408DisplayMaskHandler.AdjustDisplayMask(this.localParameters.Parameters.Values);
			base.Load();
		}

		/// <inheritdoc />
		protected override bool CheckStatusError()
		{
			bool hasError = this.localParameters.HasStatusError;
			if (hasError)
			{
				return hasError;
			}
			else
			{
				return base.CheckStatusError();
			}
		}

		/// <summary>
		/// Show progress screen.
		/// </summary>
		/// <param name="str"> Parameter.</param>
		protected override void ForceRefreshValuesCommandExecute(string str = null)
		{
			// The progress screen shown here is hidden again in ForceRefreshValuesCallback.
			this.UipTools.Dialog.Progress.Show();
			base.ForceRefreshValuesCommandExecute(str);
		}

		/// <inheritdoc />
		protected override void ForceRefreshValuesSync(Action operationCallback)
		{
			// Filter by block.
			if (this.isShownByBlock)
			{
				// With no block selected, nothing is rebuilt, and the previous cache and view stay
				// on screen.
				if (!string.IsNullOrEmpty(this.selectedBlock))
				{
					this.localParameters = new ParameterCache(this.UipTools.Device);

					// Registers are added in ascending address order, which is the order the view
					// shows them.
					foreach (IRegister reg in this.registers.OrderBy(r => r.RegisterInfo.Address))
					{
						// The dash is part of the match, so block "AB" does not pick up registers
						// named "ABC-x".
						if (reg.Info.Name.StartsWith(this.selectedBlock + "-"))
						{
							this.localParameters.AddParameter(reg);
						}
					}

					this.RegistersView = CollectionViewSource.GetDefaultView(this.localParameters.Parameters.Values.ToList());
					this.localParameters.ForceRefresh();
				}
			}

			// Filter by range.
			else
			{
				// Both values are validated to 0..65535, so they fit in UInt16.
				UInt16 currRegAddr = Convert.ToUInt16(this.regAddress.ValidatedDisplayValue);
				UInt16 currRegCount = Convert.ToUInt16(this.regCount.ValidatedDisplayValue);
				UInt32 lastRegAddr;

				// Regcount 0 is shown as 1
				if (currRegCount == 0)
				{
					currRegCount = 1;
				}

				// Addresses step by 2 per register, so the last address is start + 2 × (count −
				// 1). For example, start 1000 and count 10 give 1018. The sum is done in 32 bits,
				// so a large start and count cannot wrap; the result is then capped at
				// UInt16.MaxValue.
				lastRegAddr = currRegAddr + (2 * (((uint)currRegCount) - 1));
				if (lastRegAddr > UInt16.MaxValue)
				{
					lastRegAddr = UInt16.MaxValue;
				}

				this.localParameters = new ParameterCache(this.UipTools.Device);

				foreach (IRegister reg in this.registers.OrderBy(r => r.RegisterInfo.Address))
				{
					if (reg.RegisterInfo.Address >= currRegAddr && reg.RegisterInfo.Address <= lastRegAddr)
					{
						this.localParameters.AddParameter(reg);
					}
				}

				this.RegistersView = CollectionViewSource.GetDefaultView(this.localParameters.Parameters.Values.ToList());
				this.localParameters.ForceRefresh();
			}

			R5408DisplayMaskHandler.AdjustDisplayMask(this.localParameters.Parameters.Values);

			// The base refresh runs last, after the cache is rebuilt and its display masks are
			// adjusted.
			base.ForceRefreshValuesSync(operationCallback);
		}

		/// <inheritdoc />
		protected override void ForceRefreshValuesCallback()
		{
			// After the refresh, the shown address and count are stored as device values, so the
			// next edit compares against what was last used.
			this.RegAddress.DeviceParameter.Value.SetDeviceValue(this.RegAddress.ValidatedDisplayValue);
			this.RegCount.DeviceParameter.Value.SetDeviceValue(this.RegCount.ValidatedDisplayValue);
			this.UipTools.Dialog.Progress.Hide();

			base.ForceRefreshValuesCallback();
		}

		/// <inheritdoc />
		protected override bool ForceRefreshValuesCommandCanExecute(object param)
		{
			// Refresh stays disabled while the address or count fails validation, because the
			// range refresh converts both values.
			return !this.IsCommunicationBusy && !this.RegAddress.ErrorStatus.Validation.IsSet && !this.RegCount.ErrorStatus.Validation.IsSet;
		}

		/// <inheritdoc />
		protected override bool ApplyChangesCommandCanExecute(object param)
		{
			// This page only reads registers, so Apply is never enabled.
			return false;
		}

		/// <inheritdoc />
		protected override bool CheckValidationError()
		{
			bool hasError = this.localParameters.HasValidationError;

			if (hasError)
			{
				return hasError;
			}
			else
			{
				return base.CheckValidationError();
			}
		}

		/// <inheritdoc />
		protected override bool CheckValuesUpdated()
		{
			bool hasError = this.localParameters.HasValuesUpdated;

			if (hasError)
			{
				return hasError;
			}
			else
			{
				return base.CheckValuesUpdated();
			}
		}

		/// <inheritdoc />
		protected override bool CheckUnsavedChanges()
		{
			bool hasError = this.localParameters.HasValuesUpdated;

			if (hasError)
			{
				return hasError;
			}
			else
			{
				return base.CheckUnsavedChanges();
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Executes the bit field details command..
		/// </summary>
		/// <param name="parameter">Command Parameter.</param>
		private void BitfieldDetailsCommandExecute(object parameter)
		{
			if (parameter != null)
			{
				BitfieldParameterViewModel param = parameter as BitfieldParameterViewModel;
				if (param != null)
				{
					// Refresh the value when corrupt (Could be a failed or not-updated online value).
					if (param.ErrorStatus.Validation.IsSet)
					{
						// A value with a validation error is read again before the details dialog
						// opens.
						param.RefreshValue();
					}

					string displayValue = param.DisplayValue;

					IDialogPage page = new BitfieldDetailsViewModel(this.UipTools, this, param, true);
					this.UipTools.Dialog.ShowModal(page);
				}
			}
		}
		#endregion
	}
}
