/*
 * Backs the Simulate page by registering read-only device values and calculation-method settings,
 * subscribing cyclically to the values on load, and deciding which variables can be simulated.
 * Each refresh callback first recomputes the four Is...Enabled flags from the device options and
 * the two calculation-method parameters, then lets the base refresh run. SimulateCommand navigates
 * to a per-variable simulation page and is disabled while the device is write-protected.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    /// <summary>View model for the Simulate page.</summary>
    public class SimulateViewModel : DevicePageBase
    {
        /// <summary>
        /// Backing fields for the four flags; they change only through the private setters, which
        /// CheckOptions drives on each refresh.
        /// </summary>
        private bool isScaledEnabled;
        private bool isUserDefinedEnabled;
        private bool isVolumeEnabled;
        private bool isSignalQualityEnabled;

        public SimulateViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Simulate";
            // The current, level, ullage, level rate, signal strength, volume, signal quality,
            // scaled and user-defined variables are each registered as a value/status pair. The
            // two calculation-method settings come last, and CheckOptions reads their display
            // values.
            Parameters.AddParameter("CM_DvValues-Current_Value", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-Current_Status", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-Level_Value", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-Level_Status", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-Ullage_Value", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-Ullage_Status", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-LevelRate_Value", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-LevelRate_Status", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-SignalStrength_Value", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-SignalStrength_Status", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-Volume_Value", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-Volume_Status", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-SignalQuality_Value", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-SignalQuality_Status", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-ScaledVariable_Value", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-ScaledVariable_Status", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-UserDefVariable_Value", ParameterHandling.ReadOnly);
            Parameters.AddParameter("CM_DvValues-UserDefVariable_Status", ParameterHandling.ReadOnly);
            Parameters.AddParameter("PM_Volume-VolCalcMethod", ParameterHandling.ReadOnly);
            Parameters.AddParameter("PM_ScaledVar-CalcMethod", ParameterHandling.ReadOnly);

            // The command's string parameter is appended to the navigation path, and CanExecute
            // rechecks write protection.
            SimulateCommand = new RelayCommand<string>(SimulateCommandExecute, SimulateCommandCanExecute);
        }

        public override string Name
        {
            get { return "Simulate"; }
        }

        /// <summary>Command to simulate a variable.</summary>
        public ICommand SimulateCommand { get; }

        /// <summary>Determines whether the scaled variable is enabled.</summary>
        public bool IsScaledEnabled
        {
            get
            {
                return this.isScaledEnabled;
            }

            private set
            {
                this.Set("IsScaledEnabled", ref this.isScaledEnabled, value);
            }
        }

        /// <summary>Determines whether the user defined variable is enabled.</summary>
        public bool IsUserDefinedEnabled
        {
            get
            {
                return this.isUserDefinedEnabled;
            }

            private set
            {
                this.Set("IsUserDefinedEnabled", ref this.isUserDefinedEnabled, value);
            }
        }

        /// <summary>Determines whether the volume variable is enabled.</summary>
        public bool IsVolumeEnabled
        {
            get
            {
                return this.isVolumeEnabled;
            }

            private set
            {
                this.Set("IsVolumeEnabled", ref this.isVolumeEnabled, value);
            }
        }

        /// <summary>Determines whether the signal quality variable is enabled.</summary>
        public bool IsSignalQualityEnabled
        {
            get
            {
                return this.isSignalQualityEnabled;
            }

            private set
            {
                this.Set("IsSignalQualityEnabled", ref this.isSignalQualityEnabled, value);
            }
        }

        public override void Load()
        {
            // A subscription is created only on the first Load; later calls find one already
            // recorded and do not create a duplicate.
            if (Subscriptions.Count == 0)
            {
                // The subscribed list holds the eighteen CM_DvValues value/status entries but not
                // the two PM_ calculation-method settings registered in the constructor.
                var parameters = new List<string>()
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

                // The subscription is cyclic with 5000 as its interval argument; its id goes into
                // Subscriptions, which the count check above reads on the next Load.
                SubscriptionId id = ((Framework.UipTools)UipTools).Device.CreateSubscription(parameters, 5000, SubscriptionMode.Cyclic, null);
                Subscriptions.Add(id);
            }

            base.Load();
        }

        protected override void RefreshValuesCallback()
        {
            // CheckOptions runs before the base refresh in both this and the forced callback, so
            // periodic and forced refreshes update the enabled flags the same way.
            this.CheckOptions();
            base.RefreshValuesCallback();
        }

        protected override void ForceRefreshValuesCallback()
        {
            this.CheckOptions();
            base.ForceRefreshValuesCallback();
        }

        private void SimulateCommandExecute(string str)
        {
            // For example, a parameter of "Level" navigates to SimulateVariable\Level, with true
            // passed as the second argument.
            UipTools.Navigation.ExecuteNavigate("SimulateVariable\\" + str, true);
        }

        private bool SimulateCommandCanExecute(object param)
        {
            // Returns false whenever the device options report write protection, so controls bound
            // to the command are disabled.
            return !((Framework.UipTools)UipTools).Device.Options.IsWriteProtected;
        }

        private void CheckOptions()
        {
            // Signal quality and user-defined availability come only from their device options.
            IsSignalQualityEnabled = ((R5408DeviceOptions)(object)((Framework.UipTools)UipTools).Device.Options).IsOptionSignalQualityEnabled;
            IsScaledEnabled = ((R5408DeviceOptions)(object)((Framework.UipTools)UipTools).Device.Options).IsOptionScaledVariableEnabled;
            // Scaled needs both the option and a calculation method whose display value is not
            // "0". With the option on and PM_ScaledVar-CalcMethod showing "0", IsScaledEnabled
            // ends false.
            IsScaledEnabled = IsScaledEnabled && !Parameters["PM_ScaledVar-CalcMethod"].DisplayValue.Equals("0");
            IsUserDefinedEnabled = ((R5408DeviceOptions)(object)((Framework.UipTools)UipTools).Device.Options).IsOptionUserDefinedVariableEnabled;
            // Volume ignores the device options and depends only on PM_Volume-VolCalcMethod
            // differing from "0".
            IsVolumeEnabled = !Parameters["PM_Volume-VolCalcMethod"].DisplayValue.Equals("0");
        }
    }
}
