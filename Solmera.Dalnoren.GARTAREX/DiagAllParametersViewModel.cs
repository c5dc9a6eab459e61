/*
 * Shows every holding and input register of the connected device in one filterable table. A
 * refresh rebuilds a ParameterCache with a header row before each register group, reads every
 * value, wraps the values in a default collection view and attaches RegistersFilter. The address,
 * name and non-default filters are bound properties. Each change queues a delayed background call
 * that runs a view refresh on the UI dispatcher, and the shared timer and tableLock coordinate
 * those calls. A progress dialog is shown when a refresh starts and hidden in its callback.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Dialog;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX
{
    public class DiagAllParametersViewModel : DevicePageBase
	{
        private string addressFilter = string.Empty;
        private string nameFilter = string.Empty;
        private readonly ICommand removeFilterCommand;
        private readonly ICommand bitfieldDetailsCommand;
        /// <summary>
        /// Replaced on every refresh; Translate relies on a refresh having already created it.
        /// </summary>
        private ParameterCache localParameters;
        private ICollectionView localParametersView;
        private bool isNonDefault;
        /// <summary>
        /// Stamped by each RefreshTableFilter call and read by RefreshTable to decide whether to
        /// skip a refresh.
        /// </summary>
        DateTime timer;
        /// <summary>
        /// Serializes view refreshes coming from several queued work items.
        /// </summary>
        readonly object tableLock = new object();


        public DiagAllParametersViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
		{
			Label.Reference = "STR_AllParameters";
			removeFilterCommand = new RelayCommand<string>(RemoveFilterCommandExecute,RemoveFilterCommandCanExecute);
            bitfieldDetailsCommand = new RelayCommand<object>(BitfieldDetailsCommandExecute);
        }

		public override string Name => "DiagAllParameters";

		public ICommand RemoveFilterCommand => removeFilterCommand;

        public ICommand BitfieldDetailsCommand => bitfieldDetailsCommand;

        public ICollectionView LocalParametersView
        {
            get{return localParametersView;}
            private set { Set("LocalParametersView", ref localParametersView, value); }
        }

        public string AddressFilter
        {
            get => addressFilter;

            set
            {
                // Set returns true only on an actual change, so assigning the same text queues
                // nothing; the text filters wait 1000 ms before refreshing.
                if (Set("AddressFilter", ref addressFilter, value))
                    ThreadPool.QueueUserWorkItem(o => RefreshTableFilter(1000));
            }
        }

        public string NameFilter
        {
            get => nameFilter;

            set
            {
                if (Set("NameFilter", ref nameFilter, value))
                    ThreadPool.QueueUserWorkItem(o => RefreshTableFilter(1000));
            }
        }


        public bool IsNonDefault
        {
            get => isNonDefault;

            set
            {
                // The non-default checkbox waits only 100 ms before refreshing.
                if (Set("IsNonDefault", ref isNonDefault, value))
                    ThreadPool.QueueUserWorkItem(o => RefreshTableFilter(100));
            }
        }

        public override void Translate()
        {
            localParameters.Translate();

            base.Translate();
        }

        public override bool RefreshValues(Action operationCallback)
        {
            // Hidden again in RefreshValuesCallback.
            this.UipTools.Dialog.Progress.Show();
            return base.RefreshValues(operationCallback);
        }

        protected override void RefreshValuesCallback()
        {
            this.UipTools.Dialog.Progress.Hide();
            base.RefreshValuesCallback();
        }

        protected override void RefreshValuesSync(Action operationCallback)
        {
            LoadRegistersData();

            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Runs on a thread-pool thread: it stamps the shared timer, sleeps for the delay, then
        /// runs RefreshTable on the UI dispatcher, which owns the collection view.
        /// </summary>
        private void RefreshTableFilter(int delayTime)
        {
            timer = DateTime.Now;
            Thread.Sleep(delayTime);
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(() => RefreshTable(delayTime)));
            }
            else
            {
                RefreshTable(delayTime);
            }
        }
        private void RefreshTable(int delayTime)
        {
            lock (tableLock)
            {
                // Returns without refreshing when timer was stamped less than 10 × delayTime ticks
                // ago. TimeSpan(long) counts 100 ns ticks, so for delayTime 1000 the window is
                // 10,000 ticks, which is 1 ms.
                if (DateTime.Now - new TimeSpan(10 * delayTime) < timer)
                    return;
                
                try
                {
                    // Refresh reruns RegistersFilter over every row; any exception is logged and
                    // not rethrown.
                    localParametersView.Refresh();
                }
                catch(Exception e)
                {
                    Logger.Trace(e, "Error while refreshing filter");
                }
            }
        }

        private void LoadRegistersData()
        {
            localParameters = new ParameterCache(UipTools.Device);
            var allParameters = UipTools.Device.GetAllParameters();

            // Placeholder row added before the holding registers so it heads that group.
            localParameters.AddParameter(ParameterFactory.Create("Holding Registers"), ParameterHandling.Refreshable);
            // Two passes over the same parameter set put all holding registers before all input
            // registers. Parameters that are not IRegister are left out.
            foreach (var parameter in allParameters)
            {
                var register = parameter.Value as IRegister;
                if (register == null)
                    continue;

                if (register.RegisterInfo.RegisterType == RegisterType.HoldingRegister)
                    localParameters.AddParameter(parameter.Value, ParameterHandling.Refreshable);
            }

            localParameters.AddParameter(ParameterFactory.Create("Input Registers"), ParameterHandling.Refreshable);
            foreach (var parameter in allParameters)
            {
                var register = parameter.Value as IRegister;
                if (register == null)
                    continue;

                if (register.RegisterInfo.RegisterType == RegisterType.InputRegister)
                    localParameters.AddParameter(parameter.Value, ParameterHandling.Refreshable);
            }

            // Reads every cached value, headers included, before the view is built, so the first
            // filter pass can compare device values with defaults.
            foreach (var parameter in localParameters.Parameters)
            {
                parameter.Value.RefreshValue();
            }

            // The view wraps a new list made by ToList, so later additions to the cache do not
            // show until the next load.
            LocalParametersView = CollectionViewSource.GetDefaultView(localParameters.Parameters.Values.ToList());
            // The filter is attached on the UI dispatcher, which owns the collection view.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        LocalParametersView.Filter = RegistersFilter;
                    }));
            }
            else
            {
                LocalParametersView.Filter = RegistersFilter;
            }

            R5408DisplayMaskHandler.AdjustDisplayMask(localParameters.Parameters.Values);
        }

        /// <summary>
        /// Decides row visibility, and every active filter must pass. Items that are not
        /// IParameterViewModel are hidden, and UndefinedParameterViewModel rows are always shown.
        /// </summary>
        private bool RegistersFilter(object obj)
        {
            var param = obj as IParameterViewModel;
            if (param == null)
                return false;

            if (param is UndefinedParameterViewModel)
                return true;

            if (!string.IsNullOrEmpty(addressFilter))
            {
                var register = param.DeviceParameter as IRegister;
                if (register != null)
                {
                    // Substring match on the address text: the filter "12" keeps addresses 12, 120
                    // and 312. Parameters that are not registers skip this test.
                    if (!register.RegisterInfo.Address.ToString().Contains(addressFilter))
                        return false;
                }
            }

            if (!string.IsNullOrEmpty(nameFilter))
            {
                // Case-insensitive substring match made by upper-casing both sides; "temp" matches
                // "Temperature".
                if (!param.DeviceParameter.Info.Name.ToString().ToUpper().Contains(nameFilter.ToUpper()))
                    return false;
            }

            // Non-default mode hides every input register and any value whose string form equals
            // its default's. If either value is null, the row stays.
            if (isNonDefault)
            {
                var register = param.DeviceParameter as IRegister;
                if (register != null)
                {
                    if (register.RegisterInfo.RegisterType == RegisterType.InputRegister)
                        return false;
                }

                if (param.DeviceParameter.Value.DeviceValue != null && param.DeviceParameter.Validation.GetDefaultValue() != null)
                    if (param.DeviceParameter.Value.DeviceValue.ToString() == param.DeviceParameter.Validation.GetDefaultValue().ToString())
                        return false;
            }

            return true;
        }

        /// <summary>
        /// Clears both text filters, and each setter queues its own delayed refresh. IsNonDefault
        /// is left as it is.
        /// </summary>
        private void RemoveFilterCommandExecute(string str)
        {
            AddressFilter = string.Empty;
            NameFilter = string.Empty;
        }

        private bool RemoveFilterCommandCanExecute(object param)
        {
            // Enabled only while at least one text filter is non-empty.
            return (!string.IsNullOrEmpty(AddressFilter) || !string.IsNullOrEmpty(NameFilter));
        }

        /// <summary>
        /// Opens a modal bitfield editor on a new parameter built from new info, validation and
        /// register objects constructed from the clicked row's own. Anything that is not a
        /// register-backed BitfieldParameterViewModel is ignored.
        /// </summary>
        private void BitfieldDetailsCommandExecute(object parameter)
        {
            if (parameter == null)
                return;
            BitfieldParameterViewModel currentParam = parameter as BitfieldParameterViewModel;
            if (currentParam == null)
                return;
            IRegister currentParameter = currentParam.DeviceParameter as IRegister;
            if (currentParameter == null)
                return;
            ValueWithItemsParameterValidation<uint> validationInfo = new ValueWithItemsParameterValidation<uint>((ValueWithItemsParameterValidation<uint>)currentParam.ValidationInfo);
            IParameter iParameter = ParameterFactory.Create(new ParameterInfo(currentParameter.Info), (IParameterValidation)validationInfo, new RegisterInfo(currentParameter.RegisterInfo));
            BitfieldParameterViewModel bitfieldParameter = new BitfieldParameterViewModel(iParameter, ParameterHandling.Refreshable);
            // Starts from the default, then takes the row's displayed number; if DisplayValue does
            // not parse as a uint, TryParse leaves value at 0.
            iParameter.Value.SetDeviceValue(iParameter.Validation.GetDefaultValue());
            uint value;
            uint.TryParse(currentParam.DisplayValue, out value);
            bitfieldParameter.DisplayValue = value.ToString();           
            IDialogPage details = new BitfieldDetailsViewModel(UipTools, this, bitfieldParameter, true);
            UipTools.Dialog.ShowModal(details);
        }
    }
}
