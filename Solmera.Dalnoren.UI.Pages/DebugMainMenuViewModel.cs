/*
 * Backs the debug menu page. The constructor registers each named parameter from
 * DebugMainMenuInitInfo in the page's parameter collection, exposes it through a property, and
 * then builds the commands the view binds to. The bitfield commands take the bound row item as
 * their argument and act only when it is a BitfieldParameterViewModel. They either open a modal
 * detail dialog or write 0 or uint.MaxValue straight to the device value. State changes are raised
 * through Set, so the view gets change notifications.
 */
using System.Windows.Input;

using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    public class DebugMainMenuViewModel : DevicePageBase
    {
        #region Private Members

        private bool isCommunicationEnabled;
        private bool isDebugPageVisible;

        #endregion Private Members

        #region Constructors and Destructor

        /// <summary>
        /// initInfo must not be null, but each name inside it is optional.
        /// </summary>
        public DebugMainMenuViewModel(UipUiTools uipTools, IPage parentPage, DebugMainMenuInitInfo initInfo)
          : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Debug";

            // Registration must come before the indexer lookup, because the lookup reads the entry
            // that AddParameter has just created. A skipped name leaves its property null, so
            // bindings to it must allow null.
            if (!string.IsNullOrEmpty(initInfo.WriteProtection))
            {
                Parameters.AddParameter(initInfo.WriteProtection);
                WriteProtectionParameter = Parameters[initInfo.WriteProtection];
            }

            if (!string.IsNullOrEmpty(initInfo.HardwareConfigurationSupported))
            {
                Parameters.AddParameter(initInfo.HardwareConfigurationSupported);
                HardwareConfigurationSupportedParameter = Parameters[initInfo.HardwareConfigurationSupported];
            }

            if (!string.IsNullOrEmpty(initInfo.SoftwareOptionsActive))
            {
                Parameters.AddParameter(initInfo.SoftwareOptionsActive);
                SoftwareOptionsActiveParameter = Parameters[initInfo.SoftwareOptionsActive];
            }

            if (!string.IsNullOrEmpty(initInfo.ActiveAlerts))
            {
                Parameters.AddParameter(initInfo.ActiveAlerts);
                ActiveAlertsParameter = Parameters[initInfo.ActiveAlerts];
            }

            // The communication commands take a string argument, while their CanExecute callbacks
            // take object. The bitfield commands accept any object and filter it themselves.
            EnableCommunicationCommand = new RelayCommand<string>(EnableCommunicationCommandExecute, EnableCommunicationCommandCanExecute);
            DisableCommunicationCommand = new RelayCommand<string>(DisableCommunicationCommandExecute, DisableCommunicationCommandCanExecute);
            ToggleDebugPageVisibilityCommand = new RelayCommand<string>(ToggleDebugPageVisibilityCommandExecute);
            BitfieldDetailsCommand = new RelayCommand<object>(BitfieldDetailsCommandExecute);
            SetZeroToUnsignedParameterCommand = new RelayCommand<object>(SetZeroToUnsignedParameterCommandExecute);
            SetMaxToUnsignedParameterCommand = new RelayCommand<object>(SetMaxToUnsignedParameterCommandExecute);
        }

        #endregion Constructors and Destructor

        #region Public Properties

        public override string Name
        {
            get { return "Debug"; }
        }

        public IParameterViewModel WriteProtectionParameter { get; }

        public IParameterViewModel HardwareConfigurationSupportedParameter { get; }

        public IParameterViewModel SoftwareOptionsActiveParameter { get; }

        public IParameterViewModel ActiveAlertsParameter { get; }

        public bool IsCommunicationEnabled
        {
            get
            {
                return isCommunicationEnabled;
            }
            private set
            {
                Set("IsCommunicationEnabled", ref isCommunicationEnabled, value);
            }
        }

        public bool IsDebugPageVisible
        {
            get
            {
                return isDebugPageVisible;
            }
            private set
            {
                Set("IsDebugPageVisible", ref isDebugPageVisible, value);
            }
        }

        #endregion Public Properties

        #region Relay Commands

        public ICommand EnableCommunicationCommand
        {
            get;
        }

        public ICommand DisableCommunicationCommand
        {
            get;
        }

        public ICommand ToggleDebugPageVisibilityCommand
        {
            get;
        }

        public ICommand BitfieldDetailsCommand
        {
            get;
        }

        public ICommand SetZeroToUnsignedParameterCommand
        {
            get;
        }

        public ICommand SetMaxToUnsignedParameterCommand
        {
            get;
        }

        private void EnableCommunicationCommandExecute(string str)
        {
            IsCommunicationEnabled = true;
        }

        private bool EnableCommunicationCommandCanExecute(object param)
        {
            return false;
        }

        private void DisableCommunicationCommandExecute(string str)
        {
            IsCommunicationEnabled = false;
        }

        private bool DisableCommunicationCommandCanExecute(object param)
        {
            return false;
        }

        private void ToggleDebugPageVisibilityCommandExecute(string notUsed)
        {
        }

        private void BitfieldDetailsCommandExecute(object parameter)
        {
            // Null arguments and items that are not a BitfieldParameterViewModel are ignored.
            if (parameter != null)
            {
                BitfieldParameterViewModel bitParam = parameter as BitfieldParameterViewModel;
                if (bitParam != null)
                {
                    // When the parameter carries a validation error, its value is read again
                    // first, so the dialog and the snapshot below start from the refreshed value.
                    if (bitParam.ErrorStatus.Validation.IsSet)
                    {
                        bitParam.RefreshValue();
                    }

                    // The displayed text is saved so that any change made in the dialog can be
                    // undone if the user does not confirm.
                    string valueBeforeOpeningDialog = bitParam.DisplayValue;

                    IDialogPage viewModel = new BitfieldDetailsViewModel(UipTools, this, bitParam, false);
                    DialogResult diagresult = UipTools.Dialog.ShowModal(viewModel);
                    // Any result other than Ok, such as a cancel, puts the saved display value
                    // back; only Ok keeps the edits.
                    if (diagresult != DialogResult.Ok)
                    {
                        bitParam.DisplayValue = valueBeforeOpeningDialog;
                    }
                }
            }
        }

        private void SetZeroToUnsignedParameterCommandExecute(object parameter)
        {
            SetValueToUnsignedParameter(parameter, 0);
        }

        private void SetMaxToUnsignedParameterCommandExecute(object parameter)
        {
            SetValueToUnsignedParameter(parameter, uint.MaxValue);
        }

        /// <summary>
        /// Shared by the zero and max commands. For a BitfieldParameterViewModel it writes the
        /// value directly to the device parameter; for example, uint.MaxValue is 4294967295, with
        /// all 32 bits set. Any other argument does nothing.
        /// </summary>
        private void SetValueToUnsignedParameter(object parameter, uint value)
        {
            if (parameter != null)
            {
                BitfieldParameterViewModel bitParam = parameter as BitfieldParameterViewModel;
                if (bitParam != null)
                {
                    bitParam.DeviceParameter.Value.SetDeviceValue(value);
                }
            }
        }

        #endregion Relay Commands
    }
}
