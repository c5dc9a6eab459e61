/*
 * Drives the simulate page, which shows device variables and opens a per-variable simulate page
 * when one is picked. The constructor registers twenty polled parameters: nine value/status pairs
 * plus the volume and scaled-variable calculation methods. Load creates one polled subscription
 * for the eighteen value and status parameters the first time it runs with no subscriptions. On
 * every normal or forced refresh, CheckOptions recomputes the four Is...Enabled flags from the
 * device options and the calculation methods, and then the base refresh runs. The simulate command
 * is disabled while the device reports write protection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.FENVANOR;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    public class SimulateViewModel : DevicePageBase
    {
        #region Constructor

        public SimulateViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Simulate";

            #region Add Parameters

            // CheckOptions reads the two calculation-method entries from this list by name, so
            // they must stay registered here even though they are left out of the Load
            // subscription.
            Parameters.AddParameter("CM_DvValues-Current_Value", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-Current_Status", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-Level_Value", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-Level_Status", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-Ullage_Value", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-Ullage_Status", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-LevelRate_Value", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-LevelRate_Status", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-SignalStrength_Value", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-SignalStrength_Status", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-Volume_Value", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-Volume_Status", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-SignalQuality_Value", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-SignalQuality_Status", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-ScaledVariable_Value", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-ScaledVariable_Status", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-UserDefVariable_Value", ParameterHandling.Polled);
            Parameters.AddParameter("CM_DvValues-UserDefVariable_Status", ParameterHandling.Polled);
            Parameters.AddParameter("PM_Volume-VolCalcMethod", ParameterHandling.Polled);
            Parameters.AddParameter("PM_ScaledVar-CalcMethod", ParameterHandling.Polled);
            #endregion Add Parameters

            // The string parameter is the variable name appended to the navigation path.
            // CanExecute ignores its argument and checks only write protection.
            SimulateCommand = new RelayCommand<string>(SimulateCommandExecute, SimulateCommandCanExecute);
        }

        #endregion

        #region Properties

        #region Base properties

        public override string Name
        {
            get { return "Simulate"; }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets the SimulateCommand
        /// </summary>
        public ICommand SimulateCommand { get; }

        #endregion

        #region IsScaledEnabled

        /// <summary>
        /// Like the other three backing fields, this starts false and stays false until the first
        /// refresh runs CheckOptions.
        /// </summary>
        private bool isScaledEnabled = false;

        /// <summary>
        /// Sets and gets the IsScaledEnabled property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsScaledEnabled
        {
            get
            {
                return isScaledEnabled;
            }
            private set
            {
                Set<bool>("IsScaledEnabled", ref isScaledEnabled, value);
            }
        }

        #endregion

        #region IsUserDefinedEnabled

        private bool isUserDefinedEnabled = false;

        /// <summary>
        /// Sets and gets the IsUserDefinedEnabled property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsUserDefinedEnabled
        {
            get
            {
                return isUserDefinedEnabled;
            }
            private set
            {
                Set<bool>("IsUserDefinedEnabled", ref isUserDefinedEnabled, value);
            }
        }

        #endregion

        #region IsVolumeEnabled

        private bool isVolumeEnabled = false;

        /// <summary>
        /// Sets and gets the IsVolumeEnabled property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsVolumeEnabled
        {
            get
            {
                return isVolumeEnabled;
            }
            private set
            {
                Set<bool>("IsVolumeEnabled", ref isVolumeEnabled, value);
            }
        }

        #endregion

        #region IsSignalQualityEnabled

        private bool isSignalQualityEnabled = false;

        /// <summary>
        /// Sets and gets the IsSignalQualityEnabled property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsSignalQualityEnabled
        {
            get
            {
                return isSignalQualityEnabled;
            }

            private set
            {
                Set<bool>("IsSignalQualityEnabled", ref isSignalQualityEnabled, value);
            }
        }

        #endregion

        #endregion

        #region Commands

        private void SimulateCommandExecute(string str)
        {
            // Example: a parameter of "Level" navigates to SimulateVariable\Level, with true
            // passed as the second argument.
            UipTools.Navigation.ExecuteNavigate("SimulateVariable\\" + str, true);
        }

        private bool SimulateCommandCanExecute(object param)
        {
            // Returns false whenever the device options report write protection, so the command
            // cannot run then.
            return !UipTools.Device.Options.IsWriteProtected;
        }

        #endregion

        #region Overrides

        #region Public Methods

        public override void Load()
        {
            // The subscription is created only while Subscriptions is empty, so a second Load
            // reuses the first subscription instead of adding another.
            if (Subscriptions.Count == 0)
            {
                List<string> subscriptionParameters = new List<string>()
                {
                    "CM_DvValues-Current_Value",
                    "CM_DvValues-Current_Status",
                    "CM_DvValues-Level_Value",
                    "CM_DvValues-Level_Status",
                    "CM_DvValues-Ullage_Value",
                    "CM_DvValues-Ullage_Status",
                    "CM_DvValues-LevelRate_Value",
                    "CM_DvValues-LevelRate_Status",
                    "CM_DvValues-SignalStrength_Value",
                    "CM_DvValues-SignalStrength_Status",
                    "CM_DvValues-Volume_Value",
                    "CM_DvValues-Volume_Status",
                    "CM_DvValues-SignalQuality_Value",
                    "CM_DvValues-SignalQuality_Status",
                    "CM_DvValues-ScaledVariable_Value",
                    "CM_DvValues-ScaledVariable_Status",
                    "CM_DvValues-UserDefVariable_Value",
                    "CM_DvValues-UserDefVariable_Status"
                };

                // The list matches the eighteen value/status parameters from the constructor. It
                // is passed with 5000, Polled mode and a null final argument.
                SubscriptionId subscriptionId = UipTools.Device.CreateSubscription(subscriptionParameters,
                    5000, SubscriptionMode.Polled, null);
                // Storing the id makes Subscriptions non-empty, which is what the check above
                // tests on later calls.
                Subscriptions.Add(subscriptionId);
            }

            // base.Load runs on every call, after the subscription is ensured.
            base.Load();
        }
        #endregion

        #region Protected Methods

        protected override void RefreshValuesCallback()
        {
            // The flags are recomputed before the base callback, the same as in the forced refresh
            // below.
            CheckOptions();
            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            CheckOptions();
            base.ForceRefreshValuesCallback();
        }

        private void CheckOptions()
        {
            // Options is cast to R3408DeviceOptions on each line, so a device whose options are
            // another type makes this throw InvalidCastException.
            IsSignalQualityEnabled = ((R3408DeviceOptions)UipTools.Device.Options).IsOptionSignalQualityEnabled;
            // This first value is refined by the next line, so PropertyChanged can fire for the
            // option alone before the combined value is set.
            IsScaledEnabled = ((R3408DeviceOptions)UipTools.Device.Options).IsOptionScaledVariableEnabled;
            // Scaled needs both the option and a calculation method whose display value is not
            // "0". Example: option on with method "0" gives false, and option on with method "2"
            // gives true.
            IsScaledEnabled = IsScaledEnabled && !Parameters["PM_ScaledVar-CalcMethod"].DisplayValue.Equals("0");
            IsUserDefinedEnabled = ((R3408DeviceOptions)UipTools.Device.Options).IsOptionUserDefinedVariableEnabled;
            // Volume depends only on its calculation method, with no device option consulted.
            IsVolumeEnabled = !Parameters["PM_Volume-VolCalcMethod"].DisplayValue.Equals("0");
        }

        #endregion

        #endregion
    }
}
