/*
 * Page model for simulating device variables. The constructor registers the value and status
 * parameters of eight device variables plus the volume and scaled-variable calculation methods.
 * Load subscribes once to the sixteen value and status parameters. On every normal or forced
 * refresh, CheckOptions recomputes four availability flags from the device options and calculation
 * methods before the base refresh runs. SimulateCommand navigates to a simulate page for the
 * variable named by its argument and is available only while the device is not write-protected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// Represents simulate variables view model.
    /// </summary>
    public class SimulateViewModel : DevicePageBase
    {
        /// <summary>
        /// Backing fields for the four availability flags. Only CheckOptions writes them, through
        /// the private setters.
        /// </summary>
        private bool isScaledEnabled;
        private bool isUserDefinedEnabled;
        private bool isVolumeEnabled;
        private bool isSignalQualityEnabled;

        /// <summary>
        /// Initializes a new instance of the SimulateViewModel class.
        /// </summary>
        /// <param name="uipTools">UI Tools.</param>
        /// <param name="parentPage">Parent page.</param>
        public SimulateViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Simulate";

            // Value and status pairs for each simulatable variable, all handled continuously.
            Parameters.AddParameter("CM_DvValues-Level_Value", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-Level_Status", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-Ullage_Value", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-Ullage_Status", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-LevelRate_Value", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-LevelRate_Status", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-SignalStrength_Value", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-SignalStrength_Status", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-Volume_Value", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-Volume_Status", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-SignalQuality_Value", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-SignalQuality_Status", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-ScaledVariable_Value", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-ScaledVariable_Status", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-UserDefVariable_Value", ParameterHandling.Continuous);
            Parameters.AddParameter("CM_DvValues-UserDefVariable_Status", ParameterHandling.Continuous);

            // CheckOptions reads these calculation methods. They are not part of the background
            // subscription created in Load.
            Parameters.AddParameter("PM_Volume-VolCalcMethod", ParameterHandling.Continuous);
            Parameters.AddParameter("PM_ScaledVar-CalcMethod", ParameterHandling.Continuous);

            // The command's string argument becomes the last segment of the navigation path.
            SimulateCommand = new RelayCommand<string>(SimulateCommandExecute, SimulateCommandCanExecute);
        }

        /// <inheritdoc />
        public override string Name => "Simulate";

        /// <summary>
        /// Provides simulate variable command.
        /// </summary>
        public ICommand SimulateCommand { get; }

        /// <summary>
        /// Provides the flag of ability to simulate scaled variable.
        /// </summary>
        public bool IsScaledEnabled
        {
            get
            {
                return isScaledEnabled;
            }

            private set
            {
                // Set receives the property name as a string, so renaming a property means
                // updating this string too. The same applies to the other three setters.
                Set("IsScaledEnabled", ref isScaledEnabled, value);
            }
        }

        /// <summary>
        /// Provides the flag of ability to simulate user-defined variable.
        /// </summary>
        public bool IsUserDefinedEnabled
        {
            get
            {
                return isUserDefinedEnabled;
            }

            private set
            {
                Set("IsUserDefinedEnabled", ref isUserDefinedEnabled, value);
            }
        }

        /// <summary>
        /// Provides the flag of ability to simulate volume variable.
        /// </summary>
        public bool IsVolumeEnabled
        {
            get
            {
                return isVolumeEnabled;
            }

            private set
            {
                Set("IsVolumeEnabled", ref isVolumeEnabled, value);
            }
        }

        /// <summary>
        /// Provides the flag of ability to simulate signal quality variable.
        /// </summary>
        public bool IsSignalQualityEnabled
        {
            get
            {
                return isSignalQualityEnabled;
            }

            private set
            {
                Set("IsSignalQualityEnabled", ref isSignalQualityEnabled, value);
            }
        }

        /// <inheritdoc />
        public override void Load()
        {
            // Creates the subscription only when none exists, so later Load calls reuse it instead
            // of adding duplicates.
            if (Subscriptions.Count == 0)
            {
                List<string> parameters = new List<string>()
                {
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

                // A single background subscription covers all sixteen value and status parameters.
                // Its id is kept in Subscriptions, which makes the check above skip it next time.
                SubscriptionId id = UipTools.Device.CreateSubscription(parameters, 5000, SubscriptionMode.Background, null);
                Subscriptions.Add(id);
            }

            base.Load();
        }

        /// <inheritdoc />
        protected override void RefreshValuesCallback()
        {
            // Recomputes the flags before the base refresh so they match the latest device options
            // and calculation methods.
            CheckOptions();

            base.RefreshValuesCallback();
        }

        /// <inheritdoc />
        protected override void ForceRefreshValuesCallback()
        {
            CheckOptions();

            base.ForceRefreshValuesCallback();
        }

        private void SimulateCommandExecute(string str)
        {
            // For example, an argument of Volume navigates to SimulateVariable\Volume.
            UipTools.Navigation.ExecuteNavigate("SimulateVariable\\" + str, true);
        }

        private bool SimulateCommandCanExecute(object param)
        {
            // Reads the device options at every query, so the command turns off as soon as the
            // device becomes write-protected.
            return !((Solmera.Dalnoren.Framework.UipTools)UipTools).Device.Options.IsWriteProtected;
        }

        private void CheckOptions()
        {
            // Signal quality and user-defined availability come only from the device's option
            // flags.
            IsSignalQualityEnabled = ((R5408DeviceOptions)((Solmera.Dalnoren.Framework.UipTools)UipTools).Device.Options).IsOptionSignalQualityEnabled;
            IsScaledEnabled = ((R5408DeviceOptions)((Solmera.Dalnoren.Framework.UipTools)UipTools).Device.Options).IsOptionScaledVariableEnabled;
            // Scaled simulation needs both the option and a scaled calculation method whose
            // display value is not "0".
            IsScaledEnabled = IsScaledEnabled && !Parameters["PM_ScaledVar-CalcMethod"].DisplayValue.Equals("0");
            IsUserDefinedEnabled = ((R5408DeviceOptions)((Solmera.Dalnoren.Framework.UipTools)UipTools).Device.Options).IsOptionUserDefinedVariableEnabled;
            // Volume depends only on the volume calculation method, not on any device option: a
            // method of "0" disables it.
            IsVolumeEnabled = !Parameters["PM_Volume-VolCalcMethod"].DisplayValue.Equals("0");
        }
    }
}
