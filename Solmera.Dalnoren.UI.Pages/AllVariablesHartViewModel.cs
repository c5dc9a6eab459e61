namespace Solmera.Dalnoren.UI.Pages
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Data;

    using Solmera.Dalnoren.UI.Converters;

    /// <summary>
    /// Data model of the Overview pages that show all variables of a HART device (AllVariables, PrimaryVariables):
    /// besides the variables, the loop current, the PV percent of range and the PV range.
    /// </summary>
    public class AllVariablesHartViewModel : AllVariablesViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Value of the PV assignment parameter that means the distance (ullage).
        /// </summary>
        private const string PvIsDistance = "1";

        /// <summary>
        /// The tag converter: the long tag if set, otherwise the tag.
        /// </summary>
        private readonly IMultiValueConverter tagConverter = new TagContentConverter();

        /// <summary>
        /// These three are set only through their properties, which pass the handler to Listen.
        /// Dispose sets them to null the same way.
        /// </summary>
        private IParameterViewModel analogOutputStatusParameter;
        private IParameterViewModel percentOfRangeStatusParameter;
        private IParameterViewModel longTagParameter;
        private ParameterStatusState analogOutputStatus;
        private ParameterStatusState percentOfRangeStatus;
        private bool isPvDistance;
        private bool isBluetoothEnabled;
        private bool disposed;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="AllVariablesHartViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The Uip tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="pageName">The internal name of the page.</param>
        public AllVariablesHartViewModel(UipUiTools uipTools, IPage parentPage, string pageName)
            : base(uipTools, parentPage, pageName)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the state of the analog output (loop current) status.
        /// </summary>
        public ParameterStatusState AnalogOutputStatus
        {
            get { return this.analogOutputStatus; }
            private set { this.Set(nameof(this.AnalogOutputStatus), ref this.analogOutputStatus, value); }
        }

        /// <summary>
        /// Gets the state of the PV percent of range status.
        /// </summary>
        public ParameterStatusState PercentOfRangeStatus
        {
            get { return this.percentOfRangeStatus; }
            private set { this.Set(nameof(this.PercentOfRangeStatus), ref this.percentOfRangeStatus, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the primary variable is the distance (ullage) instead of the level.
        /// </summary>
        public bool IsPvDistance
        {
            get { return this.isPvDistance; }
            private set { this.Set(nameof(this.IsPvDistance), ref this.isPvDistance, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the Bluetooth of the device is enabled in its configuration.
        /// </summary>
        public bool IsBluetoothEnabled
        {
            get { return this.isBluetoothEnabled; }
            private set { this.Set(nameof(this.IsBluetoothEnabled), ref this.isBluetoothEnabled, value); }
        }

        /// <summary>
        /// Gets the 'Loop Current' value parameter.
        /// </summary>
        public IParameterViewModel AnalogOutputValueParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Loop Current' status parameter.
        /// </summary>
        public IParameterViewModel AnalogOutputStatusParameter
        {
            get { return this.analogOutputStatusParameter; }
            internal set { this.Listen(ref this.analogOutputStatusParameter, value, this.OnAnalogOutputStatusChanged); }
        }

        /// <summary>
        /// Gets the 'PV Percent of Range' value parameter.
        /// </summary>
        public IParameterViewModel PercentOfRangeParameter { get; internal set; }

        /// <summary>
        /// Gets the 'PV Percent of Range' status parameter.
        /// </summary>
        public IParameterViewModel PercentOfRangeStatusParameter
        {
            get { return this.percentOfRangeStatusParameter; }
            internal set { this.Listen(ref this.percentOfRangeStatusParameter, value, this.OnPercentOfRangeStatusChanged); }
        }

        /// <summary>
        /// Gets the 'Long Tag' parameter.
        /// </summary>
        public IParameterViewModel LongTagParameter
        {
            get { return this.longTagParameter; }
            internal set { this.Listen(ref this.longTagParameter, value, this.OnTagParameterChanged); }
        }

        /// <summary>
        /// Gets the 'Level at LRV' parameter.
        /// </summary>
        public IParameterViewModel LevelLowerRangeParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Level at URV' parameter.
        /// </summary>
        public IParameterViewModel LevelUpperRangeParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Ullage at LRV' parameter.
        /// </summary>
        public IParameterViewModel UllageLowerRangeParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Ullage at URV' parameter.
        /// </summary>
        public IParameterViewModel UllageUpperRangeParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Bluetooth Radio Status' parameter.
        /// </summary>
        public IParameterViewModel BluetoothRadioStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the 'Bluetooth Connection Status' parameter.
        /// </summary>
        public IParameterViewModel BluetoothConnectionStatusParameter { get; internal set; }

        /// <summary>
        /// Gets the device configuration parameter that holds the Bluetooth enable bit.
        /// </summary>
        public IParameterViewModel DeviceConfigParameter { get; internal set; }

        /// <summary>
        /// Gets or sets the mask of the Bluetooth enable bit in <see cref="DeviceConfigParameter"/>.
        /// </summary>
        internal uint BluetoothMask { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Gives the parameters the page subscribes: the variables, the loop current and the percent of range.
        /// </summary>
        /// <returns>The parameters; null entries are skipped.</returns>
        protected override IEnumerable<IParameterViewModel> GetSubscribedParameters()
        {
            // Base parameters come first, then the HART ones. The long tag, range and device
            // configuration parameters are not yielded here, so they are not among the subscribed
            // ones.
            foreach (IParameterViewModel parameter in base.GetSubscribedParameters())
            {
                yield return parameter;
            }

            yield return this.AnalogOutputValueParameter;
            yield return this.AnalogOutputStatusParameter;
            yield return this.PercentOfRangeParameter;
            yield return this.PercentOfRangeStatusParameter;
            yield return this.BluetoothRadioStatusParameter;
            yield return this.BluetoothConnectionStatusParameter;
        }

        /// <summary>
        /// Updates the PV range: the level or the ullage range, as the PV assignment says.
        /// </summary>
        protected override void UpdatePvRangeInfo()
        {
            // Once disposed, IsPvDistance and the range keep their last values.
            if (this.disposed)
            {
                return;
            }

            // This is an exact string compare on the display value: only "1" selects the ullage
            // range. A missing PV assignment parameter gives null, and so the level range.
            this.IsPvDistance = this.PrimaryVariableParameter?.DisplayValue == PvIsDistance;

            // Both bounds always come from the same pair, ullage or level, never one of each.
            IParameterViewModel lowerRangeParameter = this.IsPvDistance ? this.UllageLowerRangeParameter : this.LevelLowerRangeParameter;
            IParameterViewModel upperRangeParameter = this.IsPvDistance ? this.UllageUpperRangeParameter : this.LevelUpperRangeParameter;

            // Only a boxed float is taken; a null parameter, a null value or a value of another
            // type gives 0. Example: 12.5f gives 12.5 for Range0.
            this.Range0 = lowerRangeParameter?.ValidatedDisplayValueConverted is float low ? low : 0d;
            this.Range100 = upperRangeParameter?.ValidatedDisplayValueConverted is float high ? high : 0d;
        }

        /// <summary>
        /// Updates everything derived from the values read, and the Bluetooth state.
        /// </summary>
        protected override void UpdateValues()
        {
            // The base update always runs here; only the Bluetooth step below checks the disposed
            // flag.
            base.UpdateValues();

            // Without a device configuration parameter, IsBluetoothEnabled keeps its last value.
            if (!this.disposed && this.DeviceConfigParameter != null)
            {
                // Example: display value "5" with mask 4 gives 5 & 4 = 4, so enabled; "2" gives 0,
                // so disabled. A mask of 0, or a negative, non-numeric or too large value, always
                // gives false.
                this.IsBluetoothEnabled = uint.TryParse(this.DeviceConfigParameter.DisplayValue, out uint config)
                    && (config & this.BluetoothMask) != 0;
            }
        }

        /// <summary>
        /// Called when the Tag or the Long Tag parameter has changed: the long tag is shown if set.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnTagParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayValue changes recompute the tag; other property notifications of either
            // parameter are ignored.
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                // Either display value may be null when its parameter is not set. The array keeps
                // the tag first and the long tag second.
                this.Tag = (string)this.tagConverter.Convert(
                    new object[] { this.TagParameter?.DisplayValue, this.LongTagParameter?.DisplayValue },
                    typeof(string),
                    null,
                    CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The handlers are detached at most once, and only when disposing is true.
            if (!this.disposed && disposing)
            {
                this.AnalogOutputStatusParameter = null;
                this.PercentOfRangeStatusParameter = null;
                this.LongTagParameter = null;
            }

            // The flag is set even when disposing is false, so later range and Bluetooth updates
            // return early. base.Dispose is called on every call.
            this.disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called when the analog output status has changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnAnalogOutputStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                // A null, empty or non-numeric status shows as Good (see ConvertStatus).
                this.AnalogOutputStatus = this.ConvertStatus(this.AnalogOutputStatusParameter?.DisplayValue);
            }
        }

        /// <summary>
        /// Called when the percent of range status has changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnPercentOfRangeStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                // Same mapping as the analog output status, using the same StatusMask.
                this.PercentOfRangeStatus = this.ConvertStatus(this.PercentOfRangeStatusParameter?.DisplayValue);
            }
        }

        #endregion
    }
}
