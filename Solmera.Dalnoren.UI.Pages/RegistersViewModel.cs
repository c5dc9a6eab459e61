using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// View Model of the register page
    /// </summary>
    /// <seealso cref="DevicePageBase" />
    public class RegistersViewModel : DevicePageBase
    {
        #region fields
        /// <summary>
        /// The register address
        /// </summary>
        private readonly IParameterViewModel regAddress;
        /// <summary>
        /// The register count
        /// </summary>
        private readonly IParameterViewModel regCount;
        /// <summary>
        /// True if the register list is shown by block.
        /// </summary>
        private bool isShownByBlock = true;
        /// <summary>
        /// The registers list
        /// </summary>
        private List<IRegister> registers;
        /// <summary>
        /// The selected block
        /// </summary>
        private string selectedBlock;
        /// <summary>
        /// True if the registers are editable.
        /// </summary>
        private bool isEditable = true;
        /// <summary>
        /// The local parameters
        /// </summary>
        private ParameterCache localParameters;
        /// <summary>
        /// View of the register list
        /// </summary>
        private ICollectionView registersView;
        /// <summary>
        /// Used to signal to pages that the view is to be changed
        /// </summary>
        private bool endEditMode;
        /// <summary>
        /// The display masks
        /// </summary>
        private IDictionary<string, string> displayMasks;
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="RegistersViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="name">The page name</param>
        internal RegistersViewModel(UipUiTools uipTools, IPage parentPage, string name) : base(uipTools, parentPage)
        {
            // The name is passed in, so one class can serve several register pages under different
            // names.
            Name = name;
            Blocks = new List<string>();
            // Starts with an empty cache; every forced refresh replaces it with the registers
            // selected at that time.
            localParameters = new ParameterCache(UipTools.Device);

            // Create registers address parameter
            IParameter regAddressParameter = ParameterFactory.Create(
                new ParameterInfo("RegisterAddress", ParameterClass.Configuration, ParameterType.UnsignedInteger, 4),
                validation: new ValueParameterValidation<uint>(minValue: 0, maxValue: 0xFFFF, defaultValue: 1000)
            );
            // The address range is 0 to 0xFFFF, with a default of 1000.
            regAddress = new UnsignedIntegerParameterViewModel(regAddressParameter);
            // The default becomes the device value, so the field starts at 1000 and does not count
            // as edited.
            regAddress.DeviceParameter.Value.SetDeviceValue(regAddress.DeviceParameter.Validation.GetDefaultValue());

            // Create registers count parameter
            IParameter regCountParameter = ParameterFactory.Create(
                new ParameterInfo("RegisterCount", ParameterClass.Configuration, ParameterType.UnsignedInteger, 4),
                validation: new ValueParameterValidation<uint>(minValue: 0, maxValue: 0xFFFF, defaultValue: 10)
            );
            regCount = new UnsignedIntegerParameterViewModel(regCountParameter);
            // The count starts at 10, so with the defaults the range is addresses 1000 to 1018.
            regCount.DeviceParameter.Value.SetDeviceValue(regCount.DeviceParameter.Validation.GetDefaultValue());

            BitfieldDetailsCommand = new RelayCommand<object>(BitfieldDetailsCommandExecute);
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets the view unique name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public override string Name { get; }

        /// <summary>
        /// Gets the blocks list name.
        /// </summary>
        /// <value>
        /// The units.
        /// </value>
        public List<string> Blocks { get; }

        /// <summary>
        /// Gets the register address.
        /// </summary>
        /// <value>
        /// The register address.
        /// </value>
        public IParameterViewModel RegAddress
        {
            get { return regAddress; }
        }

        /// <summary>
        /// Gets the count of the register.
        /// </summary>
        /// <value>
        /// The count of the register.
        /// </value>
        public IParameterViewModel RegCount
        {
            get { return regCount; }
        }

        /// <summary>
        /// Gets the bitfield show details command.
        /// </summary>
        /// <value>
        /// The bitfield show details command.
        /// </value>
        public ICommand BitfieldDetailsCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is shown by block.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is shown by block; otherwise, <c>false</c>.
        /// </value>
        public bool IsShownByBlock
        {
            get { return isShownByBlock; }
            set { Set(nameof(IsShownByBlock), ref isShownByBlock, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the registers are editable.
        /// </summary>
        /// <value>
        /// <c>true</c> if is editable; otherwise, <c>false</c>.
        /// </value>
        public bool IsEditable
        {
            get { return isEditable; }
            set { Set(nameof(IsEditable), ref isEditable, value); }
        }

        /// <summary>
        /// Gets or sets the name of the selected block.
        /// </summary>
        /// <value>
        /// The name of the selected block.
        /// </value>
        public string SelectedBlock
        {
            get { return selectedBlock; }
            set { Set(nameof(SelectedBlock), ref selectedBlock, value); }
        }

        /// <summary>
        /// Gets the register list.
        /// </summary>
        /// <value>
        /// The registers.
        /// </value>
        public List<IRegister> Registers
        {
            get { return registers; }
            internal set { registers = value; }
        }

        /// <summary>
        /// Gets the view of register list.
        /// </summary>
        /// <value>
        /// The registers view.
        /// </value>
        public ICollectionView RegistersView
        {
            get { return registersView; }
            private set { Set(nameof(RegistersView), ref registersView, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [end edit mode].
        /// </summary>
        /// <value>
        /// <c>true</c> if [end edit mode]; otherwise, <c>false</c>.
        /// </value>
        public bool EndEditMode
        {
            get { return endEditMode; }
            private set { Set(nameof(EndEditMode), ref endEditMode, value); }
        }

        /// <summary>
        /// Gets the units handler.
        /// </summary>
        /// <value>
        /// The units handler.
        /// </value>
        public DynamicUnitParameterHandler UnitHandler
        {
            get; internal set;
        }
        #endregion

        /// <summary>
        /// Only read inside this class. When null, applying changes never updates the presentation
        /// units.
        /// </summary>
        internal IEnumerable<string> PresentationUnitsRefreshTriggers { private get; set; }

        #region public methods
        /// <summary>
        /// Will be called when the page is about to become hidden. It allows both cleanup and cancellation.
        /// For every value changed since the last execution of ApplyChanges, method will ask whether to discard those changes.
        /// If the user chooses to discard them, the changes will be discarded and new values will be refreshed.
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            // Toggled instead of set, so every Unload raises a change the view can react to; the
            // value itself carries no meaning.
            EndEditMode = !EndEditMode;
        }

        /// <summary>
        /// Translates this instance to the current localized language.
        /// </summary>
        public override void Translate()
        {
            regAddress.Translate();
            regCount.Translate();
            localParameters.Translate();
            base.Translate();
        }

        /// <summary>
        /// Checks the status error.
        /// </summary>
        /// <param name="errorStatus">The error status.</param>
        /// <returns>True if error is signaled.</returns>
        public override bool CheckStatusError(ParameterErrorStatus errorStatus)
        {
            return localParameters.CheckStatusError(errorStatus) || base.CheckStatusError(errorStatus);
        }

        /// <summary>
        /// Load the current page and initialize the values with display mask.
        /// </summary>
        public override void Load()
        {
            // SetDisplayMasks must have been called before the first Load or refresh, because
            // AdjustDisplayMask dereferences displayMasks without a null check.
            AdjustDisplayMask(localParameters.Parameters.Values);
            base.Load();
        }
        #endregion

        #region internal methods
        /// <summary>
        /// Sets the display masks.
        /// </summary>
        /// <param name="masks">The masks.</param>
        internal void SetDisplayMasks(IDictionary<string, string> masks)
        {
            displayMasks = masks;
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Checks the status error.
        /// </summary>
        /// <returns>True if error is signaled.</returns>
        protected override bool CheckStatusError()
        {
            return localParameters.HasStatusError || base.CheckStatusError();
        }

        /// <summary>
        /// Force to read the all parameters in this pages.
        /// </summary>
        /// <param name="str">String parameter</param>
        protected override void ForceRefreshValuesCommandExecute(string str)
        {
            // Hidden again in ForceRefreshValuesCallback.
            UipTools.Dialog.Progress.Show();
            base.ForceRefreshValuesCommandExecute(str);
        }

        /// <summary>
        /// Force to read the all parameters in this pages.
        /// </summary>
        /// <param name="operationCallback">Callback function</param>
        protected override void ForceRefreshValuesSync(Action operationCallback)
        {
            if (isShownByBlock)
            {
                // If no block is selected, the old cache is kept and nothing is read; masks and
                // the base refresh still run.
                if (!string.IsNullOrEmpty(selectedBlock))
                {
                    // A new cache per refresh drops the previous registers together with any edits
                    // not yet applied.
                    localParameters = new ParameterCache(UipTools.Device);
                    // Ordering by address keeps the list ascending.
                    foreach (IRegister r in registers.OrderBy(r => r.RegisterInfo.Address))
                    {
                        // Block membership comes from the name prefix. With block "AI", "AI-Value"
                        // matches but "AIX-Value" does not.
                        if (r.Info.Name.StartsWith(selectedBlock + "-"))
                        {
                            localParameters.AddParameter(r, IsEditable ? ParameterHandling.IsRadioButton : ParameterHandling.IsDisplayed);
                        }
                    }
                    // Index parameters are added before the list is copied into the view; ToList
                    // takes a snapshot, so later additions would not appear.
                    CheckDynamicUnitsParameters();
                    RegistersView = CollectionViewSource.GetDefaultView(localParameters.Parameters.Values.ToList());
                    localParameters.ForceRefresh();

                    // The unit mapping is updated after ForceRefresh has read the values.
                    UpdateDynamicUnitsParameters();
                }
            }
            else
            {
                // Validation caps both values at 0xFFFF, and the command is disabled on a
                // validation error, so the conversion to ushort fits.
                ushort firstRegister = Convert.ToUInt16(regAddress.ValidatedDisplayValue);
                ushort regNumber = Convert.ToUInt16(regCount.ValidatedDisplayValue);
                // A count of 0 is treated as 1, so at least the first register is shown.
                if (regNumber == 0)
                {
                    regNumber = 1;
                }
                // Registers are two addresses apart: address 1000 with count 10 gives a last
                // address of 1018. This is computed in uint, so 65535 + 2 × 65534 does not wrap,
                // and the result is then clamped.
                uint lastRegister = firstRegister + (uint)(2 * (regNumber - 1));
                if (lastRegister > 65535)
                {
                    lastRegister = 65535;
                }
                localParameters = new ParameterCache(UipTools.Device);
                foreach (IRegister r in registers.OrderBy(r => r.RegisterInfo.Address))
                {
                    // Both ends of the range are inclusive.
                    if ((r.RegisterInfo.Address >= firstRegister) && (r.RegisterInfo.Address <= lastRegister))
                    {
                        localParameters.AddParameter(r, IsEditable ? ParameterHandling.IsRadioButton : ParameterHandling.IsDisplayed);
                    }
                }
                CheckDynamicUnitsParameters();
                RegistersView = CollectionViewSource.GetDefaultView(localParameters.Parameters.Values.ToList());
                localParameters.ForceRefresh();

                UpdateDynamicUnitsParameters();
            }

            AdjustDisplayMask(localParameters.Parameters.Values);
            base.ForceRefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Method called at the end of current ForceRefreshValues operation.
        /// It is invoked on the UI thread, regardless of the thread on which the operation takes place.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            // The address and count used for this refresh become the device values of the two
            // fields.
            RegAddress.DeviceParameter.Value.SetDeviceValue(RegAddress.ValidatedDisplayValue);
            RegCount.DeviceParameter.Value.SetDeviceValue(RegCount.ValidatedDisplayValue);
            UipTools.Dialog.Progress.Hide();
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Determines whether this instance can run &lt;c&gt;ForceRefreshValues&lt;/c&gt; method based on the specified param.
        /// </summary>
        /// <param name="param">Callback function as parameter.</param>
        /// <returns>
        ///   <c>true</c> if ForceRefreshValues method cannot run; otherwise, <c>false</c>.
        /// </returns>
        protected override bool ForceRefreshValuesCommandCanExecute(object param)
        {
            // The refresh is blocked while communication is busy or while either address or count
            // fails validation.
            return (!IsCommunicationBusy && !RegAddress.ErrorStatus.Validation.IsSet
                && !RegCount.ErrorStatus.Validation.IsSet);
        }

        /// <summary>
        /// Applies all changes on the current page.
        /// </summary>
        /// <param name="operationCallback">Callback function.</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            if (IsEditable)
            {
                bool unitMappingRefresh = false;
                if (PresentationUnitsRefreshTriggers != null)
                {
                    foreach (string triggerName in PresentationUnitsRefreshTriggers)
                    {
                        if (localParameters.Parameters.TryGetValue(triggerName, out IParameterViewModel pvm))
                        {
                            // Read before ApplyChanges, while the edits are still pending.
                            unitMappingRefresh |= pvm.DisplayValueUpdated;
                        }
                        // A single changed trigger is enough, so the loop stops there.
                        if (unitMappingRefresh)
                        {
                            break;
                        }
                    }
                }

                localParameters.ApplyChanges(false);

                if (unitMappingRefresh)
                {
                    // Skipped when there are no presentation units.
                    UipTools.PresentationUnits?.Update();
                }

                // Runs for every apply, whether or not a trigger changed.
                UpdateDynamicUnitsParameters();
            }

            base.ApplyChangesSync(operationCallback);
        }

        /// <summary>
        /// Discards all changes on the current page. This method is intended for internal use by the &lt;c&gt;Unload&lt;/c&gt;.
        /// </summary>
        protected override void DiscardChangesSync()
        {
            // A read-only page has no edits to discard.
            if (IsEditable)
            {
                localParameters.DiscardChanges();
            }
            base.DiscardChangesSync();
        }

        /// <summary>
        /// Determines whether this instance can run &lt;c&gt;ApplyChanges&lt;/c&gt; method.
        /// </summary>
        /// <param name="param">Command parameter</param>
        /// <returns>
        ///   <c>true</c> if this instance can run this method; otherwise, <c>false</c>.
        /// </returns>
        protected override bool ApplyChangesCommandCanExecute(object param)
        {
            // A read-only page never applies changes.
            return IsEditable && base.ApplyChangesCommandCanExecute(param);
        }

        /// <summary>Checks the validation error.</summary>
        /// <returns>Returns true if there is a validation error.</returns>
        protected override bool CheckValidationError()
        {
            return localParameters.HasValidationError || base.CheckValidationError();
        }

        /// <summary>Checks the device values updated.</summary>
        /// <returns>Returns true if any device values are updated.</returns>
        protected override bool CheckValuesUpdated()
        {
            return localParameters.HasValuesUpdated || base.CheckValuesUpdated();
        }

        /// <summary>Checks for unsaved changes.</summary>
        /// <returns>Returns true if there are unsaved changes.</returns>
        protected override bool CheckUnsavedChanges()
        {
            return localParameters.HasValuesUpdated || base.CheckUnsavedChanges();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Adjusts the display mask.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        private void AdjustDisplayMask(Dictionary<string, IParameterViewModel>.ValueCollection parameters)
        {
            foreach (IParameterViewModel parameter in parameters)
            {
                // Only parameters with a mask entry get a mask and a refresh; all others keep
                // their display.
                if (displayMasks.TryGetValue(parameter.DeviceParameter.Info.Name, out string mask))
                {
                    parameter.DisplayMask = mask;
                    parameter.RefreshValue();
                }
            }
        }

        /// <summary>
        /// Bitfields the details command execute.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void BitfieldDetailsCommandExecute(object parameter)
        {
            if (parameter != null)
            {
                if (parameter is BitfieldParameterViewModel bitfieldParameter)
                {
                    // A display value that fails validation is replaced by the refreshed value
                    // before the dialog reads it.
                    if (bitfieldParameter.ErrorStatus.Validation.IsSet)
                    {
                        bitfieldParameter.RefreshValue();
                    }
                    // Kept so it can be restored if the dialog is not confirmed with Ok; on a
                    // read-only page nothing is restored.
                    string original = bitfieldParameter.DisplayValue;

                    // The last argument is true when the page is read-only.
                    IDialogPage dlg = new BitfieldDetailsViewModel(UipTools, this, bitfieldParameter, !IsEditable);
                    if ((UipTools.Dialog.ShowModal(dlg) != DialogResult.Ok) && IsEditable)
                    {
                        bitfieldParameter.DisplayValue = original;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the dynamic units parameter.
        /// </summary>
        private void CheckDynamicUnitsParameters()
        {
            // Without a unit handler, no index parameters are needed.
            if (UnitHandler == null)
            {
                return;
            }

            // Index names are collected first; adding them to localParameters.Parameters while
            // enumerating it would make the enumeration throw InvalidOperationException.
            List<string> defIndex = new List<string>();
            foreach (KeyValuePair<string, IParameterViewModel> param in localParameters.Parameters)
            {
                if (UnitHandler.Parameters.ContainsKey(param.Key))
                {
                    string idxParam = UnitHandler.Parameters[param.Key].IndexParameter;
                    if (!localParameters.Parameters.ContainsKey(idxParam))
                    {
                        defIndex.Add(idxParam);
                    }
                }
            }

            foreach (string parameterName in defIndex)
            {
                localParameters.AddParameter(parameterName, IsEditable ? ParameterHandling.IsRadioButton : ParameterHandling.IsDisplayed);
            }
        }

        /// <summary>
        /// Updates the dynamic unit parameters.
        /// </summary>
        private void UpdateDynamicUnitsParameters()
        {
            // Does nothing without a unit handler.
            UnitHandler?.UpdateUnitMapping(localParameters, false);
        }
        #endregion
    }
}
