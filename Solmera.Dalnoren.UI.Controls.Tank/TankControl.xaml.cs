/*
 * Draws a tank picture and places the controls that belong on it. Dependency property changes feed
 * a TankData instance: sizes and levels go through AnimateTankValue into its animated parameters,
 * shape and type settings are copied over all at once, and the remaining properties only ask for a
 * redraw. Each arrange pass gives tankData the current time, works out from the view preset what
 * is shown, lets TankDrawingData compute the geometry inside a margin sized from those shown
 * elements, and then positions the transmitter, range labels, dimension text boxes, echo buttons
 * and variable controls. OnRender paints that geometry. While loaded, a non-static control checks
 * once per rendered frame and redraws for as long as tankData reports changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    /// <summary>
    /// Tank picture: the tank with its shape, mounting and product, the transmitter on top, the level range
    /// and the controls set on it (device variables, dimension text boxes, echo buttons).
    /// Dimension changes are animated; a static tank (e.g. drawn into a report) shows them at once.
    /// </summary>
    public partial class TankControl
    {
        #region Fields

        /// <summary>
        /// Space between the tank and the controls beside it.
        /// </summary>
        private const double Spacing = 10;

        /// <summary>
        /// Brushes and the pen are static and frozen through Freeze, so every TankControl instance
        /// shares them and none can change them; OutlineBrush is frozen before RangePen uses it.
        /// </summary>
        private static readonly Brush TankBrush = Freeze(new SolidColorBrush(Color.FromRgb(0xF2, 0xF2, 0xF2)));
        private static readonly Brush OutlineBrush = Freeze(new SolidColorBrush(Color.FromRgb(0x60, 0x60, 0x60)));
        private static readonly Brush LiquidBrush = Freeze(new SolidColorBrush(Color.FromArgb(0x90, 0x00, 0xA0, 0xE0)));
        private static readonly Brush SolidBrush = Freeze(new SolidColorBrush(Color.FromArgb(0x90, 0xA0, 0x70, 0x3C)));
        private static readonly Brush RangeDimBrush = Freeze(new SolidColorBrush(Color.FromArgb(0x20, 0x80, 0x80, 0x80)));
        private static readonly Pen RangePen = Freeze(new Pen(OutlineBrush, 1) { DashStyle = DashStyles.Dash });

        /// <summary>
        /// Holds the tank's values and their animations; property callbacks write into it and
        /// ArrangeOverride reads it on each arrange pass.
        /// </summary>
        private readonly TankData tankData = new TankData();
        /// <summary>
        /// Pixel geometry worked out from tankData on each arrange pass; OnRender and every Arrange
        /// method read from it, so it has to be updated first.
        /// </summary>
        private readonly TankDrawingData drawingData = new TankDrawingData();
        /// <summary>
        /// Fixed at construction: a static control sets tank values at once and never hooks the
        /// per-frame rendering event.
        /// </summary>
        private readonly bool isStatic;
        /// <summary>
        /// Guards against subscribing OnRendering twice, since Loaded can be raised more than once,
        /// and lets OnUnloaded unsubscribe only what was actually subscribed.
        /// </summary>
        private bool isRenderingHooked;

        #endregion

        #region ctors

        /// <summary>
        /// Initializes a new instance of the TankControl class that animates its changes.
        /// </summary>
        public TankControl()
            : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TankControl class.
        /// </summary>
        /// <param name="isStatic">True for a tank drawn once (e.g. into a report): no animation, no rendering loop.</param>
        public TankControl(bool isStatic)
        {
            // Stored before InitializeComponent, because property values applied while the markup
            // loads can already reach AnimateTankValue, which reads this flag.
            this.isStatic = isStatic;
            // Creates the named parts (TransmitterBox and the canvases) that every property
            // callback and Arrange method uses.
            this.InitializeComponent();

            // The collection is created once and its handler rebuilds VariablesCanvas on every
            // change, so callers must edit this collection instead of the canvas.
            this.VariableControlsCollection = new ObservableCollection<FrameworkElement>();
            this.VariableControlsCollection.CollectionChanged += this.OnVariableControlsCollectionChanged;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when an echo button is clicked; the sender is the button, named "EchoButton" and the echo's number (from 1).
        /// </summary>
        public event RoutedEventHandler EchoButtonClicked;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Each numeric tank value is registered through RegisterTankValue with its TankDataKeys
        /// entry, so changing the property goes straight to the matching animated parameter in
        /// tankData.
        /// </summary>
        public static readonly DependencyProperty TankWidthProperty = RegisterTankValue("TankWidth", TankDataKeys.Width, 10.0);
        public static readonly DependencyProperty TankHeightProperty = RegisterTankValue("TankHeight", TankDataKeys.Height, 15.0);
        public static readonly DependencyProperty TankReferenceHeightProperty = RegisterTankValue("TankReferenceHeight", TankDataKeys.ReferenceHeight, 16.0);
        public static readonly DependencyProperty TankTopHeightProperty = RegisterTankValue("TankTopHeight", TankDataKeys.TopShapeHeight, 1.0);
        public static readonly DependencyProperty TankBottomHeightProperty = RegisterTankValue("TankBottomHeight", TankDataKeys.BottomShapeHeight, 1.0);
        public static readonly DependencyProperty TankEndWidthProperty = RegisterTankValue("TankEndWidth", TankDataKeys.EndShapeWidth, 3.0);
        public static readonly DependencyProperty TankBottomOffsetProperty = RegisterTankValue("TankBottomOffset", TankDataKeys.BottomOffset, 0.0);
        public static readonly DependencyProperty LevelProperty = RegisterTankValue("Level", TankDataKeys.Level, 0.0);
        public static readonly DependencyProperty Range0Property = RegisterTankValue("Range0", TankDataKeys.Range0, 0.0);
        public static readonly DependencyProperty Range100Property = RegisterTankValue("Range100", TankDataKeys.Range100, 0.0);

        /// <summary>
        /// All the shape and type properties share OnTankTypePropertyChanged, which copies every
        /// one of them into tankData whichever one changed.
        /// </summary>
        public static readonly DependencyProperty TankShapeProperty
            = DependencyProperty.Register("TankShape", typeof(TankShapeType), typeof(TankControl),
            new PropertyMetadata(TankShapeType.VerticalCylinder, OnTankTypePropertyChanged));

        public static readonly DependencyProperty TankTopShapeProperty
            = DependencyProperty.Register("TankTopShape", typeof(TankTopShapeType), typeof(TankControl),
            new PropertyMetadata(TankTopShapeType.Dome, OnTankTypePropertyChanged));

        public static readonly DependencyProperty TankBottomShapeProperty
            = DependencyProperty.Register("TankBottomShape", typeof(TankBottomShapeType), typeof(TankControl),
            new PropertyMetadata(TankBottomShapeType.Flat, OnTankTypePropertyChanged));

        public static readonly DependencyProperty TankEndShapeProperty
            = DependencyProperty.Register("TankEndShape", typeof(TankEndShapeType), typeof(TankControl),
            new PropertyMetadata(TankEndShapeType.Dome, OnTankTypePropertyChanged));

        public static readonly DependencyProperty TankMountingTypeProperty
            = DependencyProperty.Register("TankMountingType", typeof(TankMountingTypeType), typeof(TankControl),
            new PropertyMetadata(TankMountingTypeType.Nozzle, OnTankTypePropertyChanged));

        public static readonly DependencyProperty ProductTypeProperty
            = DependencyProperty.Register("ProductType", typeof(TankProductTypeType), typeof(TankControl),
            new PropertyMetadata(TankProductTypeType.Liquid, OnTankTypePropertyChanged));

        public static readonly DependencyProperty IsRangeInvertedProperty
            = DependencyProperty.Register("IsRangeInverted", typeof(bool), typeof(TankControl),
            new PropertyMetadata(false, OnTankTypePropertyChanged));

        /// <summary>
        /// View properties only invalidate; their effect comes from the next arrange pass
        /// (visibilities, labels, margin) and the next render.
        /// </summary>
        public static readonly DependencyProperty TankViewPresetsProperty
            = DependencyProperty.Register("TankViewPresets", typeof(TankViewPresetsType), typeof(TankControl),
            new PropertyMetadata(TankViewPresetsType.ShowTankWithVariables, OnViewPropertyChanged));

        /// <summary>
        /// Has no change callback: AnimateTankValue reads it when a value changes, so a new
        /// duration applies only to changes that come after it.
        /// </summary>
        public static readonly DependencyProperty TankAnimationDurationProperty
            = DependencyProperty.Register("TankAnimationDuration", typeof(double), typeof(TankControl),
            new PropertyMetadata(1.0));

        public static readonly DependencyProperty IsRangePercentLabelShownProperty
            = DependencyProperty.Register("IsRangePercentLabelShown", typeof(bool), typeof(TankControl),
            new PropertyMetadata(true, OnViewPropertyChanged));

        public static readonly DependencyProperty ConvertRangesEnabledProperty
            = DependencyProperty.Register("ConvertRangesEnabled", typeof(bool), typeof(TankControl),
            new PropertyMetadata(false, OnViewPropertyChanged));

        public static readonly DependencyProperty LengthViewModelProperty
            = DependencyProperty.Register("LengthViewModel", typeof(IParameterViewModel), typeof(TankControl),
            new PropertyMetadata(null, OnViewPropertyChanged));

        /// <summary>
        /// Replacing the list rebuilds the echo buttons, one per entry; editing the existing list
        /// in place does not.
        /// </summary>
        public static readonly DependencyProperty EchoesProperty
            = DependencyProperty.Register("Echoes", typeof(IList<double[]>), typeof(TankControl),
            new PropertyMetadata(null, OnEchoesPropertyChanged));

        /// <summary>
        /// The picture becomes TransmitterBox's child; while it is null, OnRender draws a plain
        /// rectangle instead.
        /// </summary>
        public static readonly DependencyProperty TransmitterPictureProperty
            = DependencyProperty.Register("TransmitterPicture", typeof(FrameworkElement), typeof(TankControl),
            new PropertyMetadata(null, OnTransmitterPicturePropertyChanged));

        /// <summary>
        /// Each dimension text box is registered through RegisterDimensionTextBox, so setting it
        /// moves the element into DimensionsCanvas.
        /// </summary>
        public static readonly DependencyProperty TankReferenceHeightTextBoxProperty = RegisterDimensionTextBox("TankReferenceHeightTextBox");
        public static readonly DependencyProperty TankBottomOffsetTextBoxProperty = RegisterDimensionTextBox("TankBottomOffsetTextBox");
        public static readonly DependencyProperty TankHeightTextBoxProperty = RegisterDimensionTextBox("TankHeightTextBox");
        public static readonly DependencyProperty TankWidthTextBoxProperty = RegisterDimensionTextBox("TankWidthTextBox");
        public static readonly DependencyProperty TankLengthTextBoxProperty = RegisterDimensionTextBox("TankLengthTextBox");
        public static readonly DependencyProperty TankTopHeightTextBoxProperty = RegisterDimensionTextBox("TankTopHeightTextBox");
        public static readonly DependencyProperty TankBottomHeightTextBoxProperty = RegisterDimensionTextBox("TankBottomHeightTextBox");
        public static readonly DependencyProperty TankEndWidthTextBoxProperty = RegisterDimensionTextBox("TankEndWidthTextBox");

        #endregion

        #region Properties

        /// <summary>
        /// Tank width (a horizontal cylinder's length), in length units.
        /// </summary>
        public double TankWidth
        {
            get { return (double)this.GetValue(TankWidthProperty); }
            set { this.SetValue(TankWidthProperty, value); }
        }

        /// <summary>
        /// Tank height, in length units.
        /// </summary>
        public double TankHeight
        {
            get { return (double)this.GetValue(TankHeightProperty); }
            set { this.SetValue(TankHeightProperty, value); }
        }

        /// <summary>
        /// Reference height: from the transmitter's reference point down to the zero level.
        /// </summary>
        public double TankReferenceHeight
        {
            get { return (double)this.GetValue(TankReferenceHeightProperty); }
            set { this.SetValue(TankReferenceHeightProperty, value); }
        }

        /// <summary>
        /// Height of the top shape of a vertical cylinder.
        /// </summary>
        public double TankTopHeight
        {
            get { return (double)this.GetValue(TankTopHeightProperty); }
            set { this.SetValue(TankTopHeightProperty, value); }
        }

        /// <summary>
        /// Height of the bottom shape.
        /// </summary>
        public double TankBottomHeight
        {
            get { return (double)this.GetValue(TankBottomHeightProperty); }
            set { this.SetValue(TankBottomHeightProperty, value); }
        }

        /// <summary>
        /// Width of the end shapes of a horizontal cylinder.
        /// </summary>
        public double TankEndWidth
        {
            get { return (double)this.GetValue(TankEndWidthProperty); }
            set { this.SetValue(TankEndWidthProperty, value); }
        }

        /// <summary>
        /// Distance between the zero level and the tank bottom.
        /// </summary>
        public double TankBottomOffset
        {
            get { return (double)this.GetValue(TankBottomOffsetProperty); }
            set { this.SetValue(TankBottomOffsetProperty, value); }
        }

        /// <summary>
        /// Product level above the zero level.
        /// </summary>
        public double Level
        {
            get { return (double)this.GetValue(LevelProperty); }
            set { this.SetValue(LevelProperty, value); }
        }

        /// <summary>
        /// Level (or distance, when the range is inverted) of 0 % of the range.
        /// </summary>
        public double Range0
        {
            get { return (double)this.GetValue(Range0Property); }
            set { this.SetValue(Range0Property, value); }
        }

        /// <summary>
        /// Level (or distance, when the range is inverted) of 100 % of the range.
        /// </summary>
        public double Range100
        {
            get { return (double)this.GetValue(Range100Property); }
            set { this.SetValue(Range100Property, value); }
        }

        public TankShapeType TankShape
        {
            get { return (TankShapeType)this.GetValue(TankShapeProperty); }
            set { this.SetValue(TankShapeProperty, value); }
        }

        public TankTopShapeType TankTopShape
        {
            get { return (TankTopShapeType)this.GetValue(TankTopShapeProperty); }
            set { this.SetValue(TankTopShapeProperty, value); }
        }

        public TankBottomShapeType TankBottomShape
        {
            get { return (TankBottomShapeType)this.GetValue(TankBottomShapeProperty); }
            set { this.SetValue(TankBottomShapeProperty, value); }
        }

        public TankEndShapeType TankEndShape
        {
            get { return (TankEndShapeType)this.GetValue(TankEndShapeProperty); }
            set { this.SetValue(TankEndShapeProperty, value); }
        }

        public TankMountingTypeType TankMountingType
        {
            get { return (TankMountingTypeType)this.GetValue(TankMountingTypeProperty); }
            set { this.SetValue(TankMountingTypeProperty, value); }
        }

        public TankProductTypeType ProductType
        {
            get { return (TankProductTypeType)this.GetValue(ProductTypeProperty); }
            set { this.SetValue(ProductTypeProperty, value); }
        }

        /// <summary>
        /// True when the range is given as distances from the transmitter (PV is a distance).
        /// </summary>
        public bool IsRangeInverted
        {
            get { return (bool)this.GetValue(IsRangeInvertedProperty); }
            set { this.SetValue(IsRangeInvertedProperty, value); }
        }

        /// <summary>
        /// What the tank shows besides itself: the dimension text boxes (ConfigureFewer, ConfigureMore),
        /// the range (ConfigureLevelRange and the presets from ShowTankWithVariables on), the device variables
        /// (the presets from ShowTankWithVariables on); ShowOnlyTank and ConfigureProduct show the tank alone.
        /// </summary>
        public TankViewPresetsType TankViewPresets
        {
            get { return (TankViewPresetsType)this.GetValue(TankViewPresetsProperty); }
            set { this.SetValue(TankViewPresetsProperty, value); }
        }

        /// <summary>
        /// Duration of a dimension change's animation in seconds; NaN or 0 shows it at once.
        /// </summary>
        public double TankAnimationDuration
        {
            get { return (double)this.GetValue(TankAnimationDurationProperty); }
            set { this.SetValue(TankAnimationDurationProperty, value); }
        }

        /// <summary>
        /// True to label the range lines "0 %" and "100 %".
        /// </summary>
        public bool IsRangePercentLabelShown
        {
            get { return (bool)this.GetValue(IsRangePercentLabelShownProperty); }
            set { this.SetValue(IsRangePercentLabelShownProperty, value); }
        }

        /// <summary>
        /// True to label the range lines with their values, in the display unit of <see cref="LengthViewModel"/>.
        /// </summary>
        public bool ConvertRangesEnabled
        {
            get { return (bool)this.GetValue(ConvertRangesEnabledProperty); }
            set { this.SetValue(ConvertRangesEnabledProperty, value); }
        }

        /// <summary>
        /// A length parameter whose display unit the range values are written in.
        /// </summary>
        public IParameterViewModel LengthViewModel
        {
            get { return (IParameterViewModel)this.GetValue(LengthViewModelProperty); }
            set { this.SetValue(LengthViewModelProperty, value); }
        }

        /// <summary>
        /// Echoes found by the device: level and signal strength of each; each gets a button at its level.
        /// </summary>
        public IList<double[]> Echoes
        {
            get { return (IList<double[]>)this.GetValue(EchoesProperty); }
            set { this.SetValue(EchoesProperty, value); }
        }

        /// <summary>
        /// Picture of the transmitter, scaled into the transmitter's place; its Width and Height give its proportions.
        /// Without it a plain transmitter head is drawn.
        /// </summary>
        public FrameworkElement TransmitterPicture
        {
            get { return (FrameworkElement)this.GetValue(TransmitterPictureProperty); }
            set { this.SetValue(TransmitterPictureProperty, value); }
        }

        public FrameworkElement TankReferenceHeightTextBox
        {
            get { return (FrameworkElement)this.GetValue(TankReferenceHeightTextBoxProperty); }
            set { this.SetValue(TankReferenceHeightTextBoxProperty, value); }
        }

        public FrameworkElement TankBottomOffsetTextBox
        {
            get { return (FrameworkElement)this.GetValue(TankBottomOffsetTextBoxProperty); }
            set { this.SetValue(TankBottomOffsetTextBoxProperty, value); }
        }

        public FrameworkElement TankHeightTextBox
        {
            get { return (FrameworkElement)this.GetValue(TankHeightTextBoxProperty); }
            set { this.SetValue(TankHeightTextBoxProperty, value); }
        }

        public FrameworkElement TankWidthTextBox
        {
            get { return (FrameworkElement)this.GetValue(TankWidthTextBoxProperty); }
            set { this.SetValue(TankWidthTextBoxProperty, value); }
        }

        public FrameworkElement TankLengthTextBox
        {
            get { return (FrameworkElement)this.GetValue(TankLengthTextBoxProperty); }
            set { this.SetValue(TankLengthTextBoxProperty, value); }
        }

        public FrameworkElement TankTopHeightTextBox
        {
            get { return (FrameworkElement)this.GetValue(TankTopHeightTextBoxProperty); }
            set { this.SetValue(TankTopHeightTextBoxProperty, value); }
        }

        public FrameworkElement TankBottomHeightTextBox
        {
            get { return (FrameworkElement)this.GetValue(TankBottomHeightTextBoxProperty); }
            set { this.SetValue(TankBottomHeightTextBoxProperty, value); }
        }

        public FrameworkElement TankEndWidthTextBox
        {
            get { return (FrameworkElement)this.GetValue(TankEndWidthTextBoxProperty); }
            set { this.SetValue(TankEndWidthTextBoxProperty, value); }
        }

        /// <summary>
        /// Device variable controls shown on the tank; each one's Tag (a <see cref="VariableMappingType"/>) says where.
        /// </summary>
        public ObservableCollection<FrameworkElement> VariableControlsCollection { get; private set; }

        #endregion

        #region Overrides

        /// <summary>
        /// Runs the whole layout: tankData is advanced first, then the visibilities and the margin
        /// are worked out, then the geometry, and only then are the child elements positioned
        /// against that geometry.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Gives the animations the current time, so each arrange pass uses the values reached
            // by then; OnRendering relies on this to move the animations on.
            this.tankData.Update(DateTime.Now);

            var picture = this.TransmitterPicture;
            // A picture with no positive Width and Height leaves the previous ratio in place,
            // which avoids dividing by zero.
            if (picture != null && picture.Width > 0 && picture.Height > 0)
            {
                // Example: a picture 40 wide and 60 high gives 1.5; it must be set before
                // drawingData.Update, which sizes the transmitter from it.
                this.drawingData.TransmitterPictureHeightToWidthRatio = picture.Height / picture.Width;
            }

            // Must come before GetTankMargin, which measures only canvases and text boxes that are
            // visible.
            this.UpdateVisibilities();
            this.drawingData.Update(this.tankData, new Rect(arrangeBounds), this.GetTankMargin());

            this.ArrangeTransmitter();
            this.ArrangeRangeLabels();
            this.ArrangeDimensions();
            this.ArrangeEchoes();
            this.ArrangeVariables();

            // The base arrangement runs after Canvas.SetLeft and Canvas.SetTop have been set on
            // every child, so it lays them out at their new positions.
            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// Paints in layers: tank fill, product, mountings, product in the mounting, range shading
        /// and lines, then the outline on top so that nothing covers it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            TankDrawingData data = this.drawingData;
            // There is no geometry until drawingData has been updated by an arrange pass, so
            // nothing is drawn until then.
            if (data.TankGeometry == null)
            {
                return;
            }

            Brush productBrush = (this.ProductType == TankProductTypeType.Solid) ? SolidBrush : LiquidBrush;
            // The pens are made on every render because their thicknesses come from the current
            // drawing data.
            var outlinePen = new Pen(OutlineBrush, data.TankOutlineStrokeThickness);
            var pipePen = new Pen(OutlineBrush, data.TankPipeStrokeThickness);

            drawingContext.DrawGeometry(TankBrush, null, data.TankGeometry);

            // The product in the tank, then in the mounting (still pipe, chamber).
            if (data.TankProductGeometries.Count > 0)
            {
                // Geometry 0 is drawn before the mountings so that the mountings overlap the
                // product in the tank.
                drawingContext.DrawGeometry(productBrush, null, data.TankProductGeometries[0]);
            }

            foreach (Geometry mounting in data.TankMountingGeometries)
            {
                // Mountings are filled with the tank brush and outlined with the pipe pen over the
                // product already drawn.
                drawingContext.DrawGeometry(TankBrush, pipePen, mounting);
            }

            // Geometry 4 is drawn only when the list holds at least five entries; it comes after
            // the mountings so that the product stays visible inside them.
            if (data.TankProductGeometries.Count > 4)
            {
                drawingContext.DrawGeometry(productBrush, null, data.TankProductGeometries[4]);
            }

            // Range: the dimmed areas outside it and its two lines.
            if (this.AreRangesShown() && data.TankRangeGeometries.Count == 4)
            {
                // Range geometries 1 and 3 are the shaded areas; 0 and 2 are the lines that
                // ArrangeRangeLabels casts to LineGeometry. With any count other than four,
                // neither step draws anything.
                drawingContext.DrawGeometry(RangeDimBrush, null, data.TankRangeGeometries[1]);
                drawingContext.DrawGeometry(RangeDimBrush, null, data.TankRangeGeometries[3]);
                drawingContext.DrawGeometry(null, RangePen, data.TankRangeGeometries[0]);
                drawingContext.DrawGeometry(null, RangePen, data.TankRangeGeometries[2]);
            }

            // Drawn last so that the product and the range shading cannot hide the tank's edge.
            drawingContext.DrawGeometry(null, outlinePen, data.TankGeometry);

            // Only without a picture; with one, TransmitterBox shows the picture in this same
            // rectangle.
            if (this.TransmitterPicture == null)
            {
                drawingContext.DrawRectangle(OutlineBrush, null, data.TransmitterRect);
            }
        }

        #endregion

        #region Property changes

        /// <summary>
        /// The lambda captures key, so a single callback body serves every numeric property; the
        /// new value is passed on unchanged.
        /// </summary>
        private static DependencyProperty RegisterTankValue(string name, TankDataKeys key, double defaultValue)
        {
            return DependencyProperty.Register(name, typeof(double), typeof(TankControl),
                new PropertyMetadata(defaultValue, (d, e) => ((TankControl)d).AnimateTankValue(key, (double)e.NewValue)));
        }

        /// <summary>
        /// Dimension text boxes hold any FrameworkElement, not only a TextBox.
        /// </summary>
        private static DependencyProperty RegisterDimensionTextBox(string name)
        {
            return DependencyProperty.Register(name, typeof(FrameworkElement), typeof(TankControl),
                new PropertyMetadata(null, OnDimensionTextBoxPropertyChanged));
        }

        /// <summary>
        /// Copies all seven values so that tankData always matches the full current set, even when
        /// only one of them changed.
        /// </summary>
        private static void OnTankTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (TankControl)d;
            TankData data = control.tankData;

            data.TankShape = control.TankShape;
            data.TankTopShape = control.TankTopShape;
            data.TankBottomShape = control.TankBottomShape;
            data.TankEndShape = control.TankEndShape;
            data.TankMountingType = control.TankMountingType;
            data.TankProductType = control.ProductType;
            data.IsRangeInverted = control.IsRangeInverted;

            // Redrawing goes through InvalidateVisual, which in WPF also requests a new arrange,
            // so the geometry is rebuilt.
            control.InvalidateVisual();
        }

        private static void OnViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TankControl)d).InvalidateVisual();
        }

        private static void OnTransmitterPicturePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (TankControl)d;
            // The cast accepts null, which empties the box; the old picture is replaced as the
            // child rather than kept.
            control.TransmitterBox.Child = (UIElement)e.NewValue;
            control.InvalidateVisual();
        }

        private static void OnDimensionTextBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (TankControl)d;
            UIElementCollection children = control.DimensionsCanvas.Children;

            // Removing the old element first means swapping text boxes never leaves two on the
            // canvas; null on either side is skipped.
            if (e.OldValue != null)
            {
                children.Remove((UIElement)e.OldValue);
            }

            if (e.NewValue != null)
            {
                children.Add((UIElement)e.NewValue);
            }

            control.InvalidateVisual();
        }

        /// <summary>
        /// Rebuilds all the buttons from scratch: the canvas is cleared and one button is added per
        /// echo, in list order.
        /// </summary>
        private static void OnEchoesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (TankControl)d;
            UIElementCollection children = control.EchoesCanvas.Children;
            children.Clear();

            var echoes = (IList<double[]>)e.NewValue;
            if (echoes != null)
            {
                for (int index = 0; index < echoes.Count; index++)
                {
                    // Example: the third echo gets Name "EchoButton3", built with the invariant
                    // culture so that the name is a valid identifier, and Content "3" in the
                    // current culture.
                    var button = new Button
                    {
                        Name = "EchoButton" + (index + 1).ToString(CultureInfo.InvariantCulture),
                        Content = (index + 1).ToString(CultureInfo.CurrentCulture),
                        Width = 20,
                        Height = 20,
                        Padding = new Thickness(0),
                    };
                    // Every button is routed to OnEchoButtonClick, which raises EchoButtonClicked
                    // with the button as sender.
                    button.Click += control.OnEchoButtonClick;
                    children.Add(button);
                }
            }

            control.InvalidateVisual();
        }

        private void AnimateTankValue(TankDataKeys key, double value)
        {
            // The indexer throws if tankData has no parameter for this key, so each key used in
            // RegisterTankValue needs one.
            AnimatedParameter parameter = this.tankData.AnimatedParameters[key];

            // A static control jumps straight to the new value, because it has no per-frame loop
            // to carry an animation forward.
            if (this.isStatic)
            {
                parameter.Set(value);
            }
            else
            {
                // Otherwise the parameter is started towards the value over TankAnimationDuration
                // seconds, and OnRendering keeps redrawing until tankData stops reporting changes.
                parameter.Animate(value, this.TankAnimationDuration);
            }

            this.InvalidateVisual();
        }

        /// <summary>
        /// Any change (add, remove, move, reset) clears the canvas and re-adds every control, so
        /// the canvas order always follows the collection.
        /// </summary>
        private void OnVariableControlsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UIElementCollection children = this.VariablesCanvas.Children;
            children.Clear();

            foreach (FrameworkElement control in this.VariableControlsCollection)
            {
                children.Add(control);
            }

            this.InvalidateVisual();
        }

        private void OnEchoButtonClick(object sender, RoutedEventArgs e)
        {
            // The sender is passed through unchanged, so handlers can tell the echoes apart by the
            // button's Name or Content.
            this.EchoButtonClicked?.Invoke(sender, e);
        }

        #endregion

        #region Animation

        /// <summary>
        /// Only a non-static control subscribes, and only once; CompositionTarget.Rendering fires
        /// once per frame for as long as the subscription lasts.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!this.isStatic && !this.isRenderingHooked)
            {
                CompositionTarget.Rendering += this.OnRendering;
                this.isRenderingHooked = true;
            }
        }

        /// <summary>
        /// Unsubscribing here keeps the static event from holding on to the control after it leaves
        /// the tree.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (this.isRenderingHooked)
            {
                CompositionTarget.Rendering -= this.OnRendering;
                this.isRenderingHooked = false;
            }
        }

        private void OnRendering(object sender, EventArgs e)
        {
            // Each layout pass moves the animations on (ArrangeOverride).
            if (this.IsVisible && this.tankData.IsChanged)
            {
                // Only redraws while visible and while tankData reports a change, so an idle tank
                // costs no layout work on each frame.
                this.InvalidateVisual();
            }
        }

        #endregion

        #region Layout

        /// <summary>
        /// Only the two Configure presets show the dimension text boxes; all other presets collapse
        /// DimensionsCanvas.
        /// </summary>
        private bool AreDimensionsShown()
        {
            return this.TankViewPresets == TankViewPresetsType.ConfigureFewer || this.TankViewPresets == TankViewPresetsType.ConfigureMore;
        }

        /// <summary>
        /// The same list as AreVariablesShown plus ConfigureLevelRange, which shows the range
        /// without the device variables.
        /// </summary>
        private bool AreRangesShown()
        {
            switch (this.TankViewPresets)
            {
                case TankViewPresetsType.ConfigureLevelRange:
                case TankViewPresetsType.ShowTankWithVariables:
                case TankViewPresetsType.VerifyLevel:
                case TankViewPresetsType.SmartEchoLevel:
                case TankViewPresetsType.SmartEchoLevelTest:
                case TankViewPresetsType.PercRangeLevel:
                    return true;
                default:
                    return false;
            }
        }

        private bool AreVariablesShown()
        {
            switch (this.TankViewPresets)
            {
                case TankViewPresetsType.ShowTankWithVariables:
                case TankViewPresetsType.VerifyLevel:
                case TankViewPresetsType.SmartEchoLevel:
                case TankViewPresetsType.SmartEchoLevelTest:
                case TankViewPresetsType.PercRangeLevel:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Shows the canvases and dimension text boxes the preset and the tank shape call for.
        /// </summary>
        private void UpdateVisibilities()
        {
            // The ranges canvas holds only the labels, so it is shown only when there is label
            // text to show: the range must be on and at least one of the percent or value labels
            // enabled.
            this.RangesCanvas.Visibility = ToVisibility(this.AreRangesShown() && (this.IsRangePercentLabelShown || this.ConvertRangesEnabled));
            this.DimensionsCanvas.Visibility = ToVisibility(this.AreDimensionsShown());
            this.VariablesCanvas.Visibility = ToVisibility(this.AreVariablesShown());

            // Fewer: the reference height and the bottom offset; more: the dimensions of this shape too.
            bool more = this.TankViewPresets == TankViewPresetsType.ConfigureMore;
            TankShapeType shape = this.TankShape;
            bool vertical = shape == TankShapeType.VerticalCylinder;
            bool horizontal = shape == TankShapeType.HorizontalCylinder;
            bool cubical = shape == TankShapeType.CubicalTank;

            // The reference height and bottom offset boxes are always marked shown;
            // DimensionsCanvas being collapsed is what hides them outside the Configure presets.
            SetShown(this.TankReferenceHeightTextBox, true);
            SetShown(this.TankBottomOffsetTextBox, true);
            // Example: ConfigureMore with a horizontal cylinder with domed ends shows the height,
            // length and end width boxes and hides the width, top height and bottom height boxes.
            SetShown(this.TankHeightTextBox, more && shape != TankShapeType.Other);
            SetShown(this.TankWidthTextBox, more && (vertical || cubical));
            SetShown(this.TankLengthTextBox, more && (horizontal || cubical));
            SetShown(this.TankTopHeightTextBox, more && vertical && this.TankTopShape != TankTopShapeType.Flat);
            SetShown(this.TankBottomHeightTextBox, more && (vertical || cubical) && this.TankBottomShape != TankBottomShapeType.Flat);
            SetShown(this.TankEndWidthTextBox, more && horizontal && this.TankEndShape != TankEndShapeType.Flat);
        }

        /// <summary>
        /// Room around the tank for what is shown beside it.
        /// </summary>
        private Thickness GetTankMargin()
        {
            double left = 0;
            double right = 0;
            double bottom = 0;

            // Relies on UpdateVisibilities having run in this pass; range labels go to the left of
            // the tank, so the wider of the two sets the left room.
            if (this.RangesCanvas.Visibility == Visibility.Visible)
            {
                left = Math.Max(GetShownWidth(this.Range0Label), GetShownWidth(this.Range100Label));
            }

            if (this.DimensionsCanvas.Visibility == Visibility.Visible)
            {
                // Dimension boxes on the left and right only widen what the range labels or echo
                // buttons already need; the boxes below the tank stack, so their heights add up.
                left = Math.Max(left, Math.Max(GetShownWidth(this.TankReferenceHeightTextBox), GetShownWidth(this.TankBottomOffsetTextBox)));
                right = Math.Max(GetShownWidth(this.TankHeightTextBox), Math.Max(GetShownWidth(this.TankTopHeightTextBox), GetShownWidth(this.TankBottomHeightTextBox)));
                bottom = GetShownHeight(this.TankWidthTextBox) + GetShownHeight(this.TankLengthTextBox) + GetShownHeight(this.TankEndWidthTextBox);
            }

            // Echo buttons go to the right of the tank; they count here even when the list is
            // empty of buttons only because there are none.
            foreach (UIElement echoButton in this.EchoesCanvas.Children)
            {
                right = Math.Max(right, echoButton.DesiredSize.Width);
            }

            if (this.VariablesCanvas.Visibility == Visibility.Visible)
            {
                foreach (FrameworkElement control in this.VariableControlsCollection)
                {
                    // Controls tagged Inside sit over the tank, so they do not widen the right
                    // margin; every other control does.
                    if (!(control.Tag is VariableMappingType) || (VariableMappingType)control.Tag != VariableMappingType.Inside)
                    {
                        right = Math.Max(right, control.DesiredSize.Width);
                    }
                }
            }

            // Example: labels 70 wide, no dimension boxes, an echo button 20 wide and no variables
            // give left 80, top 10, right 30 and bottom 10.
            return new Thickness(left + Spacing, Spacing, right + Spacing, bottom + Spacing);
        }

        private void ArrangeTransmitter()
        {
            Rect rect = this.drawingData.TransmitterRect;

            // Canvas position and size come straight from drawingData, so the picture scales into
            // the computed transmitter rectangle.
            Canvas.SetLeft(this.TransmitterBox, rect.Left);
            Canvas.SetTop(this.TransmitterBox, rect.Top);
            this.TransmitterBox.Width = rect.Width;
            this.TransmitterBox.Height = rect.Height;
        }

        private void ArrangeRangeLabels()
        {
            List<Geometry> ranges = this.drawingData.TankRangeGeometries;
            // Skipped when the labels are hidden or there are not exactly four range geometries,
            // which keeps the LineGeometry casts below from failing on other lists.
            if (this.RangesCanvas.Visibility != Visibility.Visible || ranges.Count != 4)
            {
                return;
            }

            this.Range0Label.Text = this.GetRangeLabel("0 %", this.Range0);
            this.Range100Label.Text = this.GetRangeLabel("100 %", this.Range100);

            // Each label ends 2 pixels left of the start of its range line and is centered on it
            // vertically.
            Point range0Start = ((LineGeometry)ranges[0]).StartPoint;
            Point range100Start = ((LineGeometry)ranges[2]).StartPoint;
            PlaceElement(this.Range0Label, new Point(range0Start.X - 2, range0Start.Y), HorizontalAlignment.Right);
            PlaceElement(this.Range100Label, new Point(range100Start.X - 2, range100Start.Y), HorizontalAlignment.Right);
        }

        /// <summary>
        /// Builds "0 %" or "100 %" and/or the value with its unit, depending on the two label
        /// switches.
        /// </summary>
        private string GetRangeLabel(string percent, double value)
        {
            var parts = new List<string>();

            if (this.IsRangePercentLabelShown)
            {
                parts.Add(percent);
            }

            if (this.ConvertRangesEnabled)
            {
                // The unit comes from the length parameter's display unit; without a parameter it
                // is null, which formats as empty text.
                string unit = (this.LengthViewModel != null) ? Convert.ToString(this.LengthViewModel.DisplayUnit, CultureInfo.CurrentCulture) : null;
                // Up to three decimals; example: 12.5 with unit "m" gives "12.5 m", and with no
                // unit "12.5 " is trimmed to "12.5".
                parts.Add(string.Format(CultureInfo.CurrentCulture, "{0:0.###} {1}", value, unit).TrimEnd());
            }

            // Parts are joined with two spaces; example: both switches on give "0 %  12.5 m", and
            // with both off the text is empty.
            return string.Join("  ", parts);
        }

        private void ArrangeDimensions()
        {
            if (this.DimensionsCanvas.Visibility != Visibility.Visible)
            {
                return;
            }

            TankDrawingData data = this.drawingData;
            Rect tank = data.TankGeometryRect;
            double left = tank.Left - Spacing;
            double right = tank.Right + Spacing;

            // Left: the reference height beside the span from the transmitter to the zero level, the bottom offset below it.
            PlaceElement(this.TankReferenceHeightTextBox, new Point(left, (data.TransmitterRect.Bottom + data.ZeroLevel) / 2), HorizontalAlignment.Right);
            // The bottom offset box is centered between the zero level and the tank's bottom edge,
            // to the left of the tank.
            PlaceElement(this.TankBottomOffsetTextBox, new Point(left, (data.ZeroLevel + tank.Bottom) / 2), HorizontalAlignment.Right);

            // Right: the height and the top and bottom shapes' heights.
            PlaceElement(this.TankHeightTextBox, new Point(right, data.TankCenter.Y), HorizontalAlignment.Left);
            // Centered on the top shape's rectangle; the bottom height box is centered on the
            // bottom shape's rectangle in the same way.
            PlaceElement(this.TankTopHeightTextBox, new Point(right, data.TopShapeRect.Top + (data.TopShapeRect.Height / 2)), HorizontalAlignment.Left);
            PlaceElement(this.TankBottomHeightTextBox, new Point(right, data.BottomShapeRect.Top + (data.BottomShapeRect.Height / 2)), HorizontalAlignment.Left);

            // Below, one under the other: width, length, end shape width.
            double top = tank.Bottom + Spacing;
            // Boxes stack downwards from 10 pixels below the tank; hidden boxes leave top as it
            // was, so they leave no gap. Example: tank bottom 300 and a width box 22 high put that
            // box's center at 321 and the next top at 332.
            top = PlaceBelow(this.TankWidthTextBox, data.TankCenter.X, top);
            top = PlaceBelow(this.TankLengthTextBox, data.TankCenter.X, top);
            // The end width box is centered under the right end shape rather than under the tank
            // center.
            PlaceBelow(this.TankEndWidthTextBox, data.RightShapeRect.Left + (data.RightShapeRect.Width / 2), top);
        }

        /// <summary>
        /// Buttons are matched to echoes by index; a button without an echo, or an echo with no
        /// values, is placed at level 0.
        /// </summary>
        private void ArrangeEchoes()
        {
            TankDrawingData data = this.drawingData;
            IList<double[]> echoes = this.Echoes;
            UIElementCollection buttons = this.EchoesCanvas.Children;

            for (int index = 0; index < buttons.Count; index++)
            {
                double level = (echoes != null && index < echoes.Count && echoes[index].Length > 0) ? echoes[index][0] : 0;
                // Example: zero level 400, 20 pixels per unit and level 5 give y 300; ClampY then
                // keeps the button inside the control.
                double y = this.ClampY(data.ZeroLevel - (level * data.ValueToPixelsScale), buttons[index].DesiredSize.Height);
                PlaceElement((FrameworkElement)buttons[index], new Point(data.TankGeometryRect.Right + Spacing, y), HorizontalAlignment.Left);
            }
        }

        private void ArrangeVariables()
        {
            if (this.VariablesCanvas.Visibility != Visibility.Visible)
            {
                return;
            }

            TankDrawingData data = this.drawingData;
            double right = data.TankGeometryRect.Right + Spacing;

            // Controls of one mapping stack downwards from its place.
            var offsets = new Dictionary<VariableMappingType, double>();

            // Controls are handled in collection order, which decides the stacking order within
            // each mapping.
            foreach (FrameworkElement control in this.VariableControlsCollection)
            {
                // A control whose Tag is not a VariableMappingType is treated as Inside and
                // centered on the tank.
                VariableMappingType mapping = (control.Tag is VariableMappingType) ? (VariableMappingType)control.Tag : VariableMappingType.Inside;
                Point anchor;
                HorizontalAlignment alignment = HorizontalAlignment.Left;

                switch (mapping)
                {
                    case VariableMappingType.Bottom:
                        anchor = new Point(right, data.ZeroLevel);
                        break;
                    case VariableMappingType.Surface:
                        anchor = new Point(right, data.SurfacePosition);
                        break;
                    case VariableMappingType.Transmitter:
                        anchor = new Point(data.TransmitterRect.Right + Spacing, data.TransmitterRect.Top + (data.TransmitterRect.Height / 2));
                        break;
                    case VariableMappingType.AdjustLevel:
                        anchor = new Point(right, data.AdjustedLevelPosition);
                        break;
                    default:
                        anchor = data.TankCenter;
                        alignment = HorizontalAlignment.Center;
                        break;
                }

                double offset;
                // A missing entry leaves offset at 0, so the first control of each mapping sits
                // right at its anchor.
                offsets.TryGetValue(mapping, out offset);
                double height = control.DesiredSize.Height;
                // The stacked position is clamped on its own, so a long stack near the bottom edge
                // can overlap at the limit.
                anchor.Y = this.ClampY(anchor.Y + offset, height);

                PlaceElement(control, anchor, alignment);
                // The z-index comes from the mapping, so controls of one mapping stack above or
                // below those of another consistently.
                Panel.SetZIndex(control, VariableMappingToZIndexConverter.Convert(mapping));
                // Example: two Surface controls 24 and 30 high are centered at SurfacePosition and
                // at SurfacePosition plus 26.
                offsets[mapping] = offset + height + 2;
            }
        }

        /// <summary>
        /// Keeps an element of the given height, centered on y, within the control.
        /// </summary>
        private double ClampY(double y, double height)
        {
            // The lower bound wins when the space is smaller than the element: with height 20 and
            // an available height of 500, y is kept between 10 and 490; with an available height
            // of 10, y is always 10.
            double max = Math.Max(this.drawingData.AvailableRect.Height - (height / 2), height / 2);
            return Math.Min(Math.Max(y, height / 2), max);
        }

        private static double PlaceBelow(FrameworkElement element, double centerX, double top)
        {
            // Null or hidden elements take up no room: top is returned unchanged.
            if (element == null || element.Visibility != Visibility.Visible)
            {
                return top;
            }

            double height = element.DesiredSize.Height;
            // Centered horizontally on centerX; its top edge lands on top, because the vertical
            // center is half the height below it.
            PlaceElement(element, new Point(centerX, top + (height / 2)), HorizontalAlignment.Center);
            return top + height;
        }

        /// <summary>
        /// Puts an element, centered vertically on the anchor, left of it (Right), right of it (Left) or centered on it.
        /// </summary>
        private static void PlaceElement(FrameworkElement element, Point anchor, HorizontalAlignment alignment)
        {
            if (element == null)
            {
                return;
            }

            // Uses DesiredSize from the last measure pass, so an element that has not been
            // measured is placed as if it had zero size.
            Size size = element.DesiredSize;
            double left = anchor.X;

            // Example: an element 60 wide at anchor X 100 gets left 40 with Right and 70 with
            // Center, and 100 otherwise.
            if (alignment == HorizontalAlignment.Right)
            {
                left -= size.Width;
            }
            else if (alignment == HorizontalAlignment.Center)
            {
                left -= size.Width / 2;
            }

            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, anchor.Y - (size.Height / 2));
        }

        private static void SetShown(FrameworkElement element, bool isShown)
        {
            if (element != null)
            {
                element.Visibility = ToVisibility(isShown);
            }
        }

        private static double GetShownWidth(FrameworkElement element)
        {
            return (element != null && element.Visibility == Visibility.Visible) ? element.DesiredSize.Width : 0;
        }

        private static double GetShownHeight(FrameworkElement element)
        {
            return (element != null && element.Visibility == Visibility.Visible) ? element.DesiredSize.Height : 0;
        }

        private static Visibility ToVisibility(bool isShown)
        {
            // Collapsed rather than Hidden, so hidden elements also give up their layout space.
            return isShown ? Visibility.Visible : Visibility.Collapsed;
        }

        private static T Freeze<T>(T freezable) where T : Freezable
        {
            // Freezing makes the object read-only, which lets one static instance be shared by
            // every control; the same object is returned so it can be used in field initializers.
            freezable.Freeze();
            return freezable;
        }

        #endregion
    }
}
