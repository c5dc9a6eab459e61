namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Input;
    using Solmera.Dalnoren.Framework;

    /// <summary>
    /// The options of the echo curve pages: the distance range of the chart (the tank's default range or one
    /// chosen by the user), the suppressed echoes, the resolution of the history timeline, the playback speed
    /// of a history database and whether the curve is shown also above the reference point.
    /// The range is kept in local device parameters (read by the echo curve page), the others in the UIP settings.
    /// </summary>
    public class EchoCurveOptionsViewModel : DevicePageBase
    {
        #region Constants

        /// <summary>
        /// Name of the local parameter that holds the start of the distance range (meters).
        /// </summary>
        public const string DistanceRangeFromName = "DistanceRangeFrom";

        /// <summary>
        /// Name of the local parameter that holds the end of the distance range (meters).
        /// </summary>
        public const string DistanceRangeToName = "DistanceRangeTo";

        /// <summary>
        /// Name of the local parameter that tells whether the tank's default distance range is used (1) or the chosen one (0).
        /// </summary>
        public const string UseDefaultDistanceRangeName = "UseDefaultDistanceRange";

        #endregion

        #region Fields

        private readonly GeneralUipSettings settings;
        private bool showExtendedEchoCurve;
        private double playbackSpeed;
        /// <summary>
        /// Starts true, matching Load, which treats a missing flag as the default range.
        /// </summary>
        private bool useDefaultDistanceRange = true;
        /// <summary>
        /// Device values of the range at Load. Unload writes them back unless Save cleared them;
        /// null means nothing to restore.
        /// </summary>
        private object savedDistanceRangeFrom;
        private object savedDistanceRangeTo;
        private bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EchoCurveOptionsViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">Convenience class that combines the most common tools to access device, framework and settings.</param>
        /// <param name="parentPage">Reference to parent page.</param>
        internal EchoCurveOptionsViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_EchoCurveOptions";

            // Null when no tools are given or the settings are of another type; playback speed,
            // extended curve and timeline resolution are then neither read nor saved.
            this.settings = uipTools?.Settings as GeneralUipSettings;

            this.PlaybackSpeeds = new List<double> { 0.25, 0.5, 1.0, 2.0, 4.0 };

            this.SaveCommand = new RelayCommand<string>(this.SaveCommandExecute, this.SaveCommandCanExecute);
            this.CancelCommand = new RelayCommand<string>(p => this.UipTools.Navigation.ExecuteNavigateBack());
            this.SuppressedEchoesCommand = new RelayCommand<string>(p => this.UipTools.Navigation.ExecuteNavigate("EchoCurveSuppressedEchoes", true));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the internal name of the page.
        /// </summary>
        public override string Name => "EchoCurveOptions";

        /// <summary>
        /// Gets the start of the chosen distance range.
        /// </summary>
        public IParameterViewModel DistanceRangeFromParameter { get; internal set; }

        /// <summary>
        /// Gets the end of the chosen distance range.
        /// </summary>
        public IParameterViewModel DistanceRangeToParameter { get; internal set; }

        /// <summary>
        /// Gets the local parameter that holds whether the default distance range is used.
        /// </summary>
        public IParameterViewModel UseDefaultDistanceRangeParameter { get; internal set; }

        /// <summary>
        /// Gets the reference height of the tank (end of the default range).
        /// </summary>
        public IParameterViewModel ReferenceHeightParameter { get; internal set; }

        /// <summary>
        /// Gets the reference offset (start of the default range).
        /// </summary>
        public IParameterViewModel ReferenceOffsetParameter { get; internal set; }

        /// <summary>
        /// Gets the bottom offset (added to the end of the default range).
        /// </summary>
        public IParameterViewModel BottomOffsetParameter { get; internal set; }

        /// <summary>
        /// Gets the resolution of the history timeline.
        /// </summary>
        public IParameterViewModel TimelineResolutionParameter { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether the tank's default distance range is used.
        /// </summary>
        public bool UseDefaultDistanceRange
        {
            get => this.useDefaultDistanceRange;
            set
            {
                // Set returns true only on a change, so the default range is written only when
                // switching to it; switching off keeps the values shown as the start for editing.
                if (this.Set(nameof(this.UseDefaultDistanceRange), ref this.useDefaultDistanceRange, value) && value)
                {
                    this.ShowDefaultDistanceRange();
                }
            }
        }

        /// <summary>
        /// Gets or sets the playback speed of a history database.
        /// </summary>
        public double PlaybackSpeed
        {
            get => this.playbackSpeed;
            set => this.Set(nameof(this.PlaybackSpeed), ref this.playbackSpeed, value);
        }

        /// <summary>
        /// Gets the playback speeds offered.
        /// </summary>
        public List<double> PlaybackSpeeds { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the curve is shown also above the reference point.
        /// </summary>
        public bool ShowExtendedEchoCurve
        {
            get => this.showExtendedEchoCurve;
            set => this.Set(nameof(this.ShowExtendedEchoCurve), ref this.showExtendedEchoCurve, value);
        }

        /// <summary>
        /// Gets a value indicating whether the distance range is offered.
        /// </summary>
        public bool IsRangeVisible { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the suppressed echoes are offered.
        /// </summary>
        public bool IsFalseEchoSuppressionVisible { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the timeline resolution is offered.
        /// </summary>
        public bool IsTimelineResolutionVisible { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the playback speed is offered.
        /// </summary>
        public bool IsPlaybackSpeedVisible { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the extended echo curve is offered.
        /// </summary>
        public bool IsShowExtendedEchoCurveVisible { get; internal set; }

        /// <summary>
        /// Gets the command that saves the options and goes back to the echo curve.
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Gets the command that goes back without saving.
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Gets the command that opens the table of the suppressed echoes.
        /// </summary>
        public ICommand SuppressedEchoesCommand { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the page: shows the saved options.
        /// </summary>
        public override void Load()
        {
            base.Load();

            if (this.settings != null)
            {
                this.settings.ReadSettings();
                this.PlaybackSpeed = this.settings.PlaybackSpeed;
                this.ShowExtendedEchoCurve = this.settings.ShowExtendedEchoCurve;
                // Copies the saved resolution into its parameter so the editor shows it; the
                // parameter holds a float.
                this.TimelineResolutionParameter?.DeviceParameter.Value.SetDeviceValue((float)this.settings.TimelineResolution);
            }

            // Snapshot taken before UseDefaultDistanceRange is set below, since turning it on
            // overwrites both parameters with the default range.
            this.savedDistanceRangeFrom = this.DistanceRangeFromParameter?.DeviceParameter.Value.DeviceValue;
            this.savedDistanceRangeTo = this.DistanceRangeToParameter?.DeviceParameter.Value.DeviceValue;

            object useDefault = this.UseDefaultDistanceRangeParameter?.DeviceParameter.Value.DeviceValue;
            // A missing parameter or value counts as the default range; any nonzero value does
            // too, so only 0 selects the chosen range.
            this.UseDefaultDistanceRange = useDefault == null || Convert.ToUInt32(useDefault, CultureInfo.InvariantCulture) != 0;
        }

        /// <summary>
        /// Unloads the page: a range it showed but did not save is undone.
        /// </summary>
        public override void Unload()
        {
            // Undoes a range shown but not saved before the base unloads; after Save the snapshot
            // is empty and nothing is written.
            this.RestoreDistanceRange();
            base.Unload();
        }

        /// <summary>
        /// Shows the default range once the tank values have been read.
        /// </summary>
        protected override void RefreshValuesCallback()
        {
            // Tank values may arrive after Load, so the default range is recomputed on each
            // refresh while it is selected.
            if (this.UseDefaultDistanceRange)
            {
                this.ShowDefaultDistanceRange();
            }

            base.RefreshValuesCallback();
        }

        /// <summary>
        /// The options page holds no device changes of its own: the values go to the settings on save.
        /// </summary>
        protected override bool CheckUnsavedChanges()
        {
            // Always false, so leaving the page never asks about unsaved device changes.
            return false;
        }

        /// <summary>
        /// Releases the page.
        /// </summary>
        /// <param name="disposing">'True' when called from Dispose().</param>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            // Flag set before the base call, so repeated Dispose calls reach the base only once.
            this.disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds a local parameter of the echo curve options to the device unless it holds one of that name,
        /// and returns its view model.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <param name="type">The parameter type.</param>
        /// <param name="validation">The validation of a new parameter.</param>
        /// <param name="defaultValue">The value of a new parameter.</param>
        /// <returns>The view model.</returns>
        internal IParameterViewModel AddLocalParameter(string name, ParameterType type, IParameterValidation validation, object defaultValue)
        {
            FieldDeviceBase device = this.UipTools?.Device;
            // Added only when the device has no parameter of that name, so a value kept from an
            // earlier visit survives and defaultValue applies just the first time. Without a
            // device the page still registers the name.
            if (device != null && device.GetParameter(name) == null)
            {
                device.AddParameter(new ParameterInfo(name, ParameterClass.Local, type, 4), validation);
                device.GetParameter(name)?.Value.SetDeviceValue(defaultValue);
            }

            return this.Parameters.AddParameter(name, ParameterHandling.Local);
        }

        /// <summary>
        /// Default range: from the reference offset to the reference height plus the bottom offset,
        /// with missing offsets taken as 0. For example, offset 0.5, height 10 and bottom offset
        /// 0.3 give 0.5 to 10.3.
        /// </summary>
        private void ShowDefaultDistanceRange()
        {
            object referenceHeight = this.ReferenceHeightParameter?.DeviceParameter.Value.DeviceValue;
            object referenceOffset = this.ReferenceOffsetParameter?.DeviceParameter.Value.DeviceValue;
            object bottomOffset = this.BottomOffsetParameter?.DeviceParameter.Value.DeviceValue;
            // Without a reference height or either range parameter the current values stay
            // unchanged.
            if (referenceHeight == null || this.DistanceRangeFromParameter == null || this.DistanceRangeToParameter == null)
            {
                return;
            }

            double from = referenceOffset != null ? Convert.ToDouble(referenceOffset, CultureInfo.InvariantCulture) : 0.0;
            double to = Convert.ToDouble(referenceHeight, CultureInfo.InvariantCulture)
                + (bottomOffset != null ? Convert.ToDouble(bottomOffset, CultureInfo.InvariantCulture) : 0.0);

            this.DistanceRangeFromParameter.DeviceParameter.Value.SetDeviceValue((float)from);
            this.DistanceRangeToParameter.DeviceParameter.Value.SetDeviceValue((float)to);
        }

        private void RestoreDistanceRange()
        {
            // Null when no snapshot exists or Save already kept the values.
            if (this.savedDistanceRangeFrom != null)
            {
                this.DistanceRangeFromParameter?.DeviceParameter.Value.SetDeviceValue(this.savedDistanceRangeFrom);
            }

            if (this.savedDistanceRangeTo != null)
            {
                this.DistanceRangeToParameter?.DeviceParameter.Value.SetDeviceValue(this.savedDistanceRangeTo);
            }

            // Cleared so a later Unload writes nothing back a second time.
            this.savedDistanceRangeFrom = null;
            this.savedDistanceRangeTo = null;
        }

        private bool SaveCommandCanExecute(object param)
        {
            // Save stays disabled while CheckValidationError reports an error.
            return !this.CheckValidationError();
        }

        private void SaveCommandExecute(string str)
        {
            // Cleared first, so a later Unload keeps the saved range instead of restoring the old
            // one.
            this.savedDistanceRangeFrom = null;
            this.savedDistanceRangeTo = null;

            if (this.IsRangeVisible && this.DistanceRangeFromParameter != null && this.DistanceRangeToParameter != null)
            {
                // With the default range only the flag is stored; the range parameters are left as
                // they are.
                if (!this.UseDefaultDistanceRange)
                {
                    this.DistanceRangeFromParameter.DeviceParameter.Value.SetDeviceValue(this.DistanceRangeFromParameter.ValidatedDisplayValueConverted);
                    this.DistanceRangeToParameter.DeviceParameter.Value.SetDeviceValue(this.DistanceRangeToParameter.ValidatedDisplayValueConverted);
                }

                // Stored as 1 or 0, the encoding Load reads back.
                this.UseDefaultDistanceRangeParameter?.DeviceParameter.Value.SetDeviceValue(this.UseDefaultDistanceRange ? 1u : 0u);
            }

            if (this.settings != null)
            {
                // Only options shown on the page are written; hidden ones keep their earlier
                // settings values.
                if (this.IsTimelineResolutionVisible && this.TimelineResolutionParameter?.ValidatedDisplayValueConverted != null)
                {
                    this.settings.TimelineResolution = Convert.ToDouble(this.TimelineResolutionParameter.ValidatedDisplayValueConverted, CultureInfo.InvariantCulture);
                }

                if (this.IsPlaybackSpeedVisible)
                {
                    this.settings.PlaybackSpeed = this.PlaybackSpeed;
                }

                if (this.IsShowExtendedEchoCurveVisible)
                {
                    this.settings.ShowExtendedEchoCurve = this.ShowExtendedEchoCurve;
                }

                // Written once, after all changes are applied.
                this.settings.SaveSettings();
            }

            this.UipTools.Navigation.ExecuteNavigateBack();
        }

        #endregion
    }
}
