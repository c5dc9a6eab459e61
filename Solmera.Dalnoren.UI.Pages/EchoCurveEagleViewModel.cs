namespace Solmera.Dalnoren.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using Solmera.Dalnoren.Database.GARTAREX;
    using Solmera.Dalnoren.Framework;
    using Solmera.Dalnoren.UI.Controls;
    using Solmera.Dalnoren.UI.Controls.Chart.EchoCurve;
    using Solmera.Dalnoren.UI.Controls.Dialog;

    /// <summary>
    /// The echo curve page (Service tools): the newest live echo curve record of the device's history
    /// database with its peaks, amplitude threshold curve (ATC) and suppressed (false) echoes. The user
    /// moves the ATC points and saves them, sets a peak as the surface, suppresses a peak or deletes a
    /// suppressed echo; each goes to the device registers (PM_AmplThresh-ATP_*, PM_Disturb-Disturb.*) or
    /// as the Verify Level command.
    /// </summary>
    public class EchoCurveEagleViewModel : DevicePageBase
    {
        #region Constants

        /// <summary>
        /// The number of ATC points the device holds (PM_AmplThresh-ATP_Dist_0..9, PM_AmplThresh-ATP_Ampl_0..9).
        /// </summary>
        protected const int AtcPointsCount = 10;

        /// <summary>
        /// The number of suppressed echoes the device holds (PM_Disturb-Disturb.Dist_0..9, PM_Disturb-Disturb.Width_0..9).
        /// </summary>
        protected const int SuppressedEchoesCount = 10;

        /// <summary>
        /// The width (in meters) of an echo suppressed from the chart, and of an emptied entry (as the suppressed echoes page writes it).
        /// </summary>
        private const double DefaultSuppressionWidth = 0.1;

        /// <summary>
        /// Distances closer than this (in meters) are no distance: an empty suppressed echo entry.
        /// </summary>
        private const double DistanceTolerance = 0.001;

        /// <summary>
        /// The largest difference (in meters) between a suppressed echo clicked on the chart and its entry in the device
        /// (the chart shows the distance converted to the presentation unit and back).
        /// </summary>
        private const double SuppressedEchoMatchTolerance = 0.01;

        /// <summary>
        /// The 65k command that applies a level: VerifyLevelApply (first argument 0: take the echo at the level as the surface).
        /// </summary>
        private const uint VerifyLevelApplyCommand = 20090;

        /// <summary>
        /// The first argument of <see cref="VerifyLevelApplyCommand"/> that sets the echo at the level as the surface.
        /// </summary>
        private const uint SetEchoAsSurface = 0;

        /// <summary>
        /// The margin (in meters) added to the distance range of the record read from the database.
        /// </summary>
        private const double DistanceRangeMargin = 0.3;

        /// <summary>
        /// {0} is the entry index 0..9, always formatted with the invariant culture.
        /// </summary>
        private const string AtpDistanceFormat = "PM_AmplThresh-ATP_Dist_{0}";
        private const string AtpAmplitudeFormat = "PM_AmplThresh-ATP_Ampl_{0}";
        private const string AtpLengthName = "PM_AmplThresh-ATP_Len";
        private const string SuppressedDistanceFormat = "PM_Disturb-Disturb.Dist_{0}";
        private const string SuppressedWidthFormat = "PM_Disturb-Disturb.Width_{0}";
        private const string ReferenceHeightName = "PM_Tank-ReferenceHeight";
        private const string ReferenceOffsetName = "PM_Tank-ReferenceOffset";
        private const string BottomOffsetName = "PM_Tank-BottomOffset";
        private const string AlertSummaryName = "AlertBitTree-AlertSummary";

        #endregion

        #region Fields

        private EchoCurveDescription data;
        private DeviceControlAntennaType antennaType;
        private DeviceControlSealType sealType;
        private IParameterViewModel antennaTypeParameter;
        private IParameterViewModel antennaExtensionLengthParameter;
        /// <summary>
        /// NaN until the options say otherwise, meaning the chart's default range.
        /// </summary>
        private double distanceScaleStart = double.NaN;
        private double distanceScaleEnd = double.NaN;
        private bool showExtendedEchoCurve;
        private bool isEchoCurveAvailable;
        private bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EchoCurveEagleViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">Convenience class that combines the most common tools to access device, framework and settings.</param>
        /// <param name="parentPage">Reference to parent page.</param>
        internal EchoCurveEagleViewModel(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_EchoCurve";

            IUipTool dataManager = null;
            // The data manager tool is optional; without it no record is ever read and no change
            // event is subscribed.
            uipTools?.CustomTools?.TryGetValue("DataManager", out dataManager);
            this.DatabaseManager = dataManager as DatabaseManager;

            // Local parameters hold values for the chart only and are not device registers.
            this.Parameters.AddParameter("AtpAmplitude", ParameterHandling.Local);
            this.Parameters.AddParameter("AtpDistance", ParameterHandling.Local);
            this.Parameters.AddParameter("EchoCurveLevel", ParameterHandling.Local);
            this.Parameters.AddParameter("EchoCurveLevelPercent", ParameterHandling.Local);

            // The tank geometry read from the device bounds the distance range of the record
            // requested.
            this.Parameters.AddParameter(ReferenceHeightName, ParameterHandling.Read);
            this.Parameters.AddParameter(ReferenceOffsetName, ParameterHandling.Read);
            this.Parameters.AddParameter(BottomOffsetName, ParameterHandling.Read);

            this.OptionsCommand = new RelayCommand<string>(p => this.UipTools.Navigation.ExecuteNavigate(this.OptionsPageName, true));
            this.ExportCommand = new RelayCommand<string>(p => this.UipTools.Navigation.ExecuteNavigate("EchoCurveExport", true));
            this.SuppressedEchoesCommand = new RelayCommand<string>(p => this.UipTools.Navigation.ExecuteNavigate("EchoCurveSuppressedEchoes", true));

            if (this.DatabaseManager != null)
            {
                // Unsubscribed again in Dispose.
                this.DatabaseManager.TrendItemsChanged += this.OnTrendItemsChanged;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the internal name of the page.
        /// </summary>
        public override string Name => "EchoCurve";

        /// <summary>
        /// Gets the echo curve shown: the curve, peaks, threshold and suppressed echoes of the selected record,
        /// in the presentation length unit.
        /// </summary>
        public EchoCurveDescription Data
        {
            get => this.data;
            protected set => this.Set(nameof(this.Data), ref this.data, value);
        }

        /// <summary>
        /// Gets a value indicating whether a live echo curve record has been found.
        /// </summary>
        public bool IsEchoCurveAvailable
        {
            get => this.isEchoCurveAvailable;
            private set => this.Set(nameof(this.IsEchoCurveAvailable), ref this.isEchoCurveAvailable, value);
        }

        /// <summary>
        /// Gets the level shown in the level cloud of the chart (EchoCurveLevel).
        /// </summary>
        public IParameterViewModel LevelParameter => this.Parameters["EchoCurveLevel"];

        /// <summary>
        /// Gets the level in percent of the range shown below the level (EchoCurveLevelPercent).
        /// </summary>
        public IParameterViewModel LevelPercentParameter => this.Parameters["EchoCurveLevelPercent"];

        /// <summary>
        /// Gets a value indicating whether the chart only shows the curve (no threshold editing, no peak commands).
        /// </summary>
        public virtual bool OfflineMode => false;

        /// <summary>
        /// Gets the start of the distance axis chosen on the options page, NaN for the default range.
        /// </summary>
        public double DistanceScaleStart
        {
            get => this.distanceScaleStart;
            private set => this.Set(nameof(this.DistanceScaleStart), ref this.distanceScaleStart, value);
        }

        /// <summary>
        /// Gets the end of the distance axis chosen on the options page, NaN for the default range.
        /// </summary>
        public double DistanceScaleEnd
        {
            get => this.distanceScaleEnd;
            private set => this.Set(nameof(this.DistanceScaleEnd), ref this.distanceScaleEnd, value);
        }

        /// <summary>
        /// Gets a value indicating whether the curve is shown also above the reference point (settings).
        /// </summary>
        public bool ShowExtendedEchoCurve
        {
            get => this.showExtendedEchoCurve;
            private set => this.Set(nameof(this.ShowExtendedEchoCurve), ref this.showExtendedEchoCurve, value);
        }

        /// <summary>
        /// Gets the command that opens the echo curve options.
        /// </summary>
        public ICommand OptionsCommand { get; }

        /// <summary>
        /// Gets the command that opens the export of the history database.
        /// </summary>
        public ICommand ExportCommand { get; }

        /// <summary>
        /// Gets the command that opens the table of the suppressed echoes.
        /// </summary>
        public ICommand SuppressedEchoesCommand { get; }

        /// <summary>
        /// Gets or sets the provider of the alert categories and texts.
        /// </summary>
        public IAlertInformationProvider AlertInformationProvider { get; internal set; }

        /// <summary>
        /// Gets or sets the transmitter head drawn at the top of the chart.
        /// </summary>
        public DeviceControlTransmitterHeadType TransmitterHeadType { get; internal set; }

        /// <summary>
        /// Gets or sets the provider that maps the antenna parameters to the antenna and seal drawn.
        /// </summary>
        public IDeviceControlInformationProvider DeviceControlInformationProvider { get; internal set; }

        /// <summary>
        /// Gets the antenna drawn at the top of the chart.
        /// </summary>
        public DeviceControlAntennaType AntennaType
        {
            get => this.antennaType;
            private set => this.Set(nameof(this.AntennaType), ref this.antennaType, value);
        }

        /// <summary>
        /// Gets the process seal drawn at the top of the chart.
        /// </summary>
        public DeviceControlSealType SealType
        {
            get => this.sealType;
            private set => this.Set(nameof(this.SealType), ref this.sealType, value);
        }

        /// <summary>
        /// Gets or sets the antenna type parameter (PM_Tank-AntennaType).
        /// </summary>
        public IParameterViewModel AntennaTypeParameter
        {
            get => this.antennaTypeParameter;
            internal set => this.SetAntennaParameter(ref this.antennaTypeParameter, value);
        }

        /// <summary>
        /// Gets or sets the antenna extension length parameter (PM_Tank-AntennaExtensionLength), or null.
        /// </summary>
        public IParameterViewModel AntennaExtensionLengthParameter
        {
            get => this.antennaExtensionLengthParameter;
            internal set => this.SetAntennaParameter(ref this.antennaExtensionLengthParameter, value);
        }

        /// <summary>
        /// Gets the history database the echo curve records are read from ("DataManager" tool).
        /// </summary>
        protected DatabaseManager DatabaseManager { get; }

        /// <summary>
        /// Gets the name of the options page of this echo curve.
        /// </summary>
        protected virtual string OptionsPageName => "EchoCurveOptions";

        #endregion

        #region Public methods

        /// <summary>
        /// Makes the echo curve description of a live echo curve record of the history database: the curve,
        /// peaks, amplitude threshold, suppressed echoes and tank geometry, in the presentation length unit
        /// of the device.
        /// </summary>
        /// <param name="liveEcho">The live echo curve record, or null.</param>
        /// <param name="databaseManager">The database the record comes from (its lock guards the linked contexts), or null.</param>
        /// <param name="device">The device; gives the unit converter and the presentation length unit.</param>
        /// <param name="level">The level parameter of the chart's level cloud; gives the display mask.</param>
        /// <returns>The description; without curve and with NaN values if there is no record.</returns>
        public static EchoCurveDescription GetSelectedItemDetails(Trend liveEcho, DatabaseManager databaseManager, IFieldDevice device, IParameterViewModel level)
        {
            // The unit converter of the device is preferred; the level parameter's is used
            // otherwise.
            IUnitConverter unitConverter = (device as FieldDeviceBase)?.UnitConverter ?? (level as ParameterViewModelBase)?.UnitConverter;
            var description = new EchoCurveDescription(unitConverter);

            UnitCode presentationUnit = GetPresentationLengthUnit(device);
            // The device length unit is the protocol code of meters, or 0 without a converter.
            uint deviceUnit = unitConverter != null ? unitConverter.GetKnownProtocolUnitValue("m") : 0;
            description.PresentationLengthUnit = presentationUnit;
            description.DeviceLengthUnit = deviceUnit;
            description.DistanceUnit = GetUnitText(presentationUnit);
            description.DistanceUnitDisplayMask = string.IsNullOrEmpty(level?.DisplayMask) ? "F3" : level.DisplayMask;
            description.AmplitudeUnit = ResourceManager.FindString("STR_mV");
            description.AmplitudeUnitDisplayMask = "F0";

            // Without a record, only the units and display masks are set; the values stay NaN and
            // there is no curve.
            if (liveEcho == null)
            {
                return description;
            }

            // Lengths come from the record in meters. They pass through unchanged when there is no
            // converter or no presentation unit, and the rest of the page reads that case as
            // "meters".
            Func<double, double> toPresentation = value => unitConverter == null || presentationUnit == UnitCode.None
                ? value
                : unitConverter.ConvertValueToPresentationUnit(value, deviceUnit, presentationUnit);

            // The linked contexts of the record are read under the database lock. Without a
            // manager a fresh object is locked, so no other reader is held off.
            object databaseLock = databaseManager?.DatabaseLock ?? new object();
            lock (databaseLock)
            {
                description.Id = liveEcho.TrendId;

                LevelContext levelContext = liveEcho.LevelContextInfo;
                if (levelContext != null)
                {
                    description.TankHeight = toPresentation(levelContext.TankHeight);
                    description.ReferenceHeight = toPresentation(levelContext.ReferenceHeight);
                    description.ReferenceOffset = toPresentation(levelContext.ReferenceOffset);
                    description.BottomOffset = toPresentation(levelContext.BottomOffset);
                    description.IsPvDistance = levelContext.PvAssignment == PvAssignment.Distance;
                    description.UpperRangeValue = toPresentation(description.IsPvDistance ? levelContext.DistanceUpperRangeValue : levelContext.LevelUpperRangeValue);
                    description.LowerRangeValue = toPresentation(description.IsPvDistance ? levelContext.DistanceLowerRangeValue : levelContext.LevelLowerRangeValue);
                }

                RecordDetails details = liveEcho.Details;
                double surfaceDistance = double.NaN;
                if (details != null)
                {
                    description.LevelValue = toPresentation(details.Level);
                    // Builds a temporary record from the details and this record's level context,
                    // so the percent is computed against the tank geometry the curve was recorded
                    // with. Without a level context, the record's own stored value is used.
                    var percentTrend = new Trend { Details = details, LevelContextInfo = levelContext };
                    percentTrend.CalculateValue();
                    description.LevelPercent = levelContext != null ? percentTrend.Value : liveEcho.Value;

                    // The surface is the peak classified as Surface. Failing that, it is reference
                    // height minus level: a 10 m reference height and a 3.5 m level give 6.5 m. It
                    // stays NaN when neither is known.
                    var surface = details.Peaks.FirstOrDefault(peak => peak.Classification == PeakClassification.Surface);
                    if (surface != null)
                    {
                        surfaceDistance = surface.Distance;
                    }
                    else if (levelContext != null)
                    {
                        surfaceDistance = levelContext.ReferenceHeight - details.Level;
                    }

                    foreach (var peak in details.Peaks.OrderBy(peak => peak.Distance))
                    {
                        // The flag is true only for peaks closer than the surface, compared in
                        // meters before conversion. A NaN surface makes it false for every peak.
                        description.Peaks.Add(new PeakEntry(
                            new EchoCurvePoint(toPresentation(peak.Distance), peak.Amplitude),
                            (uint)peak.Classification,
                            !double.IsNaN(surfaceDistance) && peak.Distance < surfaceDistance));
                    }
                }

                var liveDetails = details as LiveLogDetails;
                if (liveDetails?.SignalData != null)
                {
                    var curve = new List<EchoCurvePoint>(liveDetails.SignalData.Length);
                    for (int i = 0; i < liveDetails.SignalData.Length; i++)
                    {
                        // A bin index maps linearly to distance and amplitude. With ZeroDist -0.2,
                        // BinToDist 0.01 and i = 50, the distance is 0.3 m. A raw sample of 100
                        // with scaling 0.5 and offset 2 gives 52.
                        double distance = liveDetails.ZeroDist + (i * liveDetails.BinToDist);
                        double amplitude = (liveDetails.SignalData[i] * liveDetails.ScalingFactor) + liveDetails.ScalingOffset;
                        curve.Add(new EchoCurvePoint(toPresentation(distance), amplitude));
                    }

                    description.Curves.Add(curve);
                }

                ThresholdContext thresholdContext = liveEcho.ThresholdContextInfo;
                if (thresholdContext != null)
                {
                    // The device's point count is capped at AtcPointsCount, and 0 means "all": 15
                    // gives 10, 6 gives 6, 0 gives 10.
                    var threshold = new Threshold5408
                    {
                        IsEnabled = true,
                        MaxPointsCount = thresholdContext.MaxPointsCount > 0 ? (int)Math.Min(thresholdContext.MaxPointsCount, AtcPointsCount) : AtcPointsCount,
                        MinimumAmplitude = thresholdContext.MinimumAmplitude,
                        NearZoneAmplitude = thresholdContext.NearZoneAmplitude,
                        NearZoneDistance = toPresentation(thresholdContext.NearZoneDistance),
                    };

                    // Only the extended context carries the two threshold-at-distance values;
                    // otherwise they keep their defaults.
                    if (thresholdContext is ThresholdContext2 thresholdContext2)
                    {
                        threshold.ThresholdAtDist1 = thresholdContext2.ThresholdAtDist1;
                        threshold.ThresholdAtDist2 = thresholdContext2.ThresholdAtDist2;
                    }

                    foreach (var point in thresholdContext.Points.OrderBy(point => point.Distance))
                    {
                        threshold.Points.Add(new EchoCurvePoint(toPresentation(point.Distance), point.Amplitude));
                    }

                    description.Thresholds.Add(threshold);
                }

                FalseEchoContext falseEchoContext = liveEcho.FalseEchoContextInfo;
                if (falseEchoContext != null)
                {
                    // Entries within 1 mm of zero are empty slots of the device table and are not
                    // drawn. Only a distance is known, so the amplitude is 0.
                    foreach (var point in falseEchoContext.Points.Where(point => Math.Abs(point.Distance) >= DistanceTolerance).OrderBy(point => point.Distance))
                    {
                        description.FalseEchoes.Add(new EchoCurvePoint(toPresentation(point.Distance), 0.0));
                    }
                }
            }

            return description;
        }

        /// <summary>
        /// Loads the page: reads the display options and shows the newest echo curve.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // Options first: the axis range is set again once the record's description exists.
            this.ReadOptions();
            this.UpdateEchoCurve();
        }

        /// <summary>
        /// Translates the page and the texts of the chart.
        /// </summary>
        public override void Translate()
        {
            base.Translate();

            if (this.Data != null)
            {
                this.Data.AmplitudeUnit = ResourceManager.FindString("STR_mV");
            }
        }

        /// <summary>
        /// Writes the amplitude threshold curve edited on the chart to the device (ATP points and their count),
        /// then shows the curve again.
        /// </summary>
        /// <param name="atc">The points of the curve: X the distance, Y the amplitude, in the units of the chart.</param>
        /// <param name="reset">Resets the edited curve of the chart once the written one is shown (or the write failed).</param>
        public void SaveAtc(List<Point> atc, Action reset)
        {
            if (atc == null || this.OfflineMode)
            {
                reset?.Invoke();
                return;
            }

            // Points are sorted by distance because the ATP slots are written in index order.
            // Points past the tenth are dropped.
            List<Point> points = atc.OrderBy(point => point.X).Take(AtcPointsCount).ToList();

            this.UipTools.Dialog.Progress.Show();
            ThreadPool.QueueUserWorkItem(obj =>
            {
                var writes = new List<WriteSpecifier>();
                // All ten slots are always written, with unused ones zeroed, so no stale point
                // survives from a longer curve. ATP_Len then gives the count. With 4 points, slots
                // 0..3 hold them, 4..9 are 0, and Len is 4.
                for (int i = 0; i < AtcPointsCount; i++)
                {
                    // Only distances are converted to meters; amplitudes go to the device as shown
                    // on the chart.
                    double distance = i < points.Count ? this.ToDeviceLength(points[i].X) : 0.0;
                    double amplitude = i < points.Count ? points[i].Y : 0.0;
                    writes.Add(new WriteSpecifier(string.Format(CultureInfo.InvariantCulture, AtpDistanceFormat, i), (float)distance));
                    writes.Add(new WriteSpecifier(string.Format(CultureInfo.InvariantCulture, AtpAmplitudeFormat, i), (float)amplitude));
                }

                writes.Add(new WriteSpecifier(AtpLengthName, (uint)points.Count));

                bool isWritten = this.WriteToDevice(writes, "STR_SaveAtcFailed");
                // The chart's edits are reset on the UI thread in both outcomes, but the curve is
                // read again only after a successful write.
                this.DispatchToUi(() =>
                {
                    reset?.Invoke();
                    if (isWritten)
                    {
                        this.UpdateEchoCurve();
                    }
                });
            });
        }

        /// <summary>
        /// Takes the echo of a peak as the surface (the Verify Level command with the level of the peak).
        /// </summary>
        /// <param name="level">The level of the peak, in the unit of the chart.</param>
        public void SetAsSurfaceCommandExecute(double level)
        {
            if (this.OfflineMode)
            {
                return;
            }

            // The command takes 32-bit arguments, so the level in meters is passed as the bit
            // pattern of a float.
            var levelInMeters = new RegistersData32();
            levelInMeters.PutFloat((float)this.ToDeviceLength(level));

            this.UipTools.Dialog.Progress.Show();
            ThreadPool.QueueUserWorkItem(obj =>
            {
                Solmera65kCommandResult result = this.UipTools.Device.Send65kCommand(VerifyLevelApplyCommand, SetEchoAsSurface, levelInMeters.GetUInt32(0));
                // Only Complete counts as success; any other status shows the status and detailed
                // status to the user.
                bool isDone = result.Status == Solmera65kCommandStatus.Complete;
                this.UipTools.Dialog.Progress.Hide(isDone, 2000);
                if (!isDone)
                {
                    this.UipTools.Dialog.Message.ShowModal(
                        ResourceManager.FindString("STR_FailedRunCommand"),
                        ResourceManager.FindString("STR_FailedRunCommandDetails"),
                        ResourceManager.FindString("STR_Status") + " = " + result.Status + ", " + ResourceManager.FindString("STR_DetailedStatus") + " = " + result.DetailedStatus,
                        MessageButtonPreset.OK,
                        MessageIcon.Error);
                }

                // The curve is read again even after a failure, so the chart shows what the device
                // now holds.
                this.DispatchToUi(this.UpdateEchoCurve);
            });
        }

        /// <summary>
        /// Suppresses the echo of a peak: writes its distance to the first free suppressed echo entry of the device.
        /// </summary>
        /// <param name="distance">The distance of the peak, in the unit of the chart.</param>
        public void SuppressCommandExecute(double distance)
        {
            if (this.OfflineMode)
            {
                return;
            }

            // Converted on the calling thread, with the unit of the description shown when the
            // user acted.
            double distanceInMeters = this.ToDeviceLength(distance);

            this.UipTools.Dialog.Progress.Show();
            ThreadPool.QueueUserWorkItem(obj =>
            {
                List<float> distances = this.ReadSuppressedDistances();
                // A null list means the read failed; the progress dialog has already been hidden
                // and the user told.
                if (distances == null)
                {
                    return;
                }

                // The first entry whose distance is within 1 mm of zero is the free one. When none
                // is free, the table is full and nothing is written.
                int index = distances.FindIndex(value => Math.Abs(value) < DistanceTolerance);
                if (index < 0)
                {
                    this.UipTools.Dialog.Progress.Hide(false, 2000);
                    this.UipTools.Dialog.Message.ShowModal(
                        ResourceManager.FindString("STR_SuppressedEchoes"),
                        ResourceManager.FindString("STR_SuppressedEchoesTableFull"),
                        string.Empty,
                        MessageButtonPreset.OK,
                        MessageIcon.Warning);
                    return;
                }

                var writes = new List<WriteSpecifier>
                {
                    new WriteSpecifier(string.Format(CultureInfo.InvariantCulture, SuppressedDistanceFormat, index), (float)distanceInMeters),
                    new WriteSpecifier(string.Format(CultureInfo.InvariantCulture, SuppressedWidthFormat, index), (float)DefaultSuppressionWidth),
                };

                if (this.WriteToDevice(writes, "STR_SuppressEchoFailed"))
                {
                    this.DispatchToUi(this.UpdateEchoCurve);
                }
            });
        }

        /// <summary>
        /// Deletes a suppressed echo: empties the suppressed echo entry of the device at that distance.
        /// </summary>
        /// <param name="distance">The distance of the suppressed echo, in the unit of the chart.</param>
        public void DeleteFalseEchoCommandExecute(double distance)
        {
            if (this.OfflineMode)
            {
                return;
            }

            double distanceInMeters = this.ToDeviceLength(distance);

            this.UipTools.Dialog.Progress.Show();
            ThreadPool.QueueUserWorkItem(obj =>
            {
                List<float> distances = this.ReadSuppressedDistances();
                if (distances == null)
                {
                    return;
                }

                var writes = new List<WriteSpecifier>();
                int index = -1;
                // Picks the non-empty entry nearest the clicked distance, and only within 0.01 m
                // of it. On a tie the lower index is kept. Clicking 4.503 with entries 4.51 and
                // 4.495 picks 4.51 (0.007 against 0.008).
                for (int i = 0; i < distances.Count; i++)
                {
                    if (Math.Abs(distances[i]) >= DistanceTolerance
                        && Math.Abs(distances[i] - distanceInMeters) <= SuppressedEchoMatchTolerance
                        && (index < 0 || Math.Abs(distances[i] - distanceInMeters) < Math.Abs(distances[index] - distanceInMeters)))
                    {
                        index = i;
                    }
                }

                if (index >= 0)
                {
                    // An entry is emptied the way the suppressed echoes page does it: distance 0
                    // and the default width, not width 0.
                    writes.Add(new WriteSpecifier(string.Format(CultureInfo.InvariantCulture, SuppressedDistanceFormat, index), 0.0f));
                    writes.Add(new WriteSpecifier(string.Format(CultureInfo.InvariantCulture, SuppressedWidthFormat, index), (float)DefaultSuppressionWidth));
                }

                // No entry matched: the progress dialog closes as failed, without a message, and
                // nothing is refreshed.
                if (writes.Count == 0)
                {
                    this.UipTools.Dialog.Progress.Hide(false, 2000);
                    return;
                }

                if (this.WriteToDevice(writes, "STR_DeleteFalseEchoFailed"))
                {
                    this.DispatchToUi(this.UpdateEchoCurve);
                }
            });
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Reads the echo curve record to show: the newest live echo curve of the history database.
        /// </summary>
        /// <returns>The record, or null.</returns>
        protected virtual Trend ReadEchoCurveRecord()
        {
            if (this.DatabaseManager == null)
            {
                return null;
            }

            this.GetDistanceRange(out double minDistance, out double maxDistance);
            uint alertSummary = 0;
            IParameter summary = this.UipTools.Device?.GetParameter(AlertSummaryName);
            // A missing alert summary is passed as 0.
            if (summary?.Value.DeviceValue != null)
            {
                alertSummary = Convert.ToUInt32(summary.Value.DeviceValue, CultureInfo.InvariantCulture);
            }

            return this.DatabaseManager.ReadLiveLogRecord(minDistance, maxDistance, alertSummary);
        }

        /// <summary>
        /// Shows the echo curve record (on the UI thread): the chart data, the level cloud and the level percent.
        /// </summary>
        /// <param name="record">The record, or null.</param>
        protected virtual void ShowEchoCurveRecord(Trend record)
        {
            // A description is built even for a null record, so the chart is cleared to NaN values
            // rather than keeping the previous curve.
            EchoCurveDescription description = GetSelectedItemDetails(record, this.DatabaseManager, this.UipTools.Device, this.LevelParameter);
            this.IsEchoCurveAvailable = record != null;

            if (record != null)
            {
                // The level cloud values are replaced only when there is a record; otherwise the
                // last ones stay.
                this.LevelParameter?.DeviceParameter.Value.SetDeviceValue(description.LevelValue);
                this.LevelPercentParameter?.DeviceParameter.Value.SetDeviceValue(description.LevelPercent);
            }

            this.Data = description;
            // Must follow setting Data, because the axis range is converted with the unit
            // converter of the new description.
            this.UpdateDistanceScale();
        }

        /// <summary>
        /// Reads the echo curve record off the UI thread and shows it.
        /// </summary>
        protected void UpdateEchoCurve()
        {
            // Checked both here and again on the UI thread, since the page can be disposed while
            // the read is running.
            if (this.disposed)
            {
                return;
            }

            ThreadPool.QueueUserWorkItem(obj =>
            {
                Trend record = null;
                try
                {
                    record = this.ReadEchoCurveRecord();
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is System.Data.DataException)
                {
                    Logger.Trace(ex, "Reading the echo curve record failed.");
                }

                this.DispatchToUi(() =>
                {
                    if (!this.disposed)
                    {
                        this.ShowEchoCurveRecord(record);
                    }
                });
            });
        }

        /// <summary>
        /// Converts a length of the chart (presentation length unit) to meters.
        /// </summary>
        /// <param name="value">The length in the presentation unit.</param>
        /// <returns>The length in meters.</returns>
        protected double ToDeviceLength(double value)
        {
            // Uses the unit of the description currently shown. Before any description exists, the
            // value is returned as it is.
            EchoCurveDescription description = this.Data;
            if (description?.UnitConverter == null || description.PresentationLengthUnit == UnitCode.None)
            {
                return value;
            }

            return description.UnitConverter.ConvertValueFromPresentationUnit(value, description.PresentationLengthUnit, description.DeviceLengthUnit);
        }

        /// <summary>
        /// Converts a length in meters to the presentation length unit of the chart.
        /// </summary>
        /// <param name="value">The length in meters.</param>
        /// <returns>The length in the presentation unit.</returns>
        protected double FromDeviceLength(double value)
        {
            EchoCurveDescription description = this.Data;
            if (description?.UnitConverter == null || description.PresentationLengthUnit == UnitCode.None)
            {
                return value;
            }

            return description.UnitConverter.ConvertValueToPresentationUnit(value, description.DeviceLengthUnit, description.PresentationLengthUnit);
        }

        /// <summary>
        /// Releases the database events.
        /// </summary>
        /// <param name="disposing">'True' when called from Dispose().</param>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose does nothing.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.DatabaseManager != null)
                {
                    this.DatabaseManager.TrendItemsChanged -= this.OnTrendItemsChanged;
                }

                // Setting null through the setter also removes the PropertyChanged handlers from
                // the antenna parameters.
                this.AntennaTypeParameter = null;
                this.AntennaExtensionLengthParameter = null;
            }

            // Set before the base dispose, so a UI callback still queued sees the page as
            // disposed.
            this.disposed = true;

            base.Dispose(disposing);
        }

        #endregion

        #region Private methods

        private static UnitCode GetPresentationLengthUnit(IFieldDevice device)
        {
            object value = device?.GetParameter("PresentationLengthUnit")?.Value.DeviceValue;
            // A missing unit parameter gives None, which the conversions treat as "no conversion".
            return value != null ? (UnitCode)Convert.ToUInt32(value, CultureInfo.InvariantCulture) : UnitCode.None;
        }

        private static string GetUnitText(UnitCode unit)
        {
            switch (unit)
            {
                case UnitCode.Foot:
                    return "ft";
                case UnitCode.Inch:
                    return "in";
                case UnitCode.Centimeter:
                    return "cm";
                case UnitCode.Millimeter:
                    return "mm";
                // Also used for None, matching the unconverted meter values.
                default:
                    return "m";
            }
        }

        private void ReadOptions()
        {
            var settings = this.UipTools.Settings as GeneralUipSettings;
            if (settings != null)
            {
                settings.ReadSettings();
                this.ShowExtendedEchoCurve = settings.ShowExtendedEchoCurve;
            }

            this.UpdateDistanceScale();
        }

        /// <summary>
        /// Sets the distance axis to the range chosen on the options page (held in meters), NaN for the default range.
        /// </summary>
        private void UpdateDistanceScale()
        {
            IParameter useDefault = this.UipTools.Device?.GetParameter(EchoCurveOptionsViewModel.UseDefaultDistanceRangeName);
            IParameter from = this.UipTools.Device?.GetParameter(EchoCurveOptionsViewModel.DistanceRangeFromName);
            IParameter to = this.UipTools.Device?.GetParameter(EchoCurveOptionsViewModel.DistanceRangeToName);
            // The default range is used unless the flag is present and exactly 0 and both ends are
            // present. The ends are held in meters and converted for the axis.
            bool isDefault = useDefault?.Value.DeviceValue == null || Convert.ToUInt32(useDefault.Value.DeviceValue, CultureInfo.InvariantCulture) != 0;
            if (isDefault || from?.Value.DeviceValue == null || to?.Value.DeviceValue == null)
            {
                this.DistanceScaleStart = double.NaN;
                this.DistanceScaleEnd = double.NaN;
            }
            else
            {
                this.DistanceScaleStart = this.FromDeviceLength(Convert.ToDouble(from.Value.DeviceValue, CultureInfo.InvariantCulture));
                this.DistanceScaleEnd = this.FromDeviceLength(Convert.ToDouble(to.Value.DeviceValue, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Gets the distance range (meters) of the curve read: from above the reference point to below the tank bottom.
        /// </summary>
        private void GetDistanceRange(out double minDistance, out double maxDistance)
        {
            // An unknown reference height leaves the far end open. Reference height 12, bottom
            // offset 0.5 and reference offset 0.2 give -0.1 .. 12.8 m.
            double referenceHeight = this.GetDeviceLength(ReferenceHeightName, double.NaN);
            double referenceOffset = this.GetDeviceLength(ReferenceOffsetName, 0.0);
            double bottomOffset = this.GetDeviceLength(BottomOffsetName, 0.0);

            minDistance = referenceOffset - DistanceRangeMargin;
            maxDistance = double.IsNaN(referenceHeight) ? double.MaxValue : referenceHeight + bottomOffset + DistanceRangeMargin;
        }

        private double GetDeviceLength(string name, double defaultValue)
        {
            // Only the three tank parameters registered as Read in the constructor are looked up
            // here.
            object value = this.Parameters[name]?.DeviceParameter.Value.DeviceValue;
            return value != null ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        /// <summary>
        /// Reads the distances of the suppressed echo entries of the device (runs off the UI thread).
        /// </summary>
        /// <returns>The distances in meters, or null if the read failed (the user has been told).</returns>
        private List<float> ReadSuppressedDistances()
        {
            var names = new List<string>();
            for (int i = 0; i < SuppressedEchoesCount; i++)
            {
                names.Add(string.Format(CultureInfo.InvariantCulture, SuppressedDistanceFormat, i));
            }

            List<ReadResult> results = this.UipTools.Device.ReadParameters(names, QueuePriority.High);
            // One failed or empty entry fails the whole read, since a partial table could point to
            // the wrong free or matching slot. The message counts failed entries, or all of them
            // when there is no result.
            if (results == null || results.Count != names.Count || results.Any(result => result.Status != ReadStatus.Ok || result.Value == null))
            {
                this.UipTools.Dialog.Progress.Hide(false, 2000);
                this.UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString("STR_ValidationStatusTableReadErrorHeader"),
                    string.Format(ResourceManager.FindString("STR_ValidationStatusTableReadErrorText"), results?.Count(result => result.Status != ReadStatus.Ok) ?? names.Count),
                    string.Empty,
                    MessageButtonPreset.OK,
                    MessageIcon.Error);
                return null;
            }

            return results.Select(result => Convert.ToSingle(result.Value, CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>
        /// Writes registers of the device (runs off the UI thread) and hides the progress dialog.
        /// </summary>
        /// <returns>'True' if all were written.</returns>
        private bool WriteToDevice(List<WriteSpecifier> writes, string failedTextReference)
        {
            List<WriteResult> results = this.UipTools.Device.WriteParameters(writes, QueuePriority.High);
            // No result list counts every write as failed.
            int failed = results == null ? writes.Count : results.Count(result => result.Status != WriteStatus.Ok);

            // The written registers are invalidated whatever the outcome, so later reads fetch the
            // device's actual values.
            this.UipTools.Device.InvalidateParameters(writes.Select(write => write.Name).ToList());
            this.UipTools.Dialog.Progress.Hide(failed == 0, 2000);

            if (failed > 0)
            {
                this.UipTools.Dialog.Message.ShowModal(
                    ResourceManager.FindString(failedTextReference),
                    string.Format(ResourceManager.FindString("STR_ValidationStatusTableWriteErrorText"), failed),
                    string.Empty,
                    MessageButtonPreset.OK,
                    MessageIcon.Error);
            }

            return failed == 0;
        }

        private void SetAntennaParameter(ref IParameterViewModel field, IParameterViewModel value)
        {
            // The same instance is skipped, so the handler is never subscribed twice.
            if (field == value)
            {
                return;
            }

            if (field != null)
            {
                field.PropertyChanged -= this.OnAntennaChanged;
            }

            field = value;
            if (field != null)
            {
                field.PropertyChanged += this.OnAntennaChanged;
            }

            this.UpdateAntennaType();
        }

        private void UpdateAntennaType()
        {
            // Needs the provider and the antenna type; the extension length may be absent and is
            // then passed as null.
            if (this.disposed || this.DeviceControlInformationProvider == null || this.AntennaTypeParameter == null)
            {
                return;
            }

            this.AntennaType = this.DeviceControlInformationProvider.ProvideAntennaType(this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
            this.SealType = this.DeviceControlInformationProvider.ProvideSealType(this.AntennaTypeParameter.DisplayValue, this.AntennaExtensionLengthParameter?.ValidatedDisplayValueConverted);
        }

        internal void OnDeviceControlInformationChanged()
        {
            this.UpdateAntennaType();
        }

        private void OnAntennaChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a new display value changes the antenna and seal drawn.
            if (e.PropertyName == nameof(IParameterViewModel.DisplayValue))
            {
                this.UpdateAntennaType();
            }
        }

        private void OnTrendItemsChanged(object sender, EventArgs e)
        {
            // Records arriving while the page is not loaded are ignored; Load reads the newest one
            // anyway.
            if (this.IsLoaded)
            {
                this.DispatchToUi(this.UpdateEchoCurve);
            }
        }

        #endregion
    }
}
