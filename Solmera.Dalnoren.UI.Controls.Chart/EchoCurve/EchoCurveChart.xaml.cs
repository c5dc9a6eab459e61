/*
 * Hosts a WPF chart of radar-style echo curves and draws an interactive overlay on top of it. The
 * constructor registers three axes on ChartControl: a horizontal "Amplitude" axis and two mirrored
 * vertical axes, "Level" and "Distance". Setting Data runs OnDataPropertyChanged, which hands
 * thresholds, peaks and false echoes to helper objects, recomputes axis ranges in UpdateChart,
 * rebuilds the curves, and then calls InvalidateCanvasOverChart. That method clears
 * CanvasOverChart and redraws it in a fixed order. Mouse handlers hit-test peaks, threshold
 * buttons and false echoes, open the matching popup on PopupsCanvas, and drag threshold points.
 * Popups exchange values through List<object> Tag lists whose element order is a contract with
 * whatever reads them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Matrix = System.Windows.Media.Matrix;
using ResourceManager = Solmera.Dalnoren.UI.ResourceManager;
using TextAlignment = System.Windows.TextAlignment;

namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Interaction logic for EchoCurveChart.xaml
    /// </summary>
    public partial class EchoCurveChart
    {
        #region ctors

        /// <summary>
        /// Axis keys "Amplitude", "Level" and "Distance" are looked up by string everywhere below,
        /// so they must stay in step. Level runs from 0 to the tank height and Distance runs from
        /// that height back down to 0, so one screen position maps to a level and to its
        /// complementary distance. Both use the value DefaultTankReferenceHeight has at
        /// construction time.
        /// </summary>
        public EchoCurveChart()
        {
            InitializeComponent();
            // The merged dictionary is added right after InitializeComponent and before any
            // resource lookup that follows in this constructor.
            Resources.MergedDictionaries.Add(new StringResourceDictionary());
            // The range −50..1000 is only a starting range. UpdateChart replaces it as soon as
            // Data arrives.
            var axisAmplitude = new VisualAxis(-50, 1000, 8, AxisStartPosition.BottomLeft, Orientation.Horizontal, true)
            {
                Label = ResourceManager.FindString("STR_mV")
            };
            // Registered under the key "Amplitude", which every GetAxisByKey and GetAxesTransform
            // call in this class uses.
            ChartControl.AddAxis("Amplitude", axisAmplitude);

            var axisLevel = new VisualAxis(0, DefaultTankReferenceHeight, 8, AxisStartPosition.BottomRight, Orientation.Vertical, true)
            {
                Label = DefaultLengthUnits
            };

            ChartControl.AddAxis("Level", axisLevel);

            // Distance is built with start and end swapped relative to Level. This makes it the
            // mirror image of the Level axis over the same span.
            var axisDistance = new VisualAxis(DefaultTankReferenceHeight, 0, 8, AxisStartPosition.BottomRight, Orientation.Vertical, false)
            {
                Label = DefaultLengthUnits
            };
            ChartControl.AddAxis("Distance", axisDistance);

            // Each grid pairs one vertical axis with the amplitude axis, so grid lines exist for
            // whichever vertical scale UpdateChart makes visible.
            ChartControl.AddGrid(new Grid("Level", "Amplitude", null));
            ChartControl.AddGrid(new Grid("Distance", "Amplitude", null));
            // Every chart update (zoom, pan, redraw) passes through OnChartUpdated. It toggles the
            // reset-zoom button and rebuilds the overlay so the overlay follows the axes.
            ChartControl.ChartUpdated += OnChartUpdated;

            // The threshold curve, false echoes and peaks helpers all receive ChartControl. Their
            // Render results are added to the overlay in InvalidateCanvasOverChart.
            Atc = new AmplitudeThresholdCurve(ChartControl);
            ClickedAtpButton = null;
            FalseEchoes = new FalseEchoes(null, ChartControl);
            Peaks = new Peaks(null, ChartControl);
            IsMouseOverChart = false;
            // Assigning this runs OnTransmitterPictureChanged. That callback only removes an old
            // picture. The new one is added to HeaderCanvas later, by RenderTransmitter.
            TransmitterPicture = (UIElement)Resources["Transmitter"];
            // The offset is applied on top of the anchor computed in RenderTransmitter. The
            // picture moves 11 px left of amplitude 0 and 40 px above the top axes margin.
            TransmitterPictureOffset = new Vector(-11, -40);
            // This 500 ms delay lets the cursor-position popup appear only after the mouse has
            // rested. KickTooltip restarts the timer on each qualifying move.
            tooltipTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            // Both commands run against ClickedAtpButton, so they only act after a threshold
            // button has been clicked.
            splitThresholdCommand = new RelayCommand<string>(SplitThresholdCommandExecute, SplitThresholdCommandCanExecute);
            mergeThresholdCommand = new RelayCommand<string>(MergeThresholdCommandExecute, MergeThresholdCommandCanExecute);
            ResetZoomButtonLabel = ResourceManager.FindString("STR_ResetZoom");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Defaults to 50 on each side. The change callback copies the value into
        /// ChartControl.AxesMargin, and RenderTransmitter and RenderLevelAndProduct also read it
        /// for placement.
        /// </summary>
        public static readonly DependencyProperty AxesMarginProperty
            = DependencyProperty.Register("AxesMargin", typeof(Thickness), typeof(EchoCurveChart),
            new UIPropertyMetadata(new Thickness(50), OnAxesMarginPropertyChanged));

        public Thickness AxesMargin
        {
            get { return (Thickness)GetValue(AxesMarginProperty); }
            // SetCurrentValue is used in every setter so that assigning from code keeps any
            // existing binding on the property instead of replacing it.
            set { SetCurrentValue(AxesMarginProperty, value); }
        }

        /// <summary>
        /// AffectsRender makes a new picture trigger OnRender, which rebuilds the overlay and so
        /// places the picture through RenderTransmitter.
        /// </summary>
        public static readonly DependencyProperty TransmitterPictureProperty
            = DependencyProperty.Register("TransmitterPicture", typeof(UIElement), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnTransmitterPictureChanged));

        public UIElement TransmitterPicture
        {
            get { return (UIElement)GetValue(TransmitterPictureProperty); }
            set { SetCurrentValue(TransmitterPictureProperty, value); }
        }

        public static readonly DependencyProperty TransmitterPictureOffsetProperty
            = DependencyProperty.Register("TransmitterPictureOffset", typeof(Vector), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(new Vector(), FrameworkPropertyMetadataOptions.AffectsRender));

        public Vector TransmitterPictureOffset
        {
            get { return (Vector)GetValue(TransmitterPictureOffsetProperty); }
            set { SetCurrentValue(TransmitterPictureOffsetProperty, value); }
        }

        /// <summary>
        /// Any new Data instance triggers a full refresh: helpers, axes, curves and overlay.
        /// Mutating the current instance in place does not trigger it.
        /// </summary>
        public static readonly DependencyProperty DataProperty
            = DependencyProperty.Register("Data", typeof(EchoCurveDescription), typeof(EchoCurveChart),
            new UIPropertyMetadata(null, OnDataPropertyChanged));

        public EchoCurveDescription Data
        {
            get { return (EchoCurveDescription)GetValue(DataProperty); }
            set { SetCurrentValue(DataProperty, value); }
        }

        /// <summary>
        /// The level control is added to CanvasOverChart by RenderLevelAndProduct on each overlay
        /// rebuild. Changing it forces a rebuild.
        /// </summary>
        public static readonly DependencyProperty LevelControlProperty
            = DependencyProperty.Register("LevelControl", typeof(CloudParameter), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(null, OnLevelControlPropertyChanged));

        public CloudParameter LevelControl
        {
            get { return (CloudParameter)GetValue(LevelControlProperty); }
            set { SetCurrentValue(LevelControlProperty, value); }
        }

        public static readonly DependencyProperty HeaderContentProperty
            = DependencyProperty.Register("HeaderContent", typeof(object), typeof(EchoCurveChart),
            new UIPropertyMetadata(null));

        public object HeaderContent
        {
            get { return GetValue(HeaderContentProperty); }
            set { SetCurrentValue(HeaderContentProperty, value); }
        }

        /// <summary>
        /// All five popup properties share OnAnyPopupPropertyChanged. It moves the element into
        /// PopupsCanvas and starts it Hidden.
        /// </summary>
        public static readonly DependencyProperty FalseEchoPopupProperty
            = DependencyProperty.Register("FalseEchoPopup", typeof(FrameworkElement), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(null, OnAnyPopupPropertyChanged));

        public FrameworkElement FalseEchoPopup
        {
            get { return (FrameworkElement)GetValue(FalseEchoPopupProperty); }
            set { SetCurrentValue(FalseEchoPopupProperty, value); }
        }

        public static readonly DependencyProperty PeakPopupProperty
            = DependencyProperty.Register("PeakPopup", typeof(FrameworkElement), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(null, OnAnyPopupPropertyChanged));

        public FrameworkElement PeakPopup
        {
            get { return (FrameworkElement)GetValue(PeakPopupProperty); }
            set { SetCurrentValue(PeakPopupProperty, value); }
        }

        public static readonly DependencyProperty AtpAmplitudePopupProperty
            = DependencyProperty.Register("AtpAmplitudePopup", typeof(FrameworkElement), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(null, OnAnyPopupPropertyChanged));

        public FrameworkElement AtpAmplitudePopup
        {
            get { return (FrameworkElement)GetValue(AtpAmplitudePopupProperty); }
            set { SetCurrentValue(AtpAmplitudePopupProperty, value); }
        }

        public static readonly DependencyProperty AtpDistancePopupProperty
            = DependencyProperty.Register("AtpDistancePopup", typeof(FrameworkElement), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(null, OnAnyPopupPropertyChanged));

        public FrameworkElement AtpDistancePopup
        {
            get { return (FrameworkElement)GetValue(AtpDistancePopupProperty); }
            set { SetCurrentValue(AtpDistancePopupProperty, value); }
        }

        public static readonly DependencyProperty CursorPositionPopupProperty
            = DependencyProperty.Register("CursorPositionPopup", typeof(FrameworkElement), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(null, OnAnyPopupPropertyChanged));

        public FrameworkElement CursorPositionPopup
        {
            get { return (FrameworkElement)GetValue(CursorPositionPopupProperty); }
            set { SetCurrentValue(CursorPositionPopupProperty, value); }
        }

        /// <summary>
        /// When true, AtpMouseMove returns at once, so threshold points cannot be dragged. Clicking
        /// still opens popups.
        /// </summary>
        public static readonly DependencyProperty OfflineModeProperty
            = DependencyProperty.Register("OfflineMode", typeof(bool), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(false));

        public bool OfflineMode
        {
            get { return (bool)GetValue(OfflineModeProperty); }
            set { SetCurrentValue(OfflineModeProperty, value); }
        }

        /// <summary>
        /// Written only by KickTooltip, as "value&lt;TAB&gt;unit", for the cursor-position popup to
        /// display.
        /// </summary>
        public static readonly DependencyProperty PositionLevelProperty
            = DependencyProperty.Register("PositionLevel", typeof(string), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(string.Empty));

        public string PositionLevel
        {
            get { return (string)GetValue(PositionLevelProperty); }
            internal set { SetCurrentValue(PositionLevelProperty, value); }
        }

        public static readonly DependencyProperty PositionDistanceProperty
            = DependencyProperty.Register("PositionDistance", typeof(string), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(string.Empty));

        public string PositionDistance
        {
            get { return (string)GetValue(PositionDistanceProperty); }
            internal set { SetCurrentValue(PositionDistanceProperty, value); }
        }

        public static readonly DependencyProperty PositionAmplitudeProperty
            = DependencyProperty.Register("PositionAmplitude", typeof(string), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(string.Empty));

        public string PositionAmplitude
        {
            get { return (string)GetValue(PositionAmplitudeProperty); }
            internal set { SetCurrentValue(PositionAmplitudeProperty, value); }
        }

        /// <summary>
        /// NaN means "not set". UpdateChart uses the explicit scale only when both start and end
        /// are numbers, and it orders them itself, so either may be the larger.
        /// </summary>
        public static readonly DependencyProperty DistanceScaleStartProperty
            = DependencyProperty.Register("DistanceScaleStart", typeof(double), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(Double.NaN));

        public double DistanceScaleStart
        {
            get { return (double)GetValue(DistanceScaleStartProperty); }
            set { SetCurrentValue(DistanceScaleStartProperty, value); }
        }

        public static readonly DependencyProperty DistanceScaleEndProperty
            = DependencyProperty.Register("DistanceScaleEnd", typeof(double), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(Double.NaN));

        public double DistanceScaleEnd
        {
            get { return (double)GetValue(DistanceScaleEndProperty); }
            set { SetCurrentValue(DistanceScaleEndProperty, value); }
        }

        /// <summary>
        /// When true, UpdateChart starts the distance axis one margin before ReferenceOffset
        /// instead of at it. The callback reruns UpdateChart.
        /// </summary>
        public static readonly DependencyProperty ShowExtendedEchoCurveProperty
            = DependencyProperty.Register("ShowExtendedEchoCurve", typeof(bool), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(false, OnShowExtendedEchoCurvePropertyChanged));

        public bool ShowExtendedEchoCurve
        {
            get { return (bool)GetValue(ShowExtendedEchoCurveProperty); }
            set { SetCurrentValue(ShowExtendedEchoCurveProperty, value); }
        }

        /// <summary>
        /// When true, the amplitude axis only grows. UpdateChart skips the update while the current
        /// range is larger than the newly computed span.
        /// </summary>
        public static readonly DependencyProperty ScaleGrowModeProperty
            = DependencyProperty.Register("ScaleGrowMode", typeof(bool), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(false));

        public bool ScaleGrowMode
        {
            get { return (bool)GetValue(ScaleGrowModeProperty); }
            set { SetCurrentValue(ScaleGrowModeProperty, value); }
        }

        /// <summary>
        /// Used as the tank height for the initial axes in the constructor, and again in OnLoad
        /// while Data is null. OnLoad skips the reset if this is NaN.
        /// </summary>
        public static readonly DependencyProperty DefaultTankReferenceHeightProperty
            = DependencyProperty.Register("DefaultTankReferenceHeight", typeof(double), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(20.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double DefaultTankReferenceHeight
        {
            get { return (double)GetValue(DefaultTankReferenceHeightProperty); }
            set { SetCurrentValue(DefaultTankReferenceHeightProperty, value); }
        }

        /// <summary>
        /// Fallback axis label and tooltip unit, used whenever Data has no DistanceUnit.
        /// </summary>
        public static readonly DependencyProperty DefaultLengthUnitsProperty
            = DependencyProperty.Register("DefaultLengthUnits", typeof(string), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata("m", FrameworkPropertyMetadataOptions.AffectsRender));

        public string DefaultLengthUnits
        {
            get { return (string)GetValue(DefaultLengthUnitsProperty); }
            set { SetCurrentValue(DefaultLengthUnitsProperty, value); }
        }

        /// <summary>
        /// Fallback numeric format string for the tooltip level and distance; "F3" gives three
        /// decimals.
        /// </summary>
        public static readonly DependencyProperty DefaultLengthMaskProperty
            = DependencyProperty.Register("DefaultLengthMask", typeof(string), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata("F3", FrameworkPropertyMetadataOptions.AffectsRender));

        public string DefaultLengthMask
        {
            get { return (string)GetValue(DefaultLengthMaskProperty); }
            set { SetCurrentValue(DefaultLengthMaskProperty, value); }
        }

        /// <summary>
        /// Controls only the "0%" and "100%" texts beside the range lines in RenderLevelRange. The
        /// lines and fades are drawn regardless.
        /// </summary>
        public static readonly DependencyProperty IsRangePercentLabelShownProperty
            = DependencyProperty.Register("IsRangePercentLabelShown", typeof(bool), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool IsRangePercentLabelShown
        {
            get { return (bool)GetValue(IsRangePercentLabelShownProperty); }
            set { SetCurrentValue(IsRangePercentLabelShownProperty, value); }
        }

        public static readonly DependencyProperty ResetZoomButtonLabelProperty
            = DependencyProperty.Register("ResetZoomButtonLabel", typeof(string), typeof(EchoCurveChart),
            new FrameworkPropertyMetadata(string.Empty));

        public string ResetZoomButtonLabel
        {
            get { return (string)GetValue(ResetZoomButtonLabelProperty); }
            set { SetCurrentValue(ResetZoomButtonLabelProperty, value); }
        }

        /// <summary>
        /// The callback ignores the new value, so any toggle, true or false, re-reads localized
        /// strings and axis labels.
        /// </summary>
        public static readonly DependencyProperty IsLocalizationTriggeredProperty
           = DependencyProperty.Register("IsLocalizationTriggered", typeof(bool), typeof(EchoCurveChart),
           new FrameworkPropertyMetadata(false, OnIsLocalizationTriggeredPropertyChanged));

        public bool IsLocalizationTriggered
        {
            get { return (bool)GetValue(IsLocalizationTriggeredProperty); }
            set { SetCurrentValue(IsLocalizationTriggeredProperty, value); }
        }

        /// <summary>
        /// OnTimerTick is attached to this timer in KickTooltip and detached again in
        /// StopTooltipTimer.
        /// </summary>
        private DispatcherTimer tooltipTimer;

        /// <summary>
        /// Exposed get-only. The instance is created once in the constructor and never replaced.
        /// </summary>
        private ICommand splitThresholdCommand;
        public ICommand SplitThresholdCommand
        {
            get { return splitThresholdCommand; }
        }

        private ICommand mergeThresholdCommand;
        public ICommand MergeThresholdCommand
        {
            get { return mergeThresholdCommand; }
        }

        /// <summary>
        /// Threshold points live in Atc.CurrentPoints. Threshold buttons refer to them by
        /// RelatedPointIndex, and popups carry that index in Tag[0].
        /// </summary>
        private AmplitudeThresholdCurve Atc { get; set; }

        private Peaks Peaks { get; set; }
        private bool IsMouseOverChart { get; set; }
        private FalseEchoes FalseEchoes { get; set; }

        /// <summary>
        /// The last position that passed KickTooltip's movement test. It starts at the origin.
        /// </summary>
        private Point previousTooltipPos = new Point(0, 0);

        /// <summary>
        /// Set by a left click on a threshold button and cleared by any other click outside a
        /// visible popup. AtpMouseMove and the split/merge commands only act while it is non-null.
        /// </summary>
        private AmplitudeThresholdButton ClickedAtpButton { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Applies a distance typed into the distance popup to the threshold point opened there,
        /// then returns the stored value for the popup to display.
        /// </summary>
        public double SetAtpFromDistancePopup(double value)
        {
            // Tag[0] holds the boxed RelatedPointIndex stored by OnMouseLeftButtonDown. It must be
            // unboxed as uint before narrowing, because unboxing a uint straight to int throws
            // InvalidCastException.
            int pointIndex = (int)(uint)((List<object>)RootEchoCurveControl.AtpDistancePopup.Tag)[0];
            var point = Atc.CurrentPoints[pointIndex];

            // Outside distance mode the popup shows a level. The same Distance-to-Level conversion
            // is applied to it, which relies on the two axes being mirrors, as UpdateChart sets
            // level = ReferenceHeight − distance. For example, with height 20, level 15 gives
            // distance 5.
            var distance = Data.IsPvDistance ? value : ChartControl.ConvertValueFromOneAxisToAnother(value, "Distance", "Level");
            Atc.SetAtp(new EchoCurvePoint(distance, point.Amplitude), pointIndex);
            InvalidateCanvasOverChart();

            // The point is re-read after SetAtp and converted back to the popup's scale, so the
            // popup shows what was actually stored rather than what was typed.
            return Data.IsPvDistance ? Atc.CurrentPoints[pointIndex].Distance : ChartControl.ConvertValueFromOneAxisToAnother(Atc.CurrentPoints[pointIndex].Distance, "Distance", "Level");
        }

        /// <summary>
        /// Applies an amplitude typed into the amplitude popup to the threshold point whose index
        /// is in Tag[0], keeping its distance.
        /// </summary>
        public double SetAtpFromAmplitudePopup(double value)
        {
            int pointIndex = (int)(uint)((List<object>)RootEchoCurveControl.AtpAmplitudePopup.Tag)[0];
            Atc.SetAtp(new EchoCurvePoint(Atc.CurrentPoints[pointIndex].Distance, value), pointIndex);
            // Outside zoom, UpdateChart recomputes the amplitude axis so a raised threshold stays
            // in view (max threshold amplitude × 1.5). While zoomed, only the overlay is redrawn
            // and the axes are left alone.
            if (!ChartControl.IsZoomed)
            {
                UpdateChart();
                ChartControl.InvalidateVisual();
                InvalidateCanvasOverChart();
            }
            else
            {
                InvalidateCanvasOverChart();
            }

            return Atc.CurrentPoints[pointIndex].Amplitude;
        }

        /// <summary>
        /// Hides every popup first, because an open popup's Tag[0] index may not match the points
        /// after the reset.
        /// </summary>
        public void ResetAtc()
        {
            SetPopupVisible(null);
            Atc.ResetAtc();
            InvalidateCanvasOverChart();
        }

        /// <summary>
        /// Returns null when the threshold curve reports no modification, so callers can tell an
        /// untouched curve from an edited one.
        /// </summary>
        public List<EchoCurvePoint> GetCurrentAtcPoints()
        {
            if (Atc.IsModified) return Atc.CurrentPoints;
            return null;
        }

        #endregion

        #region Private methods

        #region Event handlers

        /// <summary>
        /// Hidden, rather than Collapsed, keeps the button's layout space when not zoomed.
        /// </summary>
        private void OnChartUpdated(object sender, RoutedEventArgs e)
        {
            if (ChartControl.IsZoomed)
                ResetZoomButton.Visibility = Visibility.Visible;
            else
                ResetZoomButton.Visibility = Visibility.Hidden;
            InvalidateCanvasOverChart();
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Shows the transmitter picture at amplitude 0 on the header canvas, but only when the
        /// visible distance axis ends at the reference offset. Otherwise the picture is collapsed.
        /// </summary>
        private void RenderTransmitter()
        {
            if (TransmitterPicture != null)
            {
                var amplitudeAxis = ChartControl.GetAxisByKey("Amplitude");
                var distanceAxis = ChartControl.GetAxisByKey("Distance");
                bool isRendered = false;
                if (amplitudeAxis != null)
                {
                    VisualAxis amplitudeVisibleAxis = amplitudeAxis.ZoomedAxis ?? amplitudeAxis;
                    // Zoomed axes are used when present, so the picture disappears once amplitude
                    // 0 has been zoomed out of view.
                    if (amplitudeVisibleAxis.IsInRange(0, 0))
                    {
                        // With no Data, the offset is 0.0, which counts as valid. The picture then
                        // needs the distance axis end within 0.1 of 0.
                        double referenceOffset = Data != null ? Data.ReferenceOffset : 0.0;
                        bool isReferenceOffsetValid = distanceAxis != null && !Double.IsNaN(referenceOffset) && !Double.IsInfinity(referenceOffset);
                        var currentDescription = Data;
                        // The tolerance is 0.1 inch converted into the presentation length unit.
                        // Without Data it is a raw 0.1 in axis units.
                        double displayedReferenceOffsetThreshold = currentDescription != null ? currentDescription.UnitConverter.ConvertValue(0.1, UnitCode.Inches, currentDescription.PresentationLengthUnit) : 0.1;

                        VisualAxis distanceVisibleAxis = distanceAxis != null ? (distanceAxis.ZoomedAxis ?? distanceAxis) : null;
                        // The picture is drawn when the offset is unusable (no distance axis, NaN
                        // or infinite), or when the visible distance end lies within the tolerance
                        // of the offset. For example, an end of 0.05 with offset 0 and tolerance
                        // 0.1 passes.
                        if (!isReferenceOffsetValid || (isReferenceOffsetValid && Math.Abs(distanceVisibleAxis.End - referenceOffset) <= displayedReferenceOffsetThreshold))
                        {
                            // A UIElement may have only one parent, and adding it to the same
                            // panel twice throws. The Contains check lets this run on every
                            // overlay rebuild.
                            if (!HeaderCanvas.Children.Contains(TransmitterPicture))
                                HeaderCanvas.Children.Add(TransmitterPicture);

                            var transformGroup = ChartControl.GetAxesTransform("Amplitude", "Distance");
                            var topPoint = transformGroup.Transform(new Point(0, 0));
                            // Top is fixed to the axes margin plus the offset, so with margin 50
                            // and offset −40 the picture sits at Canvas.Top 10. Only X follows the
                            // amplitude transform.
                            Canvas.SetTop(TransmitterPicture, AxesMargin.Top + TransmitterPictureOffset.Y);
                            Canvas.SetLeft(TransmitterPicture, topPoint.X + TransmitterPictureOffset.X);
                            isRendered = true;
                        }
                    }
                }
                if (isRendered)
                {
                    TransmitterPicture.Visibility = Visibility.Visible;
                }
                else
                {
                    TransmitterPicture.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Fills the product area from the level down to −BottomOffset across the visible amplitude
        /// span, then moves LevelControl onto the canvas and feeds it level, percent and anchor.
        /// </summary>
        private void RenderLevelAndProduct(Canvas canvas)
        {
            // Nothing is drawn and LevelControl is not re-added when the level is NaN. Because the
            // caller just cleared the canvas, the control then disappears.
            if (Data == null || double.IsNaN(Data.LevelValue) || canvas == null) return;

            var axesRect = ChartControl.AxesRect;

            var amplitudeAxis = ChartControl.GetAxisByKey("Amplitude");
            var transformGroupLevel = ChartControl.GetAxesTransform("Amplitude", "Level");
            var transformGroupDistance = Data.IsPvDistance ? ChartControl.GetAxesTransform("Amplitude", "Level") : transformGroupLevel;
            // Using the zoomed axis limits makes the fill span exactly the visible width. X comes
            // from amplitude start and end; Y comes from the level and the bottom offset.
            var topLevelPoint = transformGroupLevel.Transform(new Point(amplitudeAxis.IsZoomed ? amplitudeAxis.ZoomedAxis.Start : amplitudeAxis.Start, Data.LevelValue));
            var bottomLevelPoint = transformGroupDistance.Transform(new Point(amplitudeAxis.IsZoomed ? amplitudeAxis.ZoomedAxis.End : amplitudeAxis.End, -Data.BottomOffset));
            // Screen Y grows downward, so the fill is drawn only when the level point is above the
            // bottom point on screen. An inverted or empty range draws no rectangle, but
            // LevelControl is still updated.
            if (topLevelPoint.Y < bottomLevelPoint.Y)
            {

                var drawingVisual = new DrawingVisual();
                var drawingContext = drawingVisual.RenderOpen();
                // The clip keeps the fill inside the axes rectangle when the level or bottom lies
                // off-scale.
                drawingContext.PushClip(new RectangleGeometry(ChartControl.AxesRect));

                var rectLevel = new Rect(topLevelPoint, bottomLevelPoint);
                drawingContext.DrawRectangle((Brush)FindResource("ProductBrush"), null, rectLevel);

                drawingContext.Pop();
                drawingContext.Close();

                // VisualHost lets a bare DrawingVisual sit in a Canvas. Disabling hit testing lets
                // clicks reach the chart and the helpers beneath.
                var levelVisual = new VisualHost(drawingVisual) { IsHitTestVisible = false };
                canvas.Children.Add(levelVisual);
            }

            if (LevelControl != null)
            {
                // In distance mode the percent is computed from the range. With lower 2, upper 18
                // and a displayed value of 6, it is 100·(6−2)/(18−2) = 25%. Either range end being
                // NaN gives NaN. In level mode, Data.LevelPercent is used as is.
                var levelValuePresentationUnit = Data.IsPvDistance ? ChartControl.ConvertValueFromOneAxisToAnother(Data.LevelValue, "Level", "Distance") : Data.LevelValue;
                var levelPercent = Data.IsPvDistance ?
                    Double.IsNaN(Data.LowerRangeValue) || Double.IsNaN(Data.UpperRangeValue) ?
                        Double.NaN :
                        100 * (levelValuePresentationUnit - Data.LowerRangeValue) / (Data.UpperRangeValue - Data.LowerRangeValue) :
                    Data.LevelPercent;
                // The control is detached from any other Canvas before being added here, because a
                // WPF element may have only one parent. If it already sat in this canvas, the
                // RemoveRange in InvalidateCanvasOverChart has just removed it.
                if (LevelControl.Parent != null && LevelControl.Parent != canvas)
                {
                    var oldParent = LevelControl.Parent as Canvas;
                    if (oldParent != null && oldParent.Children.Contains(LevelControl))
                    {
                        oldParent.Children.Remove(LevelControl);
                    }
                }
                canvas.Children.Add(LevelControl);
                LevelControl.Label = Data.IsPvDistance ? ResourceManager.FindString("STR_Distance") : ResourceManager.FindString("STR_Level");

                LevelControl.ArrowPosition = AlignmentX.Left;
                if (LevelControl.Value != null)
                {
                    // The displayed value is in the presentation unit, so it is converted back
                    // into the parameter's device unit, using unit codes read from the parameter,
                    // before being written as its device value.
                    var unitConverter = ((ParameterViewModelBase)LevelControl.Value).UnitConverter;
                    var deviceUnitCode = Convert.ToUInt32(LevelControl.Value.DeviceParameter.Unit.DeviceUnit.Value.DeviceValue);
                    var presentationUnitCode = (UnitCode)Convert.ToUInt32(LevelControl.Value.PresentationUnit.Value.DeviceValue);
                    LevelControl.Value?.DeviceParameter.Value.SetDeviceValue(unitConverter.ConvertValueFromPresentationUnit(levelValuePresentationUnit, presentationUnitCode, deviceUnitCode));
                }
                var secondaryValue = LevelControl.SecondaryValue;
                if (secondaryValue != null)
                {
                    // The secondary value always shows the percent: unit forced to "%" and format
                    // "F1", for example 25.0.
                    secondaryValue.DeviceParameter.Value.SetDeviceValue(levelPercent);
                    secondaryValue.DeviceParameter.Unit.ConstantUnit = "%";
                    secondaryValue.DisplayMask = "F1";
                }
                // Measuring against the canvas size gives the control a desired size before its
                // anchor is set.
                LevelControl.Measure(canvas.RenderSize);
                var levelControlTop = topLevelPoint.Y;
                // Clamps the anchor into the plot area. With ActualHeight 400 and margins of 50, a
                // level drawn at Y 20 is pinned to 50, and one at 380 is pinned to 350.
                if (levelControlTop < AxesMargin.Top) levelControlTop = AxesMargin.Top;
                else if (levelControlTop > ActualHeight - AxesMargin.Bottom) levelControlTop = ActualHeight - AxesMargin.Bottom;
                // X is the right edge of the fill (amplitude end), so the control sits beside the
                // chart at the level height.
                LevelControl.AnchorPoint = new Point(bottomLevelPoint.X, levelControlTop);
            }
        }

        /// <summary>
        /// Draws the measuring range: shaded bands beyond the lower and upper range values, lines
        /// at each value when it lies on the axis, and optional 0%/100% labels left of the plot.
        /// </summary>
        private void RenderLevelRange(Canvas canvas)
        {
            // All three values must be finite, otherwise nothing is drawn. TankHeight is only
            // checked here.
            if (Data == null || Double.IsNaN(Data.LowerRangeValue) || Double.IsInfinity(Data.LowerRangeValue) ||
                Double.IsNaN(Data.UpperRangeValue) || Double.IsInfinity(Data.UpperRangeValue) || Double.IsNaN(Data.TankHeight) || Double.IsInfinity(Data.TankHeight))
                return;

            var cultureInfo = CultureInfo.CurrentCulture;
            var flowDirection = FlowDirection.LeftToRight;
            var typeface = new Typeface("Verdana");
            // The label font size is given in WPF device-independent units and passed straight to
            // FormattedText.
            double displayedSize = 13.333333333333334;

            var lineLevelRange = (Pen)FindResource("LevelRangePen");
            var fadeLevelRange = (Brush)FindResource("LevelRangeFadeBrush");

            // Range values are in the displayed scale, so the Distance axis and transform are used
            // in distance mode and the Level axis and transform otherwise.
            var levelAxis = Data.IsPvDistance ? ChartControl.GetAxisByKey("Distance") : ChartControl.GetAxisByKey("Level");
            var amplitudeAxis = ChartControl.GetAxisByKey("Amplitude");
            var transformLevelGroup = Data.IsPvDistance ? ChartControl.GetAxesTransform("Amplitude", "Distance") : ChartControl.GetAxesTransform("Amplitude", "Level");

            var drawingVisual = new DrawingVisual();
            var drawingContext = drawingVisual.RenderOpen();
            drawingContext.PushClip(new RectangleGeometry(ChartControl.AxesRect));

            double lowerRangeValue = Data.LowerRangeValue;
            var lowerRangeLineStartPoint = new Point(amplitudeAxis.Start, lowerRangeValue);
            var lowerRangeLineEndPoint = new Point(amplitudeAxis.Start + amplitudeAxis.Range, lowerRangeLineStartPoint.Y);
            // The lower band spans the full amplitude range, from the lower value to the level
            // axis end that IsForward selects. The upper band at 571 uses the opposite end.
            Rect lowerRangeFadeRect = new Rect(lowerRangeLineStartPoint, new Point(amplitudeAxis.End, levelAxis.IsForward ? levelAxis.Start : levelAxis.End));
            // Rect is a struct, so Transform changes this local copy in place, turning data
            // coordinates into screen pixels before drawing.
            lowerRangeFadeRect.Transform(transformLevelGroup.Value);
            drawingContext.DrawRectangle(fadeLevelRange, null, lowerRangeFadeRect);
            // Bands are always drawn, clipped by the axes rectangle, but a line and label only
            // appear when the value lies within the axis.
            if (levelAxis.IsInRange(lowerRangeValue, 0))
            {
                drawingContext.DrawLine(lineLevelRange, transformLevelGroup.Transform(lowerRangeLineStartPoint), transformLevelGroup.Transform(lowerRangeLineEndPoint));
                if (IsRangePercentLabelShown)
                {
                    var rangePercentFormattedText = new FormattedText("0%", cultureInfo, flowDirection, typeface, displayedSize, lineLevelRange.Brush)
                    {
                        TextAlignment = TextAlignment.Right
                    };
                    var point = new Point(ChartControl.AxesRect.X, transformLevelGroup.Transform(lowerRangeLineStartPoint).Y);
                    if (point.Y <= ChartControl.AxesRect.Bottom && point.Y >= ChartControl.AxesRect.Top)
                    {
                        // The label sits left of AxesRect, outside the clip. The clip is popped
                        // for the text and pushed again, so the final Pop still balances the first
                        // PushClip.
                        drawingContext.Pop();
                        // With right alignment the origin is the text's right end. Subtracting (2,
                        // height/2) puts the text 2 px left of the axes edge, vertically centred
                        // on the line.
                        drawingContext.DrawText(rangePercentFormattedText, Point.Subtract(point, new Vector(2, rangePercentFormattedText.Height / 2)));
                        drawingContext.PushClip(new RectangleGeometry(ChartControl.AxesRect));
                    }
                }
            }

            double upperRangeValue = Data.UpperRangeValue;
            Rect upperRangeFadeRect = new Rect(new Point(amplitudeAxis.Start, levelAxis.IsForward ? levelAxis.End : levelAxis.Start), new Point(amplitudeAxis.End, upperRangeValue));
            upperRangeFadeRect.Transform(transformLevelGroup.Value);
            drawingContext.DrawRectangle(fadeLevelRange, null, upperRangeFadeRect);
            if (levelAxis.IsInRange(upperRangeValue, 0))
            {
                drawingContext.DrawLine(lineLevelRange, transformLevelGroup.Transform(new Point(amplitudeAxis.Start, upperRangeValue)), transformLevelGroup.Transform(new Point(amplitudeAxis.Start + amplitudeAxis.Range, upperRangeValue)));
                if (IsRangePercentLabelShown)
                {
                    var rangePercentFormattedText = new FormattedText("100%", cultureInfo, flowDirection, typeface, displayedSize, lineLevelRange.Brush)
                    {
                        TextAlignment = TextAlignment.Right
                    };
                    var point = new Point(ChartControl.AxesRect.X, transformLevelGroup.Transform(new Point(amplitudeAxis.Start, upperRangeValue)).Y);
                    if (point.Y <= ChartControl.AxesRect.Bottom && point.Y >= ChartControl.AxesRect.Top)
                    {
                        drawingContext.Pop();
                        drawingContext.DrawText(rangePercentFormattedText, Point.Subtract(point, new Vector(2, rangePercentFormattedText.Height / 2)));
                        drawingContext.PushClip(new RectangleGeometry(ChartControl.AxesRect));
                    }

                }
            }

            drawingContext.Pop();
            drawingContext.Close();

            var levelRangeVisual = new VisualHost(drawingVisual) { IsHitTestVisible = false };
            canvas.Children.Add(levelRangeVisual);
        }

        /// <summary>
        /// Outlines each peak that cannot be suppressed with a band running from beyond the left
        /// edge to 15 px past the peak, minus the threshold geometry. The drawing context is opened
        /// lazily on the first such peak.
        /// </summary>
        private void RenderSuppressedPeaks(Canvas canvas)
        {
            VisualAxis amplitudeAxis = null;
            TransformGroup transformGroup = null;
            DrawingVisual drawingVisual = null;
            DrawingContext drawingContext = null;
            Pen pen = null;
            if (Peaks.Values != null)
                foreach (Peak peak in Peaks.Values)
                {
                    // Comparing to false skips both null peaks (null result) and peaks that can be
                    // suppressed (true).
                    if (peak?.CheckIfCanBeSuppressed(Peaks.PeakCategories) == false)
                    {
                        if (transformGroup == null || drawingContext == null)
                        {
                            amplitudeAxis = ChartControl.GetAxisByKey("Amplitude");
                            transformGroup = ChartControl.GetAxesTransform("Amplitude", "Distance");
                            // This return happens before any context is opened, so nothing is left
                            // unclosed. After the first successful setup, the branch is not
                            // entered again.
                            if (transformGroup == null || amplitudeAxis == null) return;
                            drawingVisual = new DrawingVisual();
                            drawingContext = drawingVisual.RenderOpen();
                            drawingContext.PushClip(new RectangleGeometry(ChartControl.AxesRect));
                            pen = (Pen)FindResource("SuppressedPeakAreaPen");
                        }

                        var point = transformGroup.Transform(new Point(peak.Position.Amplitude, peak.Position.Distance));
                        // The band is 30 px tall around the peak. Its left edge is a full axes
                        // width beyond AxesRect.Left, so the clip cuts it at the plot edge. For a
                        // peak at (300, 120) it spans Y 105–135 and ends at X 315.
                        RectangleGeometry rectangle = new RectangleGeometry(new Rect(new Point(ChartControl.AxesRect.Left - ChartControl.AxesRect.Width, point.Y - 15), new Point(point.X + 15, point.Y + 15)));
                        // Excluding Atc.FinalGeometry cuts away the part of the band covered by
                        // the threshold curve, leaving only the outline outside it.
                        Geometry geometry = new CombinedGeometry(GeometryCombineMode.Exclude, rectangle, Atc.FinalGeometry);
                        drawingContext.DrawGeometry(null, pen, geometry);
                    }
                }

            if (drawingContext != null)
            {
                drawingContext.Pop();
                drawingContext.Close();

                var suppressedPeaksVisual = new VisualHost(drawingVisual) { IsHitTestVisible = false };
                canvas.Children.Add(suppressedPeaksVisual);
            }
        }

        /// <summary>
        /// Rebuilds the whole overlay from scratch. Child order is drawing order: product fill,
        /// range bands, threshold curve, false echoes, peaks, then suppressed-peak outlines on top.
        /// The transmitter picture goes on HeaderCanvas.
        /// </summary>
        private void InvalidateCanvasOverChart()
        {
            // Clearing removes LevelControl too. That is why RenderLevelAndProduct can add it
            // again on each call without the parent check firing for this canvas.
            CanvasOverChart.Children.RemoveRange(0, CanvasOverChart.Children.Count);
            RenderLevelAndProduct(CanvasOverChart);
            RenderLevelRange(CanvasOverChart);
            CanvasOverChart.Children.Add(Atc.Render());
            CanvasOverChart.Children.Add(FalseEchoes.Render());
            CanvasOverChart.Children.Add(Peaks.Render());
            RenderSuppressedPeaks(CanvasOverChart);
            RenderTransmitter();
        }

        #endregion

        #region Tooltip / Popups
        /// <summary>
        /// Stops the timer and detaches OnTimerTick under a lock on the timer object. KickTooltip
        /// takes the same lock.
        /// </summary>
        private void StopTooltipTimer()
        {
            lock (tooltipTimer)
            {
                tooltipTimer.Stop();
                tooltipTimer.Tick -= OnTimerTick;
            }
        }

        /// <summary>
        /// Recomputes the cursor-position texts and restarts the show-delay timer. This is skipped
        /// when no cursor popup is set or when the move is too small.
        /// </summary>
        private void KickTooltip(Point point)
        {
            if (CursorPositionPopup == null) return;

            // Both coordinates must change by more than 1 px. A move from (100,100) to (105,100)
            // has a Y change of 0, so it is ignored and previousTooltipPos is not updated.
            if (Math.Abs(previousTooltipPos.X - point.X) > 1 && Math.Abs(previousTooltipPos.Y - point.Y) > 1)
            {
                bool newPopupVisible = false;

                bool isPointInsideChart = ChartControl.AxesRect.Contains(point);
                bool isPointInsideAnyPeak = Peaks.GetClickedPeak(point) != null;
                bool isPointInsideAnyAlarmThresholdButton = Atc.GetClickedButton(point) != null;
                bool isPointInsideAnyFalseEchoButton = FalseEchoes.GetClickedButton(point) != null;
                // Each CheckPositionInPopup result is true only for a popup that is currently
                // visible.
                bool isPointCursorPositionPopup = CheckPositionInPopup(FalseEchoPopup, point);
                bool isPointAlarmThresholdPopup = CheckPositionInPopup(AtpAmplitudePopup, point) || CheckPositionInPopup(AtpDistancePopup, point);
                bool isPointPeakPopup = CheckPositionInPopup(PeakPopup, point);

                // The popup may appear only inside the axes rectangle, away from peaks and
                // threshold and false-echo buttons, and outside any visible popup.
                newPopupVisible = isPointInsideChart && !isPointInsideAnyPeak && !isPointInsideAnyAlarmThresholdButton && !isPointInsideAnyFalseEchoButton;
                newPopupVisible = newPopupVisible && !isPointCursorPositionPopup && !isPointAlarmThresholdPopup && !isPointPeakPopup;

                // Hidden on every qualifying move. It reappears only when the timer fires after
                // the mouse rests for 500 ms.
                CursorPositionPopup.Visibility = Visibility.Hidden;
                if (newPopupVisible)
                {
                    TransformGroup distanceScaleTransform = ChartControl.GetAxesTransform("Amplitude", "Distance");
                    TransformGroup levelScaleTransform = ChartControl.GetAxesTransform("Amplitude", "Level");
                    // The inverse axis transforms map the screen point back to data. X is the
                    // amplitude, and Y is a distance or a level depending on the transform.
                    Point distanceGraphPoint = distanceScaleTransform.Inverse.Transform(point);
                    Point levelGraphPoint = levelScaleTransform.Inverse.Transform(point);

                    // Data's mask and unit are used when present, otherwise DefaultLengthMask and
                    // DefaultLengthUnits. The tab separates value from unit.
                    PositionLevel = levelGraphPoint.Y.ToString(String.IsNullOrWhiteSpace(Data?.DistanceUnitDisplayMask) ? DefaultLengthMask : Data?.DistanceUnitDisplayMask) + "\t"
                            + (String.IsNullOrWhiteSpace(Data?.DistanceUnit) ? DefaultLengthUnits : Data?.DistanceUnit);
                    PositionDistance = distanceGraphPoint.Y.ToString(String.IsNullOrWhiteSpace(Data?.DistanceUnitDisplayMask) ? DefaultLengthMask : Data?.DistanceUnitDisplayMask) + "\t"
                        + (String.IsNullOrWhiteSpace(Data?.DistanceUnit) ? DefaultLengthUnits : Data?.DistanceUnit);
                    // Amplitude is shown without decimals and falls back to the unit text "mA"
                    // when Data has none.
                    PositionAmplitude = distanceGraphPoint.X.ToString("F0") + "\t"
                        + (String.IsNullOrWhiteSpace(Data?.AmplitudeUnit) ? "mA" : Data?.AmplitudeUnit);

                    Canvas.SetLeft(CursorPositionPopup, point.X + 10);
                    // Offset 10 px from the cursor, with Top capped so the popup's bottom stays
                    // inside the control.
                    Canvas.SetTop(CursorPositionPopup, Math.Min(point.Y + 10, ActualHeight - CursorPositionPopup.ActualHeight));
                }
                previousTooltipPos = point;

                lock (tooltipTimer)
                {
                    if (tooltipTimer.IsEnabled)
                        tooltipTimer.Stop();
                    // The timer is started only when the popup may show. Otherwise it stays
                    // stopped and the popup stays hidden.
                    if (newPopupVisible)
                    {
                        tooltipTimer.Tick += OnTimerTick;
                        tooltipTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Hit-tests a point, in this control's coordinates, against a popup's Canvas.Left/Top and
        /// its actual size. A null or invisible popup never counts as hit.
        /// </summary>
        private bool CheckPositionInPopup(FrameworkElement popup, Point point)
        {
            bool inside = false;

            if (popup != null && popup.IsVisible)
            {
                var popupRect = new Rect(Canvas.GetLeft(popup), Canvas.GetTop(popup), popup.ActualWidth, popup.ActualHeight);
                inside = popupRect.Contains(point);
            }
            return inside;
        }
        #endregion

        #region Datasources

        /// <summary>
        /// Replaces all chart curves. Each curve gets its own pen clone whose brush opacity fades
        /// with its position in the list.
        /// </summary>
        private void UpdateCurves(List<List<EchoCurvePoint>> curves)
        {
            ChartControl.ClearCurves();
            if (curves != null)
            {
                var pen = (Pen)FindResource("EchoCurvePen");
                for (int i = 0; i < curves.Count; i++)
                {
                    // Freezable.Clone gives an independent, modifiable brush, so changing opacity
                    // does not touch the shared "EchoCurvePen" resource.
                    var penClone = pen.Clone();
                    // The opacity factor is 1 − 0.8·i/n. For four curves that gives 1, 0.8, 0.6
                    // and 0.4, so the first curve is drawn strongest.
                    penClone.Brush.Opacity *= 1.0 - 0.8 * ((double)i / (double)curves.Count);
                    // Points are mapped as X = amplitude and Y = distance, matching the axis pair
                    // the curve is registered on.
                    var curve = new Curve(curves[i].ConvertAll(x => new Point(x.Amplitude, x.Distance)), "Amplitude", "Distance", penClone);
                    ChartControl.AddCurve(curve);
                }
            }
        }

        /// <summary>
        /// Recomputes axis labels and ranges from Data. The distance range comes from the explicit
        /// scale, else from reference geometry, else from the first curve. Level mirrors distance,
        /// and the amplitude top fits the curves, thresholds and peaks.
        /// </summary>
        private void UpdateChart()
        {
            var data = Data;

            var distAxis = ChartControl.GetAxisByKey("Distance");
            var levelAxis = ChartControl.GetAxisByKey("Level");
            var amplitudeAxis = ChartControl.GetAxisByKey("Amplitude");
            // Labels are copied from Data even when it is null, which sets them to null. Only the
            // localization callback applies fallbacks.
            if (distAxis != null) distAxis.Label = data?.DistanceUnit;
            if (levelAxis != null) levelAxis.Label = data?.DistanceUnit;
            if (amplitudeAxis != null) amplitudeAxis.Label = data?.AmplitudeUnit;
            if (data != null)
            {
                if (distAxis != null)
                {
                    var distanceStart = 0.0;
                    var distanceEnd = 0.0;
                    // Distance and Level visibility are opposite, so exactly one vertical scale is
                    // shown, chosen by IsPvDistance.
                    distAxis.IsVisible = data.IsPvDistance;
                    if (!Double.IsNaN(DistanceScaleStart) && !Double.IsNaN(DistanceScaleEnd))
                    {
                        // Ordered by axis direction. With start 10 and end 2 on a forward axis,
                        // UpdateAxis(2, 10) is called; on a reversed axis, (10, 2).
                        distanceStart = distAxis.IsForward ? Math.Min(DistanceScaleStart, DistanceScaleEnd) : Math.Max(DistanceScaleStart, DistanceScaleEnd);
                        distanceEnd = distAxis.IsForward ? Math.Max(DistanceScaleStart, DistanceScaleEnd) : Math.Min(DistanceScaleStart, DistanceScaleEnd);
                        distAxis.UpdateAxis(distanceStart, distanceEnd);
                    }
                    else if (!Double.IsNaN(data.ReferenceHeight) &&
                        !Double.IsNaN(data.ReferenceOffset) && !Double.IsNaN(data.BottomOffset))
                    {
                        // The margin is 0.3 in the device length unit, converted into the
                        // presentation unit.
                        var margin = data.UnitConverter.ConvertValueToPresentationUnit(0.3,
                            data.DeviceLengthUnit,
                            data.PresentationLengthUnit);

                        // With offset 0.5, height 20, bottom 1 and margin 0.3, the distance axis
                        // spans 0.2–21.3 when extended and 0.5–21.3 otherwise.
                        distanceStart = ShowExtendedEchoCurve ?
                            data.ReferenceOffset - margin :
                            data.ReferenceOffset;
                        distanceEnd = data.ReferenceHeight + data.BottomOffset + margin;

                        distAxis.UpdateAxis(distAxis.IsForward ? distanceStart : distanceEnd,
                            distAxis.IsForward ? distanceEnd : distanceStart);
                    }
                    else if (data.Curves != null && data.Curves.Count > 0 && data.Curves[0].Count > 1)
                    {
                        // Uses the first and last point of the first curve only, which requires at
                        // least two points. The points are taken in either order.
                        distanceStart = Math.Min(data.Curves[0][0].Distance, data.Curves[0][data.Curves[0].Count - 1].Distance);
                        distanceEnd = Math.Max(data.Curves[0][0].Distance, data.Curves[0][data.Curves[0].Count - 1].Distance);
                        distAxis.UpdateAxis(distAxis.IsForward ? distanceStart : distanceEnd,
                            distAxis.IsForward ? distanceEnd : distanceStart);
                    }
                }

                if (levelAxis != null)
                {
                    levelAxis.IsVisible = !data.IsPvDistance;
                    if (distAxis != null)
                    {
                        // Level is ReferenceHeight minus distance. With height 20 and distance
                        // 0.5–21.3, a forward level axis gets 19.5 down to −1.3.
                        if (levelAxis.IsForward)
                            levelAxis.UpdateAxis(data.ReferenceHeight - distAxis.Start, data.ReferenceHeight - distAxis.End);
                        else
                            levelAxis.UpdateAxis(data.ReferenceHeight - distAxis.End, data.ReferenceHeight - distAxis.Start);
                    }
                    else
                    {
                        levelAxis.UpdateAxis(0, data.ReferenceHeight);
                    }
                }

                if (amplitudeAxis != null)
                {
                    // The amplitude top starts at 150. Curve points inside the distance axis raise
                    // it to 1.1× their amplitude, and threshold points and in-range peaks to 1.5×.
                    // Peaks 400 and curve max 500 give max(150, 550, 600) = 600.
                    var amplitudeScale = 150.0;
                    if (data.Curves != null)
                        foreach (var curve in data.Curves)
                        {
                            for (int i = 0; i < curve.Count; i++)
                            {
                                if (distAxis.IsInRange(curve[i].Distance))
                                    amplitudeScale = Math.Max(amplitudeScale, curve[i].Amplitude * 1.1);
                            }
                        }
                    if (Atc.CurrentPoints != null && Atc.CurrentPoints.Count > 0)
                    {
                        var maxAmplitude = Atc.CurrentPoints.Max(x => x.Amplitude);
                        amplitudeScale = Math.Max(amplitudeScale, maxAmplitude * 1.5);
                    }
                    if (Peaks != null && Peaks.Values != null && Peaks.Values.Count > 0)
                    {
                        // Out-of-range peaks yield Double.MinValue, so they can never win the
                        // maximum.
                        var maxAmplitude = Peaks.Values.Max(x => distAxis.IsInRange(x.Position.Distance) ? x.Position.Amplitude : Double.MinValue);
                        amplitudeScale = Math.Max(amplitudeScale, maxAmplitude * 1.5);
                    }

                    // A NaN or zero result falls back to 1200.
                    if (Double.IsNaN(amplitudeScale) || amplitudeScale == 0) amplitudeScale = 1200.0;
                    // The origin is 5% of the top below zero. For a top of 600 the axis is
                    // −30..600.
                    var orgin = -(amplitudeScale * 0.05);
                    // The axis is updated unless grow mode is on and the current range already
                    // exceeds the new span of 630, the example's 600 − (−30).
                    if (!ScaleGrowMode || !(amplitudeAxis.Range > Math.Abs(amplitudeScale - orgin)))
                        amplitudeAxis.UpdateAxis(orgin, amplitudeScale);
                }
            }
        }
        #endregion


        #region Commands

        /// <summary>
        /// Splits the clicked threshold segment, provided the point count is still below the first
        /// threshold's MaxPointsCount. Popups are hidden first because point indices shift.
        /// </summary>
        private void SplitThresholdCommandExecute(string param)
        {
            if (ClickedAtpButton != null)
            {
                var pointId = (int)ClickedAtpButton.RelatedPointIndex;
                SetPopupVisible(null);
                if (pointId >= 0 && Atc.CurrentPoints.Count < ((Threshold5408)Data.Thresholds[0]).MaxPointsCount)
                {
                    Atc.SplitAtc(pointId);
                    InvalidateCanvasOverChart();
                }
            }
        }

        /// <summary>
        /// Requires a clicked button, data and room for another point. The command's executability
        /// is read from here.
        /// </summary>
        private bool SplitThresholdCommandCanExecute(object param)
        {
            return ClickedAtpButton != null &&
                Atc.CurrentPoints != null &&
                Data != null &&
                Atc.CurrentPoints.Count < ((Threshold5408)Data.Thresholds[0]).MaxPointsCount;
        }

        /// <summary>
        /// Merges the clicked point with the following one. The last point (index Count−1) has no
        /// successor and is refused.
        /// </summary>
        private void MergeThresholdCommandExecute(string param)
        {
            if (ClickedAtpButton != null)
            {
                var pointId = (int)ClickedAtpButton.RelatedPointIndex;
                SetPopupVisible(null);
                if (pointId >= 0 && Atc.CurrentPoints != null && pointId < Atc.CurrentPoints.Count - 1)
                {
                    Atc.MergeAtc(pointId);
                    InvalidateCanvasOverChart();
                }
            }
        }

        /// <summary>
        /// Mirrors the execute check, except for the pointId ≥ 0 test.
        /// </summary>
        private bool MergeThresholdCommandCanExecute(object param)
        {
            if (ClickedAtpButton != null)
            {
                var pointId = (int)ClickedAtpButton.RelatedPointIndex;
                return Atc.CurrentPoints != null && pointId < Atc.CurrentPoints.Count - 1;
            }
            return false;
        }

        #endregion

        #region Callbacks and overriden methods

        /// <summary>
        /// The value is copied only when it differs, so ChartControl's margin is not reassigned
        /// with an equal value.
        /// </summary>
        protected static void OnAxesMarginPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var control = (EchoCurveChart)dependencyObject;
            var newValue = (Thickness)e.NewValue;
            if (control.ChartControl.AxesMargin != newValue)
                control.ChartControl.AxesMargin = newValue;
        }

        /// <summary>
        /// Only removes the replaced picture from HeaderCanvas. The new one is placed by the next
        /// RenderTransmitter.
        /// </summary>
        protected static void OnTransmitterPictureChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var control = (EchoCurveChart)dependencyObject;
            if (e.OldValue != null && e.OldValue != DependencyProperty.UnsetValue)
            {
                var item = (UIElement)e.OldValue;
                if (control.HeaderCanvas.Children.Contains(item))
                    control.HeaderCanvas.Children.Remove(item);
            }
        }

        /// <summary>
        /// Pushes a new Data into the helpers and redraws. Popups stay open only when both old and
        /// new are non-null and share the same Id, so refreshes of the same curve keep an edit
        /// open.
        /// </summary>
        protected static void OnDataPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var control = (EchoCurveChart)dependencyObject;
            var newValue = (EchoCurveDescription)e.NewValue;
            var oldValue = (EchoCurveDescription)e.OldValue;
            if (oldValue == null || newValue == null || oldValue.Id != newValue.Id)
            {
                control.SetPopupVisible(null);
            }
            if (control.Atc != null)
            {
                if (newValue != null)
                {
                    // Only the first Threshold5408 in the list is used. If none is present, Atc
                    // keeps its previous ThresholdData. It is cleared only when Data itself is
                    // null.
                    foreach (var threshold in newValue.Thresholds)
                    {
                        var thr5408 = threshold as Threshold5408;
                        if (thr5408 != null)
                        {
                            control.Atc.ThresholdData = thr5408;
                            control.Atc.ReferenceOffset = newValue.ReferenceOffset;
                            break;
                        }
                    }
                }
                else
                {
                    control.Atc.ThresholdData = null;
                }
            }
            if (control.Peaks != null)
            {
                // Peaks are copied into new Peak objects. A null Data leaves Values null, which
                // RenderSuppressedPeaks and UpdateChart both check for.
                control.Peaks.Values = newValue?.Peaks.ConvertAll(x => new Peak(x.Position, x.Classification, x.IsAboveSurface));
            }
            if (control.FalseEchoes != null)
            {
                control.FalseEchoes.Echoes = newValue?.FalseEchoes.ConvertAll(x => x.Distance);
            }
            // Axes are updated before curves and overlay, because both are drawn through the axis
            // transforms.
            control.UpdateChart();
            control.UpdateCurves(newValue?.Curves);
            control.ChartControl.InvalidateVisual();
            control.InvalidateCanvasOverChart();
        }

        protected static void OnLevelControlPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var control = (EchoCurveChart)dependencyObject;
            control.InvalidateCanvasOverChart();
        }

        /// <summary>
        /// Swaps popup elements in PopupsCanvas. A new popup starts Hidden, and SetPopupVisible or
        /// the tooltip timer reveals it later.
        /// </summary>
        protected static void OnAnyPopupPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var control = (EchoCurveChart)dependencyObject;
            var oldValue = e.OldValue;
            if (oldValue != null && oldValue != DependencyProperty.UnsetValue)
            {
                var popup = (FrameworkElement)oldValue;
                control.PopupsCanvas.Children.Remove(popup);
            }
            var newValue = e.NewValue;
            if (newValue != null && newValue != DependencyProperty.UnsetValue)
            {
                var popup = (FrameworkElement)newValue;
                control.PopupsCanvas.Children.Add(popup);
                popup.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Only the axes are recomputed here; the overlay follows on the next chart update or
        /// render.
        /// </summary>
        protected static void OnShowExtendedEchoCurvePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var echoCurveChart = (EchoCurveChart)dependencyObject;
            echoCurveChart.UpdateChart();
        }

        /// <summary>
        /// Re-reads localized strings, skipped until the control is initialized. Unlike
        /// UpdateChart, labels fall back to DefaultLengthUnits and the "STR_mV" string when Data
        /// lacks units.
        /// </summary>
        protected static void OnIsLocalizationTriggeredPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var control = source as EchoCurveChart;
            if (control != null && control.IsInitialized)
            {
                control.Peaks.Translate();
                control.ResetZoomButtonLabel = ResourceManager.FindString("STR_ResetZoom");
                var distanceAxis = control.ChartControl.GetAxisByKey("Distance");
                var levelAxis = control.ChartControl.GetAxisByKey("Level");
                var amplitudeAxis = control.ChartControl.GetAxisByKey("Amplitude");
                if (distanceAxis != null) distanceAxis.Label = String.IsNullOrWhiteSpace(control.Data?.DistanceUnit) ? control.DefaultLengthUnits : control.Data?.DistanceUnit;
                if (levelAxis != null) levelAxis.Label = String.IsNullOrWhiteSpace(control.Data?.DistanceUnit) ? control.DefaultLengthUnits : control.Data?.DistanceUnit;
                if (amplitudeAxis != null) amplitudeAxis.Label = String.IsNullOrWhiteSpace(control.Data?.AmplitudeUnit) ? ResourceManager.FindString("STR_mV") : control.Data?.AmplitudeUnit;
                control.ChartControl.InvalidateVisual();
                control.InvalidateCanvasOverChart();
            }
        }

        /// <summary>
        /// Every render rebuilds the overlay, so the AffectsRender properties above and
        /// OnSizeChanged reach the overlay through here.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            InvalidateCanvasOverChart();
        }

        /// <summary>
        /// Leaving the control stops any pending tooltip and hides every popup (Hidden, not
        /// Collapsed).
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            StopTooltipTimer();
            HidePopup(CursorPositionPopup);
            HidePopup(PeakPopup);
            HidePopup(AtpAmplitudePopup);
            HidePopup(AtpDistancePopup);
            HidePopup(FalseEchoPopup);
        }

        /// <summary>
        /// Runs the tooltip logic, redraws the overlay only when the "near axes" state flips (axes
        /// inflated by 15×15), and then lets a threshold drag consume the event.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            var isMouseOverChart = ChartControl.IsMouseInsideInflatedAxes(new Size(15, 15));
            var currentPosition = e.GetPosition(this);
            KickTooltip(currentPosition);
            if (IsMouseOverChart != isMouseOverChart)
            {
                InvalidateCanvasOverChart();
                IsMouseOverChart = isMouseOverChart;
            }
            if (!isMouseOverChart && CursorPositionPopup != null)
            {
                CursorPositionPopup.Visibility = Visibility.Hidden;
            }
            if (!e.Handled)
            {
                // AtpMouseMove returns true only while a threshold point is being dragged. The
                // overlay is then redrawn so the curve follows the cursor.
                e.Handled = AtpMouseMove(e);
                if (e.Handled)
                {
                    InvalidateCanvasOverChart();
                }
            }
        }

        /// <summary>
        /// Resolves a click in priority order: a visible popup swallows it, then peaks, threshold
        /// buttons and false echoes. Otherwise all popups close and the event goes on to
        /// ChartControl.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            var currentPosition = e.GetPosition(this);

            bool mouseOverPopup = CheckPositionInPopup(FalseEchoPopup, currentPosition) ||
                CheckPositionInPopup(AtpAmplitudePopup, currentPosition) ||
                CheckPositionInPopup(AtpDistancePopup, currentPosition) ||
                CheckPositionInPopup(PeakPopup, currentPosition);
            if (mouseOverPopup)
            {
                e.Handled = true;
                return;
            }

            // Cleared before hit testing, so a drag or split/merge only works from a fresh button
            // click.
            ClickedAtpButton = null;

            if (PeakPopup != null)
            {
                var clickedPeak = Peaks.GetClickedPeak(currentPosition);
                if (clickedPeak != null)
                {
                    var distanceLevel = ChartControl.ConvertValueFromOneAxisToAnother(clickedPeak.Position.Distance, "Distance", "Level");
                    // The popup shows the raw distance in distance mode and the converted level
                    // otherwise.
                    var currentPosDistance = Data.IsPvDistance ? clickedPeak.Position.Distance : distanceLevel;

                    // Peak popup Tag order: label, formatted position, amplitude as uint (fraction
                    // dropped), formatted amplitude, level value, raw distance, can-suppress flag,
                    // can-set-as-surface flag.
                    PeakPopup.Tag = new List<object>
                    {
                        Data.IsPvDistance ? (string)FindResource("STR_Distance") : (string)FindResource("STR_Level"),
                        currentPosDistance.ToString(String.IsNullOrWhiteSpace(Data?.DistanceUnitDisplayMask) ? "F3" : Data?.DistanceUnitDisplayMask) + " " + (String.IsNullOrWhiteSpace(Data?.DistanceUnit) ? String.Empty : Data?.DistanceUnit),
                        (uint)clickedPeak.Position.Amplitude,
                        clickedPeak.Position.Amplitude.ToString("F0") + " " + (String.IsNullOrWhiteSpace(Data?.AmplitudeUnit) ? String.Empty : Data?.AmplitudeUnit),
                        distanceLevel,
                        clickedPeak.Position.Distance,
                        clickedPeak.CheckIfCanBeSuppressed(Peaks.PeakCategories),
                        clickedPeak.CheckIfCanBeSetAsSurface(Peaks.PeakCategories)
                    };
                    SetPopupVisible(PeakPopup);
                    // A popup that has never been laid out has no usable size. Measure and Arrange
                    // give it one before its position is computed from ActualWidth and
                    // ActualHeight.
                    if (PeakPopup.ActualHeight < 5)
                    {
                        PeakPopup.Measure(RenderSize);
                        PeakPopup.Arrange(new Rect(RenderSize));
                    }
                    var left = currentPosition.X;
                    // When the popup does not fit to the right it flips left. For width 800, click
                    // X 700 and popup width 200, left becomes 465 before the peak-size shift.
                    if (ActualWidth - left < PeakPopup.ActualWidth)
                    {
                        left = left - PeakPopup.ActualWidth - 35.0;
                    }
                    Canvas.SetLeft(PeakPopup, left + clickedPeak.GetRenderedSize() / 2.0 + 5.0);
                    // Top is clamped between 0 and the axes bottom minus the popup height.
                    var top = Math.Min(Math.Max(currentPosition.Y + clickedPeak.GetRenderedSize() / 2.0 - PeakPopup.ActualHeight, 0), ChartControl.AxesRect.Bottom - PeakPopup.ActualHeight);
                    Canvas.SetTop(PeakPopup, top);
                    e.Handled = true;
                    return;
                }
            }
            if (AtpAmplitudePopup != null && AtpDistancePopup != null)
            {
                ClickedAtpButton = Atc.GetClickedButton(currentPosition);
                if (ClickedAtpButton != null)
                {
                    // The button type picks the amplitude or the distance popup.
                    var popup = ClickedAtpButton.Type == AmplitudeThresholdButtonType.Amplitude ? AtpAmplitudePopup : AtpDistancePopup;
                    if (popup != null)
                    {
                        popup.Visibility = Visibility.Hidden;
                        Canvas.SetLeft(popup, Math.Min(ClickedAtpButton.Bounds.Right + 5.0, ActualWidth - popup.ActualWidth));
                        Canvas.SetTop(popup, Math.Max(currentPosition.Y - popup.ActualHeight, 0));
                        var point = Atc.CurrentPoints[(int)ClickedAtpButton.RelatedPointIndex];
                        var distanceLevel = ChartControl.ConvertValueFromOneAxisToAnother(point.Distance, "Distance", "Level");
                        var currentPosDistance = Data.IsPvDistance ? point.Distance : distanceLevel;

                        // Threshold popup Tag order: point index (boxed uint), point, scale label,
                        // displayed distance. SetAtpFrom*Popup read index 0, and AtpMouseMove
                        // rewrites indices 1 and 3.
                        popup.Tag = new List<object>
                        {
                            ClickedAtpButton.RelatedPointIndex,
                            point,
                            Data.IsPvDistance ? (string)FindResource("STR_Distance") : (string)FindResource("STR_Level"),
                            currentPosDistance
                        };
                        SetPopupVisible(popup);
                        e.Handled = true;
                        return;
                    }
                }
            }
            if (FalseEchoPopup != null)
            {
                var clickedFalseEcho = FalseEchoes.GetClickedButton(currentPosition);
                if (clickedFalseEcho != null)
                {
                    SetPopupVisible(FalseEchoPopup);
                    Canvas.SetLeft(FalseEchoPopup, Math.Min(clickedFalseEcho.Bounds.Right + 5.0, ActualWidth - FalseEchoPopup.ActualWidth));
                    Canvas.SetTop(FalseEchoPopup, Math.Max(currentPosition.Y - FalseEchoPopup.ActualHeight, 0));
                    var distanceLevel = ChartControl.ConvertValueFromOneAxisToAnother(clickedFalseEcho.Distance, "Distance", "Level");
                    var currentPosDistance = Data.IsPvDistance ? clickedFalseEcho.Distance : distanceLevel;

                    // False-echo popup Tag order: scale label, formatted position, level value,
                    // raw distance.
                    FalseEchoPopup.Tag = new List<object> {
                        Data.IsPvDistance ? (string) FindResource("STR_Distance") : (string) FindResource("STR_Level"),
                        currentPosDistance.ToString(String.IsNullOrWhiteSpace(Data?.DistanceUnitDisplayMask) ? "F3" : Data?.DistanceUnitDisplayMask) + " " + (String.IsNullOrWhiteSpace(Data?.DistanceUnit) ? String.Empty : Data?.DistanceUnit),
                        distanceLevel,
                        clickedFalseEcho.Distance
                    };
                    e.Handled = true;
                    return;
                }
            }
            // An empty click hides all popups. An unhandled event is then re-raised on
            // ChartControl.
            SetPopupVisible(null);
            if (!e.Handled)
            {
                ChartControl.RaiseEvent(e);
            }
        }

        /// <summary>
        /// Redraws the overlay when the button is released, for example after a threshold drag.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            InvalidateCanvasOverChart();
        }

        #endregion

        #region Private callbacks and methods

        /// <summary>
        /// Hidden, not Collapsed, so the popup's layout size stays available for placement.
        /// </summary>
        private static void HidePopup(UIElement popup)
        {
            if (popup != null)
                popup.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// InvalidateVisual leads to OnRender, which rebuilds the overlay for the new size.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Makes the given popup the only visible one among the peak, threshold and false-echo
        /// popups; null hides them all. A popup outside those four is left Hidden by the first
        /// step.
        /// </summary>
        private void SetPopupVisible(FrameworkElement popup)
        {
            if (popup != null)
                popup.Visibility = Visibility.Hidden;
            if (PeakPopup != null)
                PeakPopup.Visibility = popup == PeakPopup ? Visibility.Visible : Visibility.Collapsed;
            if (AtpAmplitudePopup != null)
                AtpAmplitudePopup.Visibility = popup == AtpAmplitudePopup ? Visibility.Visible : Visibility.Collapsed;
            if (AtpDistancePopup != null)
                AtpDistancePopup.Visibility = popup == AtpDistancePopup ? Visibility.Visible : Visibility.Collapsed;
            if (FalseEchoPopup != null)
                FalseEchoPopup.Visibility = popup == FalseEchoPopup ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Drags the clicked threshold point while the left button is held, keeps its open popup
        /// next to it, and reports whether the move was consumed.
        /// </summary>
        private bool AtpMouseMove(MouseEventArgs e)
        {
            if (OfflineMode) return false;

            bool handled = false;
            if (e.LeftButton == MouseButtonState.Pressed && ClickedAtpButton != null)
            {
                Point cursorPos = e.GetPosition(this);
                // Moves over an open threshold popup are not treated as drags, so the popup's own
                // controls stay usable.
                if (CheckPositionInPopup(AtpDistancePopup, cursorPos) || CheckPositionInPopup(AtpAmplitudePopup, cursorPos)) return false;

                var transformGroup = ChartControl.GetAxesTransform("Amplitude", "Distance");
                // A stale index, for example after a reset shrank the list, ends the drag instead
                // of indexing out of range.
                if (transformGroup == null || Atc.CurrentPoints == null || Atc.CurrentPoints.Count <= ClickedAtpButton.RelatedPointIndex) return false;
                var transformedPoint = transformGroup.Inverse.Transform(cursorPos);
                // Each button moves one coordinate. The other coordinate is passed as NaN.
                if (ClickedAtpButton.Type == AmplitudeThresholdButtonType.Amplitude)
                    Atc.SetAtp(new EchoCurvePoint(Double.NaN, transformedPoint.X), (int)ClickedAtpButton.RelatedPointIndex);
                else
                    Atc.SetAtp(new EchoCurvePoint(transformedPoint.Y, Double.NaN), (int)ClickedAtpButton.RelatedPointIndex);
                if (AtpAmplitudePopup != null && AtpDistancePopup != null)
                {
                    var popup = ClickedAtpButton.Type == AmplitudeThresholdButtonType.Amplitude ? AtpAmplitudePopup : AtpDistancePopup;
                    if (popup != null && popup.Visibility == Visibility.Visible)
                    {
                        var thresholdPoint = Atc.CurrentPoints[(int)ClickedAtpButton.RelatedPointIndex];
                        var point = transformGroup.Transform(new Point(thresholdPoint.Amplitude, thresholdPoint.Distance));
                        // An amplitude button's popup follows the point horizontally at the
                        // button's vertical centre; a distance button's popup stays at the
                        // button's right edge and follows the point vertically.
                        var left = ClickedAtpButton.Type == AmplitudeThresholdButtonType.Amplitude ?
                            point.X + ClickedAtpButton.Bounds.Width / 2 :
                            ClickedAtpButton.Bounds.Right;
                        var top = ClickedAtpButton.Type == AmplitudeThresholdButtonType.Amplitude ?
                            ClickedAtpButton.Bounds.Y + ClickedAtpButton.Bounds.Height / 2 :
                            point.Y;
                        if (popup.Tag != null)
                        {
                            var tags = (List<object>)popup.Tag;
                            // The Tag entries read by the popup are refreshed with the moved point
                            // and its value in the displayed scale.
                            tags[3] = Data.IsPvDistance ? thresholdPoint.Distance : ChartControl.ConvertValueFromOneAxisToAnother(thresholdPoint.Distance, "Distance", "Level");
                            tags[1] = thresholdPoint;
                        }
                        SetPopupVisible(popup);
                        Canvas.SetLeft(popup, Math.Min(left + 5, ActualWidth - popup.ActualWidth));
                        Canvas.SetTop(popup, Math.Max(top - popup.ActualHeight, 0));
                    }
                }

                // Outside zoom the axes are recomputed, so dragging a threshold higher widens the
                // amplitude axis (×1.5 rule).
                if (!ChartControl.IsZoomed)
                {
                    UpdateChart();
                    ChartControl.InvalidateVisual();
                }
                handled = true;
            }
            return handled;
        }

        /// <summary>
        /// Fires once. Detaching the handler stops further ticks, then the cursor popup is shown.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            StopTooltipTimer();
            if (CursorPositionPopup != null)
                CursorPositionPopup.Visibility = Visibility.Visible;
        }


        private void OnResetZoomButtonClick(object sender, RoutedEventArgs e)
        {
            ChartControl.ResetZoom();
        }

        /// <summary>
        /// With no Data yet, resets both vertical axes to the default tank height and labels them
        /// with the default unit, so the empty chart still shows a sensible scale.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (Data == null && !Double.IsNaN(DefaultTankReferenceHeight))
            {
                var distAxis = ChartControl.GetAxisByKey("Distance");
                var levelAxis = ChartControl.GetAxisByKey("Level");
                if (distAxis != null)
                {
                    distAxis.UpdateAxis(DefaultTankReferenceHeight, 0);
                    distAxis.Label = DefaultLengthUnits;
                }
                if (levelAxis != null)
                {
                    levelAxis.UpdateAxis(0, DefaultTankReferenceHeight);
                    levelAxis.Label = DefaultLengthUnits;
                }
                ChartControl.InvalidateVisual();
                InvalidateCanvasOverChart();
            }
        }
        #endregion

        #endregion
    }
}
