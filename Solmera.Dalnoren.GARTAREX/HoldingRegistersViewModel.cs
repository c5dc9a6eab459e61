namespace Solmera.Dalnoren.GARTAREX
{
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Controls.Dialog;
    using Solmera.Dalnoren.UI.Pages;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// Device page listing holding registers, either by name block or by an address range built
    /// from RegAddress and RegCount.
    /// </summary>
    public class HoldingRegistersViewModel : DevicePageBase
    {
        private readonly List<IRegister> registers;

        private readonly List<string> blocks;

        private readonly IParameterViewModel regAddress;

        private readonly IParameterViewModel regCount;

        private readonly ICommand bitfieldDetailsCommand;

        private string selectedBlock;

        private ParameterCache localParameters;

        private ICollectionView registersView;

        private bool isShownByBlock = true;  // NOTE: the View INITIALLY displays Registers BY BLOCK

        private bool endEditMode;

        public HoldingRegistersViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_HoldingRegisters";

            // extract Registers (only RegisterType.Holding_Register)
            var parameters = this.UipTools.Device.GetAllParameters();
            this.registers = new List<IRegister>();

            foreach (var parameter in parameters)
            {
                var register = parameter.Value as IRegister;

                if (register != null && register.RegisterInfo.RegisterType == RegisterType.Holding_Register)
                {
                    this.registers.Add(register);
                }
            }

            // extract Blocks
            this.blocks = new List<string>();

            for (var i = 0; i < this.registers.Count; i++)
            {
                // A block is the part before the '-' in names with exactly one '-'. For example
                // "Cfg-Baud" yields "Cfg", while "A-B-C" yields no block. Blocks keep the order of
                // first appearance.
                var groups = this.registers[i].Info.Name.Split('-');

                if (groups.Count() == 2 && !this.blocks.Contains(groups[0]))
                {
                    this.blocks.Add(groups[0]);
                }
            }

            // select first Block
            if (this.blocks.Count() != 0)
            {
                // With no blocks, SelectedBlock stays null and a by-block refresh does nothing.
                this.SelectedBlock = this.blocks[0];
            }

            // initialize local Parameters
            this.localParameters = new ParameterCache(this.UipTools.Device);
            var info = new ParameterInfo("RegisterAddress", ParameterClass.ReadWrite, ParameterType.UnsignedInteger, 4);
            var validation = new ValueParameterValidation<uint>(0, 65535, 1000);
            var parameter1 = ParameterFactory.Create(info, validation);
            this.regAddress = new UnsignedIntegerParameterViewModel(parameter1);
            this.regAddress.DeviceParameter.Value.SetDeviceValue(this.regAddress.DeviceParameter.Validation.GetDefaultValue());
            info = new ParameterInfo("RegisterCount", ParameterClass.ReadWrite, ParameterType.UnsignedInteger, 4);
            validation = new ValueParameterValidation<uint>(0, 65535, 10);
            var parameter2 = ParameterFactory.Create(info, validation);
            this.regCount = new UnsignedIntegerParameterViewModel(parameter2);
            this.regCount.DeviceParameter.Value.SetDeviceValue(this.regCount.DeviceParameter.Validation.GetDefaultValue());

            // commands
            this.bitfieldDetailsCommand = new RelayCommand<object>(this.BitfieldDetailsCommandExecute);
        }

        public override string Name
        {
            get
            {
                return "HoldingRegisters";
            }
        }

        public List<string> Blocks
        {
            get
            {
                return this.blocks;
            }
        }

        public IParameterViewModel RegAddress
        {
            get
            {
                return this.regAddress;
            }
        }

        public IParameterViewModel RegCount
        {
            get
            {
                return this.regCount;
            }
        }

        public ICommand BitfieldDetailsCommand
        {
            get
            {
                return this.bitfieldDetailsCommand;
            }
        }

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

        public override void Unload()
        {
            base.Unload();

            // The value is toggled rather than set, so every Unload raises a change notification.
            // Bound views react to the change, not to the value.
            this.EndEditMode = !this.EndEditMode;
        }

        public override bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            var hasStatusError = this.localParameters.CheckStatusError(errorStatus);

            if (!hasStatusError)
            {
                hasStatusError = base.CheckStatusError(errorStatus);
            }

            return hasStatusError;
        }

        public override void Load()
        {
            R5408DisplayMaskHandler.AdjustDisplayMask(this.localParameters.Parameters.Values);
            base.Load();
        }

        protected override bool CheckStatusError()
        {
            var hasStatusError = this.localParameters.HasStatusError;

            if (!hasStatusError)
            {
                hasStatusError = base.CheckStatusError();
            }

            return hasStatusError;
        }

        protected override void ForceRefreshValuesCommandExecute(string str)
        {
            // Hidden again in ForceRefreshValuesCallback.
            this.UipTools.Dialog.Progress.Show();
            base.ForceRefreshValuesCommandExecute(str);
        }

        protected override void ForceRefreshValuesSync(Action operationCallback)
        {
            // recreate LocalParameters and refresh their values
            if (this.isShownByBlock)
            {
                if (!string.IsNullOrEmpty(this.selectedBlock))
                {
                    // A new cache replaces the old one, so pending edits in the previous cache are
                    // not carried over.
                    this.localParameters = new ParameterCache(this.UipTools.Device);

                    // apply Block filter
                    var filtered = from register in this.registers orderby register.RegisterInfo.Address select register;

                    foreach (var register in filtered)
                    {
                        // Matching on block + "-" keeps "Cfg" from matching "Cfg2-X". Names with
                        // more dashes, such as "Cfg-A-B", still match even though they create no
                        // block.
                        if (register.Info.Name.StartsWith(this.selectedBlock + "-"))
                        {
                            this.localParameters.AddParameter(register);
                        }
                    }

                    this.RegistersView = CollectionViewSource.GetDefaultView(this.localParameters.Parameters.Values.ToList());
                    this.localParameters.ForceRefresh();
                }
            }
            else
            {
                // compute address limits
                ushort registerAddress = Convert.ToUInt16(this.regAddress.ValidatedDisplayValue);
                ushort registerCount = Convert.ToUInt16(this.regCount.ValidatedDisplayValue);

                // A count of 0 is treated as 1, so the range always holds at least the start
                // address.
                if (registerCount == 0)  // NOTE: to preserve functionality of the device when RegCount is equal to 0
                {
                    registerCount = 1;
                }

                // Registers are taken as 2 addresses apart, computed in uint so the sum cannot
                // wrap. Address 1000 with count 10 gives 1018, and 65534 with count 10 gives
                // 65552, clamped to 65535.
                uint registerUpperAddress = registerAddress + 2U * (registerCount - 1U);

                if (registerUpperAddress > 65535)
                {
                    registerUpperAddress = 65535;
                }

                // update LocalParameters
                this.localParameters = new ParameterCache(this.UipTools.Device);

                // apply Addresses filter
                var filtered = from register in this.registers orderby register.RegisterInfo.Address select register;

                foreach (var register in filtered)
                {
                    // Both bounds are inclusive.
                    if (register.RegisterInfo.Address >= registerAddress && register.RegisterInfo.Address <= registerUpperAddress)
                    {
                        this.localParameters.AddParameter(register);
                    }
                }

                this.RegistersView = CollectionViewSource.GetDefaultView(this.localParameters.Parameters.Values.ToList());
                this.localParameters.ForceRefresh();
            }

            R5408DisplayMaskHandler.AdjustDisplayMask(this.localParameters.Parameters.Values);
            base.ForceRefreshValuesSync(operationCallback);
        }

        protected override void ForceRefreshValuesCallback()
        {
            // Writes the entered address and count back as device values, so these fields no
            // longer show as changed after a refresh.
            this.RegAddress.DeviceParameter.Value.SetDeviceValue(this.RegAddress.ValidatedDisplayValue);
            this.RegCount.DeviceParameter.Value.SetDeviceValue(this.RegCount.ValidatedDisplayValue);
            this.UipTools.Dialog.Progress.Hide();
            base.ForceRefreshValuesCallback();
        }

        protected override bool ForceRefreshValuesCommandCanExecute(object param)
        {
            // Refresh is blocked while communication is busy or while either filter field is
            // invalid.
            return !this.IsCommunicationBusy && !this.RegAddress.ErrorStatus.Validation.IsSet && !this.RegCount.ErrorStatus.Validation.IsSet;
        }

        protected override void ApplyChangesSync(Action operationCallback)
        {
            this.localParameters.ApplyChanges(false);
            base.ApplyChangesSync(operationCallback);
        }

        protected override void DiscardChangesSync()
        {
            this.localParameters.DiscardChanges();
            base.DiscardChangesSync();
        }

        protected override bool CheckValidationError()
        {
            var hasValidationError = this.localParameters.HasValidationError;

            if (!hasValidationError)
            {
                hasValidationError = base.CheckValidationError();
            }

            return hasValidationError;
        }

        protected override bool CheckValuesUpdated()
        {
            var hasValuesUpdated = this.localParameters.HasValuesUpdated;

            if (!hasValuesUpdated)
            {
                hasValuesUpdated = base.CheckValuesUpdated();
            }

            return hasValuesUpdated;
        }

        protected override bool CheckUnsavedChanges()
        {
            // Only edits in the current register cache count, before the base check.
            var hasUnsavedChanges = this.localParameters.HasValuesUpdated;

            if (!hasUnsavedChanges)
            {
                hasUnsavedChanges = base.CheckUnsavedChanges();
            }

            return hasUnsavedChanges;
        }

        private void BitfieldDetailsCommandExecute(object parameter)
        {
            if (parameter != null)
            {
                var viewModel = parameter as BitfieldParameterViewModel;

                if (viewModel != null)
                {
                    // (before displaying dialog page) refresh value given that value can be updated while in ExpertOptions page
                    if (viewModel.ErrorStatus.Validation.IsSet)
                    {
                        viewModel.RefreshValue();
                    }

                    // Captured so that a cancelled dialog can restore the value.
                    var previousValue = viewModel.DisplayValue;
                    IDialogPage page = new BitfieldDetailsViewModel(this.UipTools, this, viewModel, false);
                    var result = this.UipTools.Dialog.ShowModal(page);

                    if (result != DialogResult.Ok)
                    {
                        viewModel.DisplayValue = previousValue;  // NOTE: revert changes in case user cancels dialog
                    }
                }
            }
        }
    }
}
