using System.Collections.Generic;
using System.ComponentModel;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Defines data binding class for "UI/Uip/Page" element.<para />
    /// </summary>
    public class LevelSetupAdvancedViewModel : DevicePageBase
    {
        /// <summary>
        /// These keys are used both to read the device options and to filter PropertyChanged names,
        /// so each must match the option name exactly.
        /// </summary>
        private const string OptionUserDefinedVariableEnabled = "IsOptionUserDefinedVariableEnabled";
        private const string OptionHighLevelVerificationEnabled = "IsOptionHighLevelVerificationEnabled";


        #region fields
        /// <summary>
        /// True if the option is not installed
        /// </summary>
        private bool isUserDefinedVariableDisabled;
        /// <summary>
        /// True if the object has been disposed
        /// </summary>
        private bool disposed;
        private bool isSmartProofTestVisible;
        private bool isSmartProofTestDisabled;
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSetupAdvancedViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        internal LevelSetupAdvancedViewModel(UipUiTools uipTools, IPage parentPage) : base(uipTools, parentPage)
        {
            Label.Reference = "STR_Advanced";

            // The handler is removed in Dispose; without that, the device options would keep a
            // reference to this page through the event.
            UipTools.Device.Options.PropertyChanged += OnDeviceOptionsChanged;
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets the page name.
        /// </summary>
        public override string Name
        {
            // Fixed page name, separate from the label reference set in the constructor.
            get { return "Advanced"; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is User defined variable disabled.
        /// </summary>
        public bool IsUserDefinedVariableDisabled
        {
            get { return isUserDefinedVariableDisabled; }
            private set { Set(nameof(IsUserDefinedVariableDisabled), ref isUserDefinedVariableDisabled, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is smart proof test visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is smart proof test visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsSmartProofTestVisible
        {
            get { return isSmartProofTestVisible; }
            set { Set(nameof(IsSmartProofTestVisible), ref isSmartProofTestVisible, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is smart proof test disabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is smart proof test disabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsSmartProofTestDisabled
        {
            get { return isSmartProofTestDisabled; }
            set { Set(nameof(IsSmartProofTestDisabled), ref isSmartProofTestDisabled, value); }
        }

        /// <summary>
        /// Gets the user level offset parameter.
        /// </summary>
        /// <value>
        /// The user level offset parameter.
        /// </value>
        public IParameterViewModel UserLevelOffsetParameter { get; internal set; }

        /// <summary>
        /// Gets the user variable name parameter.
        /// </summary>
        /// <value>
        /// The user variable name parameter.
        /// </value>
        public IParameterViewModel UserVarNameParameter { get; internal set; }

        /// <summary>
        /// Gets the user inverter parameter.
        /// </summary>
        /// <value>
        /// The user defined inverter parameter.
        /// </value>
        public IParameterViewModel UserDefIregParameter { get; internal set; }

        /// <summary>
        /// Gets the user unit variable value parameter.
        /// </summary>
        /// <value>
        /// The user variable parameter.
        /// </value>
        public IParameterViewModel UserVarUnitParameter { get; internal set; }

        /// <summary>
        /// Gets the current state of the user variable.
        /// </summary>
        /// <value>
        /// The user variable state parameter.
        /// </value>
        public IParameterViewModel UserDefVariableValueParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the name of the user defined variable value parameter.
        /// </summary>
        /// <value>
        /// The name of the user defined variable value parameter.
        /// </value>
        internal string UserDefVariableValueParameterName { get; set; }

        #endregion


        #region protected methods
        /// <summary>
        /// Method called at the end of current RefreshValues operation.
        /// It is invoked on the UI thread, regardless of the thread on which the operation takes place.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Option flags are re-read on every refresh, not only on change events, so options
            // already set before this page subscribed are also reflected.
            UpdateSoftwareOptions();
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Method called at the end of current ForceRefreshValues operation.
        /// It is invoked on the UI thread, regardless of the thread on which the operation takes place.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            // Same re-read as on a normal refresh, done before the base callback completes.
            UpdateSoftwareOptions();
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Method called at the end of current ApplyChanges operation.
        /// It is invoked on the UI thread, regardless of the thread on which the operation takes place.
        /// </summary>
        protected override void ApplyChangesCallback()
        {
            // Reads the user variable value back from the device after an apply. Expects
            // SetUserDefinedVariable to have set the name; otherwise the list holds a single null
            // name.
            UipTools.Device.ReadParameters(new List<string> { this.UserDefVariableValueParameterName });
            base.ApplyChangesCallback();
        }

        /// <summary>
        /// Performs the application defined task associated with disposing the unmanaged resources.
        /// </summary>
        /// <param name="disposing">set to true if the method is called through the IDispose, and false if called through the finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing, so the handler is removed and base disposal runs
            // only once.
            if (disposed)
            {
                return;
            }

            // The event is removed only on explicit disposal; the finalizer path does not touch
            // other managed objects.
            if (disposing)
            {
                UipTools.Device.Options.PropertyChanged -= OnDeviceOptionsChanged;
            }
            disposed = true;
            base.Dispose(disposing);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Determines whether the device properties has changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other option are ignored.
            if (e.PropertyName == OptionUserDefinedVariableEnabled ||
                e.PropertyName == OptionHighLevelVerificationEnabled)
            {
                UpdateSoftwareOptions();
            }
        }

        /// <summary>
        /// Updates the software options.
        /// </summary>
        private void UpdateSoftwareOptions()
        {
            // Disabled is the inverse of the installed option: option off gives true.
            IsUserDefinedVariableDisabled = !UipTools.Device.Options.GetBoolOption(OptionUserDefinedVariableEnabled);
            // Counts as disabled only while the test is also visible: visible with the option off
            // gives true, hidden gives false whatever the option. Changing IsSmartProofTestVisible
            // does not recompute this flag until the next refresh or watched option change.
            IsSmartProofTestDisabled = !UipTools.Device.Options.GetBoolOption(OptionHighLevelVerificationEnabled) && IsSmartProofTestVisible;
        }
        #endregion
    }
}
