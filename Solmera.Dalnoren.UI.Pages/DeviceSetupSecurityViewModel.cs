using System;
using System.ComponentModel;
using System.Windows;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// ViewModel for <see cref="DeviceSetupSecurityView"/>.
    /// </summary>
    public class DeviceSetupSecurityViewModel : DevicePageBase
    {
        /// <summary>
        /// A value indicating whether this object is disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The backing field for the software write-protection status.
        /// </summary>
        private string writeProtectionSW = "...";

        /// <summary>
        /// The backing field for the hardware write-protection status.
        /// </summary>
        private string writeProtectionHW = "...";

        /// <summary>
        /// The backing field for the visibility of the Bluetooth page.
        /// </summary>
        private Visibility bluetoothVisibility = Visibility.Collapsed;

        /// <summary>
        /// The backing field for the name of this view.
        /// </summary>
        private string name;

        /// <summary>
        /// The backing field for the write-protection hardware option.
        /// </summary>
        private string writeProtectionHWOption;

        /// <summary>
        /// The backing field for the alarm setup configuration.
        /// </summary>
        private bool isConfigEnabledAlarm;

        /// <summary>
        /// The backing field for the label for the counter and the timestamp.
        /// </summary>
        private string counterAndTimestamp;

        /// <summary>
        /// The backing field for the SIS Disabled option value.
        /// </summary>
        private bool isSisDisabled;

        /// <summary>
        /// The backing field for the SIS Visible option value.
        /// </summary>
        private bool isSisVisible;

        /// <summary>
        /// The backing field for the enable/disable state of the RTD and Internal temperature links.
        /// </summary>
        private bool isLinkDisabled;

        /// <summary>
        /// The backing field for the SIS Timestamp parameter.
        /// </summary>
        private IParameterViewModel sisTimestampParameter;

        /// <summary>
        /// The backing field for the SIS Counter parameter.
        /// </summary>
        private IParameterViewModel sisCounterParameter;

        /// <summary>
        /// The backing field for the  reset option value.
        /// </summary>
        private bool isResetEnabled;

        /// <summary>
        /// The backing field for the reset parameter
        /// </summary>
        private IParameterViewModel resetAvailabilityParameter;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSetupSecurityViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The uipTools object created by <see cref="UipAppBase.PerformInit(string, bool)"/> call.</param>
        /// <param name="parentPage">The parent page.</param>
        public DeviceSetupSecurityViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Security";
            this.name = "Security";

            // "..." is the placeholder shown until the SIS counter and timestamp can be parsed.
            this.CounterAndTimestamp = "...";
            this.UipTools.Device.Options.PropertyChanged += this.OnDeviceOptionsChanged;

            // These subscriptions are removed in Dispose.
            this.PropertyChanged += this.PagePropertyChanged;
        }

        /// <summary>
        /// Gets the name of this view.
        /// </summary>
        public override string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Gets the alarm config parameter.
        /// </summary>
        public IParameterViewModel AlarmConfigParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the high alarm parameter.
        /// </summary>
        public IParameterViewModel HighAlarmParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the low alarm parameter.
        /// </summary>
        public IParameterViewModel LowAlarmParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the high saturation parameter.
        /// </summary>
        public IParameterViewModel HighSaturationParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the low saturation parameter.
        /// </summary>
        public IParameterViewModel LowSaturationParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the write protect status parameter.
        /// </summary>
        public IParameterViewModel WriteProtectStatusParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the visibility of the Bluetooth page.
        /// </summary>
        public Visibility BluetoothVisibility
        {
            get
            {
                return this.bluetoothVisibility;
            }

            private set
            {
                this.Set(nameof(this.BluetoothVisibility), ref this.bluetoothVisibility, value);
            }
        }

        /// <summary>
        /// Get the radio ID parameter.
        /// </summary>
        public IParameterViewModel RadioIdParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the bluetooth resets parameter.
        /// </summary>
        public IParameterViewModel BluetoothResetsParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the value indicating whether the reset option is enabled.
        /// </summary>
        public bool IsResetEnabled
        {
            get
            {
                return this.isResetEnabled;
            }

            private set
            {
                this.Set(nameof(this.IsResetEnabled), ref this.isResetEnabled, value);
            }
        }

        /// <summary>
        /// Gets the text telling whether the software write-protection is enabled.
        /// </summary>
        public string WriteProtectionSW
        {
            get
            {
                return this.writeProtectionSW;
            }

            private set
            {
                this.Set(nameof(this.WriteProtectionSW), ref this.writeProtectionSW, value);
            }
        }

        /// <summary>
        /// Gets the text telling whether the hardware write-protection is enabled.
        /// </summary>
        public string WriteProtectionHW
        {
            get
            {
                return this.writeProtectionHW;
            }

            private set
            {
                this.Set(nameof(this.WriteProtectionHW), ref this.writeProtectionHW, value);
            }
        }

        /// <summary>
        /// Gets the Write Protection Software Option.
        /// </summary>
        public string WriteProtectionSWOption { get; internal set; }

        /// <summary>
        /// Gets the Write Protection Hardware Option.
        /// </summary>
        public string WriteProtectionHWOption
        {
            get
            {
                return this.writeProtectionHWOption;
            }

            internal set
            {
                // An empty or null option turns off the hardware status update. WriteProtectionHW
                // then keeps its initial "...".
                this.IsConfigEnabledWriteProtectionHardware = !string.IsNullOrEmpty(value);
                this.Set(nameof(this.WriteProtectionHWOption), ref this.writeProtectionHWOption, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the alarm setup enabled.
        /// </summary>
        public bool IsConfigEnabledAlarm
        {
            get
            {
                return this.isConfigEnabledAlarm;
            }

            internal set
            {
                // The backing field is written directly, without a change notification. Name and
                // Label switch between the alarm and plain security variants with it.
                this.isConfigEnabledAlarm = value;

                this.name = this.isConfigEnabledAlarm ? "AlarmSecurity" : "Security";
                this.Label.Reference = this.isConfigEnabledAlarm ? "STR_AlarmSecurity" : "STR_Security";
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the hardware write-protection status setup enabled.
        /// </summary>
        public bool IsConfigEnabledWriteProtectionHardware { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the SIS viewmodel is fully initialized and parameters are available.
        /// </summary>
        public bool IsConfigEnabledSis { get; internal set; }

        /// <summary>
        /// Gets the operational mode parameter coming from the device.
        /// </summary>
        public IParameterViewModel OperationalModeDeviceParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the operational mode parameter.
        /// </summary>
        public IParameterViewModel OperationalModeParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets or sets the Operational Mode Option.
        /// </summary>
        public string OperationalModeOption { get; internal set; }

        /// <summary>
        /// Gets the safety mode parameter.
        /// </summary>
        public IParameterViewModel SafetyModeParameter
        {
            get; internal set;
        }

        /// <summary>
        /// Gets or sets the Safety Mode Option.
        /// </summary>
        public string SafetyModeOption { get; internal set; }

        /// <summary>
        /// Gets or sets the Sis Enabled Option.
        /// </summary>
        public string SisEnabledOption { get; internal set; }

        /// <summary>
        /// Gets or sets the Sis Capable Option.
        /// </summary>
        public string SisCapableOption { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the sis section is disabled.
        /// </summary>
        public bool IsSisDisabled
        {
            get
            {
                return this.isSisDisabled;
            }

            private set
            {
                this.Set(nameof(this.IsSisDisabled), ref this.isSisDisabled, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the sis section is visible.
        /// </summary>
        public bool IsSisVisible
        {
            get
            {
                return this.isSisVisible;
            }

            private set
            {
                this.Set(nameof(this.IsSisVisible), ref this.isSisVisible, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether link buttons are disabled.
        /// </summary>
        public bool IsLinkDisabled
        {
            get
            {
                return this.isLinkDisabled;
            }

            private set
            {
                this.Set(nameof(this.IsLinkDisabled), ref this.isLinkDisabled, value);
            }
        }

        /// <summary>
        /// Gets the SIS Timestamp parameter coming from the device.
        /// </summary>
        public IParameterViewModel SisTimestampParameter
        {
            get
            {
                return this.sisTimestampParameter;
            }

            internal set
            {
                // The handler is detached from the old parameter before the new one is attached.
                // This way a replaced parameter no longer drives the label, and the same instance
                // is never subscribed twice.
                if (this.sisTimestampParameter != null)
                {
                    this.sisTimestampParameter.PropertyChanged -= this.OnCounterAndTimestampChanged;
                }

                this.sisTimestampParameter = value;

                if (this.sisTimestampParameter != null)
                {
                    this.sisTimestampParameter.PropertyChanged += this.OnCounterAndTimestampChanged;
                }
            }
        }

        /// <summary>
        /// Gets the SIS Counter parameter coming from the device.
        /// </summary>
        public IParameterViewModel SisCounterParameter
        {
            get
            {
                return this.sisCounterParameter;
            }

            internal set
            {
                // The handler is detached from the old parameter before the new one is attached.
                // This way a replaced parameter no longer drives the label, and the same instance
                // is never subscribed twice.
                if (this.sisCounterParameter != null)
                {
                    this.sisCounterParameter.PropertyChanged -= this.OnCounterAndTimestampChanged;
                }

                this.sisCounterParameter = value;

                if (this.sisCounterParameter != null)
                {
                    this.sisCounterParameter.PropertyChanged += this.OnCounterAndTimestampChanged;
                }
            }
        }

        /// <summary>
        /// Gets the label for the counter and the timestamp.
        /// </summary>
        public string CounterAndTimestamp
        {
            get
            {
                return this.counterAndTimestamp;
            }

            set
            {
                this.Set(nameof(this.CounterAndTimestamp), ref this.counterAndTimestamp, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="IParameterViewModel"/> which holds the state of the availability of the Bluetooth
        /// page.
        /// </summary>
        internal IParameterViewModel BluetoothAvailabilityParameter
        {
            private get;

            set;
        }

        /// <summary>
        /// Gets or sets the bit-mask used to determine if the Bluetooth page is available. This is used in conjunction
        /// with the <see cref="BluetoothAvailabilityParameter"/>.
        /// </summary>
        internal uint BluetoothAvailabilityMask
        {
            private get; set;
        }

        /// <summary>
        /// Gets or sets the <see cref="IParameterViewModel"/> which holds the state of the availability of the Reset 
        /// option.
        /// </summary>
        internal IParameterViewModel ResetAvailabilityParameter
        {
            private get
            {
                return this.resetAvailabilityParameter;
            }

            set
            {
                // The handler is attached only when a different instance is assigned, so assigning
                // the same instance again adds no second subscription.
                if (this.ResetAvailabilityParameter != value)
                {
                    this.resetAvailabilityParameter = value;
                    this.ResetAvailabilityParameter.PropertyChanged += this.OnResetAvailabilityChanged;
                }
            }
        }

        /// <inheritdoc/>
        public override void Load()
        {
            base.Load();

            // The label is built after the base load, so it reflects the values that were just
            // loaded.
            this.UpdateCounterAndTimestamp();
        }

        /// <summary>
        /// <para>Translates the restricted resources using the current CLDR culture in UIP.</para>
        /// <para>Use this method to update the UI when the culture is changed at runtime.</para>
        /// </summary>
        public override void Translate()
        {
            base.Translate();

            // These are re-run so the enabled and disabled texts and the alarm item labels pick up
            // the new culture.
            this.UpdateAlarm();
            this.UpdateWriteProtection();

            // The SIS parameters are only touched when SIS is configured, because the update
            // methods dereference them unchecked.
            if (this.IsConfigEnabledSis)
            {
                (this.OperationalModeParameter as ILocalizable)?.Translate();
                (this.SafetyModeParameter as ILocalizable)?.Translate();

                this.UpdateCounterAndTimestamp();
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return at once, so the handlers are not removed twice and base
            // disposal runs only once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // This removes the two subscriptions made in the constructor.
                this.UipTools.Device.Options.PropertyChanged -= this.OnDeviceOptionsChanged;
                this.PropertyChanged -= this.PagePropertyChanged;

                if (this.ResetAvailabilityParameter != null)
                {
                    this.ResetAvailabilityParameter.PropertyChanged -= this.OnResetAvailabilityChanged;
                }

                // Setting these to null goes through the setters, which detach
                // OnCounterAndTimestampChanged from both parameters.
                this.SisTimestampParameter = null;
                this.SisCounterParameter = null;
            }

            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <inheritdoc />
        protected override void RefreshValuesSync(Action operationCallback)
        {
            // The counter and timestamp values are invalidated before the base refresh runs, so
            // they are read again along with the rest of the page.
            this.SisTimestampParameter?.DeviceParameter.Value.Invalidate();
            this.SisCounterParameter?.DeviceParameter.Value.Invalidate();

            base.RefreshValuesSync(operationCallback);
        }

        /// <inheritdoc/>
        protected override void RefreshValuesCallback()
        {
            this.RefreshPage();

            if (this.BluetoothAvailabilityParameter != null)
            {
                // The unboxing cast requires DeviceValue to hold a boxed uint. Any other type
                // throws here.
                var availability = (uint)this.BluetoothAvailabilityParameter.DeviceValue;
                // Example: an availability of 0x6 with a mask of 0x2 gives 0x2, so the page is
                // shown. A mask of 0 always collapses it.
                this.BluetoothVisibility = (availability & this.BluetoothAvailabilityMask) != 0 ? Visibility.Visible : Visibility.Collapsed;
            }

            base.RefreshValuesCallback();
        }

        /// <inheritdoc/>
        protected override void ForceRefreshValuesCallback()
        {
            this.RefreshPage();
            base.ForceRefreshValuesCallback();
        }

        private void UpdateWriteProtection()
        {
            this.WriteProtectionSW = this.UipTools.Device.Options.GetBoolOption(this.WriteProtectionSWOption)
                            ? ResourceManager.FindString("STR_Enabled")
                            : ResourceManager.FindString("STR_Disabled");

            if (this.IsConfigEnabledWriteProtectionHardware)
            {
                this.WriteProtectionHW = this.UipTools.Device.Options.GetBoolOption(this.WriteProtectionHWOption)
                                         ? ResourceManager.FindString("STR_Enabled") :
                                           ResourceManager.FindString("STR_Disabled");
            }
        }

        private void UpdateAlarm()
        {
            // AlarmConfigParameter, HighAlarmParameter and LowAlarmParameter must be assigned
            // whenever IsConfigEnabledAlarm is true.
            if (this.IsConfigEnabledAlarm)
            {
                AlarmSaturationDataHandler.SetAlarmModeItemLabels(this.AlarmConfigParameter, this.HighAlarmParameter, this.LowAlarmParameter);
                this.AlarmConfigParameter.RefreshValue();
            }
        }

        private void UpdateOperationalMode()
        {
            // The SIS parameters are dereferenced without null checks. IsConfigEnabledSis must
            // only be true once they are assigned.
            if (this.IsConfigEnabledSis)
            {
                // Any non-zero option value collapses to 1. For example, 3 is written as 1.
                this.OperationalModeParameter.DeviceParameter.Value.SetDeviceValue(
                    this.UipTools.Device.Options.GetUintOption(this.OperationalModeOption) == 0 ? 0 : 1);
            }
        }

        private void UpdateSafetyMode()
        {
            if (this.IsConfigEnabledSis)
            {
                this.SafetyModeParameter.DeviceParameter.Value.SetDeviceValue(
                this.UipTools.Device.Options.GetBoolOption(this.SafetyModeOption) ? 1 : 0);
            }
        }

        private void UpdateSoftwareOptions()
        {
            if (this.IsConfigEnabledSis)
            {
                // The enabled option wins over the capable option. Capable but not enabled shows
                // the section disabled, and neither hides it.
                if (this.UipTools.Device.Options.GetBoolOption(this.SisEnabledOption))
                {
                    this.IsSisDisabled = false;
                    this.IsSisVisible = true;
                }
                else if (this.UipTools.Device.Options.GetBoolOption(this.SisCapableOption))
                {
                    this.IsSisDisabled = true;
                    this.IsSisVisible = true;
                }
                else
                {
                    this.IsSisDisabled = false;
                    this.IsSisVisible = false;
                }

                // The same rule is applied in PagePropertyChanged. Both places must stay alike, or
                // the links will disagree depending on which event came last.
                this.IsLinkDisabled = this.IsCommunicationBusy || this.IsSisDisabled;
            }
        }

        private void RefreshPage()
        {
            // The software options run first, so the SIS visibility and the link state are current
            // before the remaining values are pushed to the view.
            this.UpdateSoftwareOptions();
            this.UpdateWriteProtection();
            this.UpdateAlarm();
            this.UpdateOperationalMode();
            this.UpdateSafetyMode();
            this.UpdateCounterAndTimestamp();
        }

        private void OnDeviceOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Option changes are matched by the option name held in the configured option
            // properties. A null configured name matches only a null property name.
            if (string.Equals(e.PropertyName, this.WriteProtectionSWOption))
            {
                this.UpdateWriteProtection();
            }
            else if (string.Equals(e.PropertyName, nameof(this.UipTools.Device.Options.IsWriteProtected)))
            {
                this.UpdateResetButton();
            }

            if (this.IsConfigEnabledSis)
            {
                if (string.Equals(e.PropertyName, this.OperationalModeOption))
                {
                    this.UpdateOperationalMode();
                }
                else if (string.Equals(e.PropertyName, this.SafetyModeOption))
                {
                    this.UpdateSafetyMode();
                }
                else if (string.Equals(e.PropertyName, this.SisEnabledOption) ||
                         string.Equals(e.PropertyName, this.SisCapableOption))
                {
                    this.UpdateSoftwareOptions();
                }
            }
        }

        private void OnCounterAndTimestampChanged(object sender, PropertyChangedEventArgs e)
        {
            // A parameter event can still arrive after disposal, and the disposed check keeps it
            // from rewriting the label then.
            if (!this.disposed && string.Equals(e.PropertyName, nameof(IParameterViewModel.DisplayValue)))
            {
                this.UpdateCounterAndTimestamp();
            }
        }

        private void UpdateCounterAndTimestamp()
        {
            if (!this.IsConfigEnabledSis)
            {
                return;
            }

            // The label is built only when both display values parse as unsigned integers. A
            // missing parameter, empty text or a non-numeric value falls back to "...".
            if (uint.TryParse(this.SisCounterParameter?.DisplayValue, out uint counter))
            {
                if (uint.TryParse(this.SisTimestampParameter?.DisplayValue, out uint timestamp))
                {
                    // The converter is looked up by the "McuTimestampConverter" key and cast, so a
                    // tool under that key must exist and be a McuTimestampConverterTool, or this
                    // throws.
                    DateTime timestampDate = ((McuTimestampConverterTool)this.UipTools.CustomTools["McuTimestampConverter"]).GetRealTime(timestamp);

                    // A timestamp later than the local clock gives a negative span, which is shown
                    // as unknown rather than as a negative age.
                    TimeSpan lastChangedAt = DateTime.Now - timestampDate;
                    string ago;

                    if (lastChangedAt.TotalSeconds < 0)
                    {
                        ago = ResourceManager.FindString("STR_Unknown") + ")";
                    }
                    else if (lastChangedAt.TotalSeconds < 60)
                    {
                        // Less than 60 seconds...
                        ago = ResourceManager.FindString("STR_aFewSecondsAgo") + ")";
                    }
                    else if (lastChangedAt.TotalMinutes < 15)
                    {
                        // Less than 15 minutes...
                        if (lastChangedAt.Minutes == 1)
                        {
                            ago = lastChangedAt.Minutes.ToString() + " " + ResourceManager.FindString("STR_MinuteAgo") + ")";
                        }
                        else
                        {
                            ago = lastChangedAt.Minutes.ToString() + " " + ResourceManager.FindString("STR_MinutesAgo") + ")";
                        }
                    }
                    else
                    {
                        // Past 15 minutes, a change made today shows only the time, and an older
                        // change shows only the date.
                        if (DateTime.Today == timestampDate.Date)
                        {
                            ago = ResourceManager.FindString("STR_TodayAt") + " " + timestampDate.ToShortTimeString() + ")";
                        }
                        else
                        {
                            ago = timestampDate.ToShortDateString() + ")";
                        }
                    }
                    // Each branch above ends with ")" to close the "(" added here. For example, a
                    // counter of 5 changed 3 minutes ago gives "5   (" + STR_LastChanged + " 3 " +
                    // STR_MinutesAgo + ")".
                    this.CounterAndTimestamp = counter.ToString() + "   (" + ResourceManager.FindString("STR_LastChanged") + " " + ago;
                }
                else
                {
                    this.CounterAndTimestamp = "...";
                }
            }
            else
            {
                this.CounterAndTimestamp = "...";
            }
        }

        private void PagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsCommunicationBusy affects both the link state and the reset button, so both are
            // re-evaluated together.
            if (!this.disposed && string.Equals(e.PropertyName, nameof(this.IsCommunicationBusy)))
            {
                this.IsLinkDisabled = this.IsCommunicationBusy || this.IsSisDisabled;
                this.UpdateResetButton();
            }
        }

        private void UpdateResetButton()
        {
            // The short-circuit order keeps the null check ahead of the cast on DeviceValue. Reset
            // is offered only when the device is not write-protected, no communication is running,
            // and the availability value is exactly 0.
            this.IsResetEnabled = !this.UipTools.Device.Options.IsWriteProtected &&
                                  !this.IsCommunicationBusy &&
                                  this.ResetAvailabilityParameter != null &&
                                  (uint)this.ResetAvailabilityParameter.DeviceValue == 0;
        }

        private void OnResetAvailabilityChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the device value affect reset availability.
            if (string.Equals(e.PropertyName, "DeviceValue"))
            {
                this.UpdateResetButton();
            }
        }
    }
}
