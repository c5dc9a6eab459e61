namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;

    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Tank;

    /// <summary>
    /// Base of the pages that show the device picture and the tank with the measured variables of the device
    /// (<see cref="AllVariablesViewModelBase"/>, <see cref="DiagOverviewViewModelBase"/>): antenna and seal, the
    /// variables shown, the alerts of the alert summary and the primary variable range.
    /// </summary>
    public abstract class VariablesPageBase : DevicePageBase
    {
        #region Private Fields

        /// <summary>
        /// Value of the auxiliary variable source parameter that means "not used".
        /// </summary>
        private const string AuxiliarySourceNotUsed = "11";

        /// <summary>
        /// Set by Dispose. The update methods return once it is set, so a value refresh finishing
        /// after disposal changes nothing.
        /// </summary>
        private bool disposed;
        private IParameterViewModel tagParameter;
        private IParameterViewModel alertSummaryParameter;
        private IParameterViewModel antennaTypeParameter;
        private IParameterViewModel antennaExtensionLengthParameter;
        private string tag;
        private DeviceControlAntennaType antennaType;
        private DeviceControlSealType sealType;
        private int alertStatus;
        private int alertsCount;
        private double range0;
        private double range100;
        private bool isScaledEnabled;
        private bool isUserDefinedEnabled;
        private bool isVolumeEnabled;
        private bool isSignalQualityEnabled;
        private bool isAuxiliaryEnabled;
        private bool tankControlRenderEnabled;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="VariablesPageBase"/> class.
        /// </summary>
        /// <param name="uipTools">The Uip tools.</param>
        /// <param name="parentPage">The parent page.</param>
        protected VariablesPageBase(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Enumeration follows the comparer's order, and UpdateAlerts takes the first matching
            // entry. So this order decides which category wins when several masks match. Example:
            // with {3: 0x0F, 1: 0xF0} and summary 0x11, both match; the result is 3 if 3
            // enumerates first.
            this.AlertStatusMask = new SortedDictionary<int, uint>(new ReverseComparer<int>());
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the variable mapping provider: which variables the tank shows and where.
        /// </summary>
        public virtual VariableMappingProvider MappingProvider { get; internal set; }

        /// <summary>
        /// Gets the tag of the device.
        /// </summary>
        public string Tag
        {
            get { return this.tag; }
            protected set { this.Set(nameof(this.Tag), ref this.tag, value); }
        }

        /// <summary>
        /// Gets the antenna the device picture draws.
        /// </summary>
        public DeviceControlAntennaType AntennaType
        {
            get { return this.antennaType; }
            private set { this.Set(nameof(this.AntennaType), ref this.antennaType, value); }
        }

        /// <summary>
        /// Gets the process seal the device picture draws.
        /// </summary>
        public DeviceControlSealType SealType
        {
            get { return this.sealType; }
            private set { this.Set(nameof(this.SealType), ref this.sealType, value); }
        }

        /// <summary>
        /// Gets the transmitter head the device picture draws.
        /// </summary>
        public DeviceControlTransmitterHeadType TransmitterHeadType { get; internal set; }

        /// <summary>
        /// Gets the provider of the antenna and seal of the device picture.
        /// </summary>
        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; internal set; }

        /// <summary>
        /// Gets the category of the most severe active alert (0 if none).
        /// </summary>
        public int AlertStatus
        {
            get { return this.alertStatus; }
            private set { this.Set(nameof(this.AlertStatus), ref this.alertStatus, value); }
        }

        /// <summary>
        /// Gets the number of active alerts.
        /// </summary>
        public int AlertsCount
        {
            get { return this.alertsCount; }
            private set { this.Set(nameof(this.AlertsCount), ref this.alertsCount, value); }
        }

        /// <summary>
        /// Gets the value at 0 % of the range the tank shows.
        /// </summary>
        public double Range0
        {
            get { return this.range0; }
            protected set { this.Set(nameof(this.Range0), ref this.range0, value); }
        }

        /// <summary>
        /// Gets the value at 100 % of the range the tank shows.
        /// </summary>
        public double Range100
        {
            get { return this.range100; }
            protected set { this.Set(nameof(this.Range100), ref this.range100, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the scaled variable is shown (option purchased and calculation method set).
        /// </summary>
        public bool IsScaledEnabled
        {
            get { return this.isScaledEnabled; }
            private set { this.Set(nameof(this.IsScaledEnabled), ref this.isScaledEnabled, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the user defined variable is shown (option purchased).
        /// </summary>
        public bool IsUserDefinedEnabled
        {
            get { return this.isUserDefinedEnabled; }
            private set { this.Set(nameof(this.IsUserDefinedEnabled), ref this.isUserDefinedEnabled, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the volume is shown (calculation method set).
        /// </summary>
        public bool IsVolumeEnabled
        {
            get { return this.isVolumeEnabled; }
            private set { this.Set(nameof(this.IsVolumeEnabled), ref this.isVolumeEnabled, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the signal quality is shown (option purchased).
        /// </summary>
        public bool IsSignalQualityEnabled
        {
            get { return this.isSignalQualityEnabled; }
            private set { this.Set(nameof(this.IsSignalQualityEnabled), ref this.isSignalQualityEnabled, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the auxiliary variable is shown (its source is not "not used").
        /// </summary>
        public bool IsAuxiliaryEnabled
        {
            get { return this.isAuxiliaryEnabled; }
            private set { this.Set(nameof(this.IsAuxiliaryEnabled), ref this.isAuxiliaryEnabled, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the tank is drawn; it is drawn once the values are read.
        /// </summary>
        public bool TankControlRenderEnabled
        {
            get { return this.tankControlRenderEnabled; }
            private set { this.Set(nameof(this.TankControlRenderEnabled), ref this.tankControlRenderEnabled, value); }
        }

        /// <summary>
        /// Gets the converter of the label of the auxiliary percent of range.
        /// </summary>
        public IValueConverter LabelPercentAuxiliaryConverter { get; internal set; }

        /// <summary>
        /// Gets the 'Auxiliary Variable Source' parameter.
        /// </summary>
        public ParameterViewModelBase AuxiliaryParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Level' value parameter.
        /// </summary>
        public IParameterViewModel LevelValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Level' status parameter.
        /// </summary>
        public IParameterViewModel LevelStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Ullage' (distance) value parameter.
        /// </summary>
        public IParameterViewModel UllageValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Ullage' (distance) status parameter.
        /// </summary>
        public IParameterViewModel UllageStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Level Rate' status parameter.
        /// </summary>
        public IParameterViewModel LevelRateStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Signal Strength' status parameter.
        /// </summary>
        public IParameterViewModel SignalStrengthStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Volume' value parameter.
        /// </summary>
        public IParameterViewModel VolumeValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Volume' status parameter.
        /// </summary>
        public IParameterViewModel VolumeStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Volume Calculation Method' parameter.
        /// </summary>
        public IParameterViewModel VolumeCalculationMethodParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Signal Quality' status parameter.
        /// </summary>
        public IParameterViewModel SignalQualityStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Scaled Variable' status parameter.
        /// </summary>
        public IParameterViewModel ScaledVariableStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Scaled Variable Calculation Method' parameter.
        /// </summary>
        public IParameterViewModel ScaledVariableCalcMethodParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Surface Signal to Noise Ratio' parameter.
        /// </summary>
        public IParameterViewModel SurfaceParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Bottom Shape Height' parameter.
        /// </summary>
        public IParameterViewModel BottomShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Tank Bottom Shape' parameter.
        /// </summary>
        public IParameterViewModel TankBottomShapeParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Mounting Type' parameter.
        /// </summary>
        public IParameterViewModel MountingTypeParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Product Type' parameter.
        /// </summary>
        public IParameterViewModel ProductTypeParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Tank Top Shape' parameter.
        /// </summary>
        public IParameterViewModel TankTopShapeParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Top Shape Height' parameter.
        /// </summary>
        public IParameterViewModel TopShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Tank Shape' parameter.
        /// </summary>
        public IParameterViewModel TankShapeParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Tank End Shape' parameter.
        /// </summary>
        public IParameterViewModel TankEndShapeParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Tank Shape Height' parameter.
        /// </summary>
        public IParameterViewModel TankShapeHeightParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Tank Shape Width' parameter.
        /// </summary>
        public IParameterViewModel TankShapeWidthParameter { get; internal set; }

        /// <summary>
        /// Gets the 'End Shape Length' parameter.
        /// </summary>
        public IParameterViewModel EndShapeLengthParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Reference Height' parameter.
        /// </summary>
        public IParameterViewModel ReferenceHeightParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Tag' parameter.
        /// </summary>
        public IParameterViewModel TagParameter
        {
            get
            {
                return this.tagParameter;
            }

            internal set
            {
                this.Listen(ref this.tagParameter, value, this.OnTagParameterChanged);
            }
        }

        /// <summary>
        /// Gets the 'Antenna Type' parameter.
        /// </summary>
        public IParameterViewModel AntennaTypeParameter
        {
            get
            {
                return this.antennaTypeParameter;
            }

            internal set
            {
                this.Listen(ref this.antennaTypeParameter, value, this.OnAntennaChanged);
            }
        }

        /// <summary>
        /// Gets the 'Antenna Extension Length' parameter.
        /// </summary>
        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get
            {
                return this.antennaExtensionLengthParameter;
            }

            internal set
            {
                this.Listen(ref this.antennaExtensionLengthParameter, value, this.OnAntennaChanged);
            }
        }

        /// <summary>
        /// Gets the 'Alert Summary' parameter.
        /// </summary>
        public IParameterViewModel AlertSummaryParameter
        {
            get
            {
                return this.alertSummaryParameter;
            }

            internal set
            {
                this.Listen(ref this.alertSummaryParameter, value, this.OnAlertSummaryChanged);
            }
        }

        /// <summary>
        /// Gets or sets the mask of the alert summary bits that are counted as active alerts.
        /// </summary>
        internal uint AlertsCountMask { get; set; }

        /// <summary>
        /// Gets the alert summary masks per alert category, the most severe category first.
        /// </summary>
        internal IDictionary<int, uint> AlertStatusMask { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the page: subscribes the measured variables and the alert summary.
        /// </summary>
        public override void Load()
        {
            // The subscription is created only on the first Load, so later loads add no second
            // subscription.
            if (this.Subscriptions.Count == 0)
            {
                // Entries without a device parameter or its info are skipped. Names are made
                // distinct because several properties can point to the same device parameter.
                List<string> parameterList = this.GetSubscribedParameters()
                    .Where(parameter => parameter?.DeviceParameter?.Info != null)
                    .Select(parameter => parameter.DeviceParameter.Info.Name)
                    .Distinct()
                    .ToList();

                // Nothing is subscribed when no parameter qualifies or no device is present.
                if (parameterList.Count > 0 && this.UipTools?.Device != null)
                {
                    this.Subscriptions.Add(this.UipTools.Device.CreateSubscription(parameterList));
                }
            }

            // The base load runs after the subscription has been added.
            base.Load();
        }

        /// <summary>
        /// Translates the page; the texts of the enumerated parameters shown are refreshed.
        /// </summary>
        public override void Translate()
        {
            // These display values are translated texts. Raising PropertyChanged makes bindings
            // read them again, and for the tag it also updates Tag through OnTagParameterChanged.
            this.AuxiliaryParameter?.RaisePropertyChanged(nameof(IParameterViewModel.DisplayValue));
            this.TagParameter?.RaisePropertyChanged(nameof(IParameterViewModel.DisplayValue));

            base.Translate();
        }

        /// <summary>
        /// Gives the parameters the page subscribes (read periodically while it is shown).
        /// </summary>
        /// <returns>The parameters; null entries are skipped.</returns>
        protected abstract IEnumerable<IParameterViewModel> GetSubscribedParameters();

        /// <summary>
        /// Updates the range the tank shows (<see cref="Range0"/>, <see cref="Range100"/>).
        /// </summary>
        protected abstract void UpdatePvRangeInfo();

        /// <summary>
        /// Called when the Tag parameter has changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnTagParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayValue changes matter here; other property changes of the parameter are
            // ignored.
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                this.Tag = this.TagParameter?.DisplayValue;
            }
        }

        /// <summary>
        /// Called on the UI thread after the values were read.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Both the normal and the forced refresh end in UpdateValues before the base callback
            // runs.
            this.UpdateValues();
            base.RefreshValuesCallback();
        }

        /// <summary>
        /// Called on the UI thread after the values were read from the device.
        /// </summary>
        protected override void ForceRefreshValuesCallback()
        {
            this.UpdateValues();
            base.ForceRefreshValuesCallback();
        }

        /// <summary>
        /// Updates everything derived from the values read.
        /// </summary>
        protected virtual void UpdateValues()
        {
            if (this.disposed)
            {
                return;
            }

            // The options are checked first so that the visibility flags match the values just
            // read. The tank is enabled last, so it is first drawn with the range, mapping,
            // antenna and alerts already set.
            this.CheckOptions();
            this.UpdatePvRangeInfo();
            // The mapping provider is optional; without one, no variable data is mapped.
            this.MappingProvider?.UpdateVariableData(this.Parameters);
            this.UpdateAntennaType();
            this.UpdateAlerts();

            // The tank is drawn once the values are read; this speeds up the loading of the UIP.
            this.TankControlRenderEnabled = true;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Setting the four properties to null runs Listen, which removes the page's handlers.
            // The parameter view models then no longer reference the page through their events.
            // The disposed flag skips this on a second call.
            if (!this.disposed && disposing)
            {
                this.TagParameter = null;
                this.AntennaTypeParameter = null;
                this.AntennaExtensionLengthParameter = null;
                this.AlertSummaryParameter = null;
            }

            // Set even when not disposing, so the update methods stop in both cases.
            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets a software option of the device; an option the device does not report counts as not purchased.
        /// </summary>
        /// <param name="optionName">Name of the option.</param>
        /// <returns>'True' if the option is purchased.</returns>
        protected bool GetOption(string optionName)
        {
            IFieldDeviceOptions options = this.UipTools?.Device?.Options;
            // A missing device, missing options or an option the device does not report all give
            // false.
            return options != null && options.TryGetBoolOption(optionName, out bool value) && value;
        }

        /// <summary>
        /// Replaces a parameter the page listens to.
        /// </summary>
        /// <param name="field">The field of the parameter.</param>
        /// <param name="value">The new parameter, or null.</param>
        /// <param name="handler">The handler of its changes.</param>
        protected void Listen(ref IParameterViewModel field, IParameterViewModel value, PropertyChangedEventHandler handler)
        {
            // Assigning the same instance again does nothing, so the handler is never attached
            // twice.
            if (field == value)
            {
                return;
            }

            // The handler is removed by delegate equality. Each property always passes the same
            // method, so detaching matches the delegate that was attached.
            if (field != null)
            {
                field.PropertyChanged -= handler;
            }

            field = value;
            if (field != null)
            {
                field.PropertyChanged += handler;
            }
        }

        /// <summary>
        /// Checks which variables are shown: purchased options and configured calculations.
        /// </summary>
        private void CheckOptions()
        {
            // The options are read on every refresh, so a purchased option shows without reloading
            // the page.
            this.IsSignalQualityEnabled = this.GetOption("IsOptionSignalQualityEnabled");
            this.IsUserDefinedEnabled = this.GetOption("IsOptionUserDefinedVariableEnabled");

            // The scaled variable is only shown if its calculation method is not "none".
            this.IsScaledEnabled = this.GetOption("IsOptionScaledVariableEnabled")
                && this.ScaledVariableCalcMethodParameter?.DisplayValue != "0";

            // The volume is hidden when its method parameter is absent. A missing scaled method
            // parameter compares null with "0" instead, so the scaled variable stays shown when
            // its option is purchased.
            this.IsVolumeEnabled = this.VolumeCalculationMethodParameter != null
                && this.VolumeCalculationMethodParameter.DisplayValue != "0";

            // The auxiliary variable is only shown if its source is not "not used".
            this.IsAuxiliaryEnabled = this.AuxiliaryParameter != null
                && this.AuxiliaryParameter.DisplayValue != AuxiliarySourceNotUsed;
        }

        /// <summary>
        /// Updates the antenna and seal of the device picture.
        /// </summary>
        private void UpdateAntennaType()
        {
            // Without a provider or an antenna type parameter, the picture keeps its last antenna
            // and seal. The extension length is optional and passed as null when absent.
            if (this.disposed || this.DeviceControlInformationProvider == null || this.AntennaTypeParameter == null)
            {
                return;
            }

            this.AntennaType = this.DeviceControlInformationProvider.ProvideAntennaType(
                this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            this.SealType = this.DeviceControlInformationProvider.ProvideSealType(
                this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
        }

        /// <summary>
        /// Updates the alert state and count from the alert summary.
        /// </summary>
        private void UpdateAlerts()
        {
            // A missing summary, or one that is not a decimal uint, leaves AlertStatus and
            // AlertsCount at their previous values.
            if (this.disposed || this.AlertSummaryParameter == null
                || !uint.TryParse(this.AlertSummaryParameter.DisplayValue, out uint status))
            {
                return;
            }

            // Stays 0 when no mask matches the summary.
            int newAlertStatus = 0;
            foreach (KeyValuePair<int, uint> item in this.AlertStatusMask)
            {
                if ((status & item.Value) != 0)
                {
                    newAlertStatus = item.Key;
                    break;
                }
            }

            this.AlertStatus = newAlertStatus;

            // Only the bits in AlertsCountMask are counted.
            status &= this.AlertsCountMask;
            int count = 0;
            while (status > 0)
            {
                // Each step clears the lowest set bit, so the loop runs once per set bit. Example:
                // summary 0b1011 with mask 0b0011 leaves 0b0011, which gives two steps and a count
                // of 2.
                status &= status - 1;
                count++;
            }

            this.AlertsCount = count;
        }

        /// <summary>
        /// Both antenna parameters share this handler. A change of either one recomputes both the
        /// antenna and the seal.
        /// </summary>
        private void OnAntennaChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                this.UpdateAntennaType();
            }
        }

        private void OnAlertSummaryChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                this.UpdateAlerts();
            }
        }

        #endregion
    }
}
