/*
 * Lists a device's holding and input registers in a filterable table for a diagnostics page. Each
 * value refresh rebuilds a ParameterCache from the device, refreshes every view model's value and
 * exposes a collection view filtered by RegistersFilter. Changing the address, name or non-default
 * filter queues a thread-pool wait; after it, RefreshTable refreshes the view on the dispatcher
 * thread while holding tableLock. LoadRegistersData must run before Translate, since
 * localParameters is only assigned there. The bitfield command opens a modal details dialog on a
 * separately built parameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public class DiagAllParametersViewModel : DevicePageBase
    {
        /// <summary>
        /// Serializes view refreshes coming from several queued filter changes.
        /// </summary>
        private readonly object tableLock = new object();

        private readonly ICommand removeFilterCommand;
        private readonly ICommand bitfieldDetailsCommand;
        private readonly IAdjustDisplayMask displayMaskAdjuster;

        private ParameterCache localParameters;
        private ICollectionView localParametersView;

        private string addressFilter = string.Empty;
        private string nameFilter = string.Empty;

        private bool isNonDefault;

        /// <summary>
        /// Time of the latest filter change request; RefreshTable compares the current time against
        /// it before refreshing.
        /// </summary>
        private DateTime timer;

        /// <summary>
        /// This function initializes an object of class DiagAllParametersViewModel.
        /// </summary>
        /// <param name="uipTools">Reference to uipTools.</param>
        /// <param name="parentPage">Reference to the parent page.</param>
        /// <param name="maskAdjuster">Reference to the display mask adjuster.</param>
        /// <param name="unitHandler">Reference to the dynamic unit handler.</param>
        /// <returns>Object of type DiagAllParametersViewModel.</returns>
        public DiagAllParametersViewModel(UipUiTools uipTools, IPage parentPage, IAdjustDisplayMask maskAdjuster, DynamicUnitParameterHandler unitHandler)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_AllParameters";

            removeFilterCommand = new RelayCommand<string>(RemoveFilterCommandExecute, RemoveFilterCommandCanExecute);
            bitfieldDetailsCommand = new RelayCommand<object>(BitfieldDetailsCommandExecute);

            this.displayMaskAdjuster = maskAdjuster;
            UnitHandler = unitHandler;
        }

        /// <summary>
        /// Name of this page.
        /// </summary>
        public override string Name
        {
            get 
            { 
                return "DiagAllParameters"; 
            }
        }
      
        /// <summary>
        /// Command to remove the filter.
        /// </summary>
        public ICommand RemoveFilterCommand
        {
            get
            {
                return removeFilterCommand;
            }
        }

        /// <summary>
        /// Command to open the details view of the bitfield.
        /// </summary>
        public ICommand BitfieldDetailsCommand
        {
            get
            {
                return bitfieldDetailsCommand;
            }
        }

        /// <summary>
        /// View of the parameters in the local connection.
        /// </summary>
        public ICollectionView LocalParametersView
        {
            get
            {
                return localParametersView;
            }
            private set
            {
                Set(ref localParametersView, value);
            }
        }

        /// <summary>
        /// Gets or sets the address filter.
        /// </summary>
        public string AddressFilter
        {
            get
            {
                return addressFilter;
            }
            set
            {
                
                    // Only a changed value (Set returns true) queues work; the wait runs on a pool
                    // thread, so the sleep does not block the UI.
                    if (Set(ref addressFilter, value))
                    {
                        ThreadPool.QueueUserWorkItem(obj =>
                        {
                            RefreshTableFilter(1000);
                        });
                    }
                  
            } 
        }

        /// <summary>
        /// Gets or sets the name filter.
        /// </summary>
        public string NameFilter
        {
            get
            {
                return nameFilter;
            }
            set
            {
              
                    // Same one-second delayed refresh as AddressFilter.
                    if (Set(ref nameFilter, value))
                    {
                        ThreadPool.QueueUserWorkItem(obj =>
                        {
                            RefreshTableFilter(1000);
                        });
                    }
            }
        }

        /// <summary>
        /// Gets or sets the IsNonDefault filter.
        /// </summary>
        public bool IsNonDefault
        {
            get
            {
                return isNonDefault;
            }
            set
            {
                // The checkbox uses a shorter 100 ms wait than the text filters.
                if (Set(ref isNonDefault, value))
                {
                    ThreadPool.QueueUserWorkItem(obj =>
                    {
                        RefreshTableFilter(100);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the handler for parameters with dynamic units.
        /// </summary>
        internal DynamicUnitParameterHandler UnitHandler { get; set; }

        /// <summary>
        /// Translates the local parameters and the page.
        /// </summary>
        public override void Translate()
        {


            // localParameters is null until LoadRegistersData has run during a values refresh.
            localParameters.Translate();

            base.Translate();
        }

        /// <summary>
        /// Shows the progress indicator and calls the base method.
        /// </summary> 
        /// <returns><c>true</c> if cursor has to wait; otherwise, <c>false</c>.</returns>
        public override bool RefreshValues(Action operationCallback)
        {
            // The progress indicator shown here is hidden again in RefreshValuesCallback.
            UipTools.Dialog.Progress.Show();
            return base.RefreshValues(operationCallback);
        }

        protected override void RefreshValuesCallback()
        {
            UipTools.Dialog.Progress.Hide();
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Updates the content of some controls.
        /// </summary> 
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // Rebuilds the cache and the view before the base synchronous refresh runs.
            LoadRegistersData();
            base.RefreshValuesSync(operationCallback);
        }

        /// <summary>
        /// Records the request time, sleeps on the calling thread, then runs RefreshTable through
        /// the application dispatcher, or directly if already on the dispatcher thread.
        /// </summary>
        private void RefreshTableFilter(int delayTime)
        {
            timer = DateTime.Now;
            Thread.Sleep(delayTime);

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    RefreshTable(delayTime);
                });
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
                // The TimeSpan(long) constructor takes 100 ns ticks, so 10 * delayTime ticks is
                // delayTime microseconds: with 1000 the span is 1 ms, and the view is refreshed
                // unless timer was set by a newer filter change less than 1 ms ago.
                if (DateTime.Now - new TimeSpan(10 * delayTime) >= timer)
                {
                    try
                    {
                        // Refresh runs RegistersFilter again over every item; any exception is
                        // logged and swallowed so it does not escape the pool work item or
                        // dispatcher call.
                        localParametersView.Refresh();
                    }
                    catch (Exception e)
                    {
                        Logger.Trace(e, "Error while refreshing filter");
                    }
                }
            }
        }


        private void LoadRegistersData()
        {
            // A new cache is built on every load; the previous one and its view are replaced
            // below.
            localParameters = new ParameterCache(UipTools.Device);

            var allParameters = UipTools.Device.GetAllParameters();

            // Headings and registers are added in two passes over the same dictionary, so holding
            // registers follow the first heading and input registers the second; parameters that
            // are not IRegister, and registers of any other type, are left out.
            localParameters.AddParameter(ParameterFactory.Create("Holding Registers"));

            foreach (KeyValuePair<string, IParameter> parameter in allParameters)
            {
                var register = parameter.Value as IRegister;

                if (register != null && register.RegisterInfo.RegisterType == RegisterType.Holding)
                {
                    localParameters.AddParameter(parameter.Value);
                }
            }

            localParameters.AddParameter(ParameterFactory.Create("Input Registers"));

            foreach (KeyValuePair<string, IParameter> parameter in allParameters)
            {
                var register = parameter.Value as IRegister;

                if (register != null && register.RegisterInfo.RegisterType == RegisterType.Input)
                {
                    localParameters.AddParameter(parameter.Value);
                }
            }

            // Each value is read once so the table holds current device data when shown.
            foreach (KeyValuePair<string, IParameterViewModel> viewModel in localParameters.Parameters)
            {
                viewModel.Value.RefreshValue();
            }

            // ToList makes a separate list, so the view only reflects the cache as it stands now,
            // until the next load.
            LocalParametersView = CollectionViewSource.GetDefaultView(localParameters.Parameters.Values.ToList());


            // The filter is assigned on the dispatcher thread because this method may be called
            // from another thread.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LocalParametersView.Filter = RegistersFilter;
                });
            }
            else
            {
                LocalParametersView.Filter = RegistersFilter;
            }

            displayMaskAdjuster.AdjustDisplayMask(localParameters.Parameters.Values);

            UpdateDynamicUnitsParameters();
        }

      
        /// <summary>
        /// Items that are not IParameterViewModel are hidden; UndefinedParameterViewModel items
        /// always pass, so they stay visible whatever filters are set.
        /// </summary>
        private bool RegistersFilter(object obj)
        {
            var item = obj as IParameterViewModel;
            if (item != null)
            {
                if (item is UndefinedParameterViewModel)
                {
                    return true;
                }
                else
                {
                    return DefiniteRegisterFilter(item);
                }
            }

            return false;
        }

        /// <summary>
        /// An item passes only if every active filter accepts it; an empty text filter or an
        /// unchecked box imposes nothing.
        /// </summary>
        private bool DefiniteRegisterFilter(IParameterViewModel item)
        {
            // Substring match on the address text: filter "12" accepts addresses 12, 112 and 1200.
            // Items whose parameter is not an IRegister skip this check.
            if (!string.IsNullOrEmpty(addressFilter))
            {
                var register = item.DeviceParameter as IRegister;
                if (register != null )
                {
                    if (!register.RegisterInfo.Address.ToString().Contains(addressFilter))
                    {
                        return false;
                    }
                }
            }

            if (!string.IsNullOrEmpty(nameFilter))
            {
                // Case-insensitive substring match: "temp" matches "Max Temperature".
                if (!item.DeviceParameter.Info.Name.ToUpper().Contains(nameFilter.ToUpper()))
                {
                    return false;
                }
            }

            if (isNonDefault)
            {
                // With the non-default filter on, input registers are always hidden, and other
                // items are hidden when device and default values give equal strings, e.g. both
                // "5". If either value is null the item is kept.
                var register = item.DeviceParameter as IRegister;

                if (register != null && (register.RegisterInfo.RegisterType == RegisterType.Input))
                {
                    return false;
                }

                if (item.DeviceParameter.Value.DeviceValue != null
                    && item.DeviceParameter.Validation.GetDefaultValue() != null
                    && item.DeviceParameter.Value.DeviceValue.ToString()
                    == item.DeviceParameter.Validation.GetDefaultValue().ToString())
                {
                    return false;
                }
            }

            return true;
        }

        private void RemoveFilterCommandExecute(string str)
        {
            // IsNonDefault keeps its value; each of these assignments queues its own delayed
            // refresh.
            AddressFilter = string.Empty;
            NameFilter = string.Empty;
        }

        private bool RemoveFilterCommandCanExecute(object param)
        {
            // Enabled only while the address or name filter has text.
            return !string.IsNullOrEmpty(AddressFilter)
                   || !string.IsNullOrEmpty(NameFilter);
        }

        private void BitfieldDetailsCommandExecute(object parameter)
        {
            if (parameter != null)
            {
                // Null and other view model types are ignored without any message.
                var invokeBitfieldparameterViewModel = parameter as BitfieldParameterViewModel;
                if (invokeBitfieldparameterViewModel != null)
                {
                    var register = invokeBitfieldparameterViewModel.DeviceParameter as IRegister;
                    if (register != null)
                    {
                        // The dialog works on a new parameter built from new validation,
                        // ParameterInfo and RegisterInfo objects constructed from the source's,
                        // not on the row itself. The cast throws InvalidCastException if the
                        // validation info is of another type.
                        var viewValidationInfo = new ValueWithItemsParameterValidation<uint>((ValueWithItemsParameterValidation<uint>)invokeBitfieldparameterViewModel.ValidationInfo);
                        var viewParameter = ParameterFactory.Create(new ParameterInfo(register.Info), viewValidationInfo, new RegisterInfo(register.RegisterInfo));

                        var viewViewModel = new BitfieldParameterViewModel(viewParameter);
                        // The device value starts at the default; only the display value carries
                        // the row's current reading.
                        viewParameter.Value.SetDeviceValue(viewParameter.Validation.GetDefaultValue());

                        uint outValue;
                        // If DisplayValue is not a valid uint (for example empty or negative),
                        // TryParse leaves outValue at 0 and the dialog shows 0.
                        uint.TryParse(invokeBitfieldparameterViewModel.DisplayValue, out outValue);
                        viewViewModel.DisplayValue = outValue.ToString();

                        var bitfieldDetailsPage = new BitfieldDetailsViewModel(UipTools, this, viewViewModel, true);
                        UipTools.Dialog.ShowModal(bitfieldDetailsPage);
                    }
                }
            }
        }

        private void UpdateDynamicUnitsParameters()
        {
            // Without a handler the unit mapping is left as it was.
            if (UnitHandler != null)
            {
                UnitHandler.UpdateUnitMapping(localParameters);
            }
        }
    }

   
}
