using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// The picture of the radar transmitter: transmitter head, process seal and antenna, drawn to fit the control's size.
    /// </summary>
    /// <remarks>
    /// Unless set, <see cref="TransmitterHeadType" />, <see cref="SealType" /> and <see cref="AntennaType" /> follow the
    /// properties of the same names of the data context (the page).
    /// </remarks>
    public class DeviceControl : FrameworkElement
    {
        /// <summary>
        /// Identifies the <see cref="TransmitterHeadType" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TransmitterHeadTypeProperty = DependencyProperty.Register(
            nameof(TransmitterHeadType),
            typeof(DeviceControlTransmitterHeadType),
            typeof(DeviceControl),
            new FrameworkPropertyMetadata(DeviceControlTransmitterHeadType.TransmitterHead, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifies the <see cref="SealType" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty SealTypeProperty = DependencyProperty.Register(
            nameof(SealType),
            typeof(DeviceControlSealType),
            typeof(DeviceControl),
            new FrameworkPropertyMetadata(DeviceControlSealType.NotRequired, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Identifies the <see cref="AntennaType" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty AntennaTypeProperty = DependencyProperty.Register(
            nameof(AntennaType),
            typeof(DeviceControlAntennaType),
            typeof(DeviceControl),
            new FrameworkPropertyMetadata(DeviceControlAntennaType.Undetermined, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Static frozen brushes and pens are shared by every instance and every render without
        /// copying.
        /// </summary>
        private static readonly Brush HousingBrush = CreateFrozenBrush(Color.FromRgb(0x5A, 0x6E, 0x84));
        private static readonly Brush HousingReportBrush = CreateFrozenBrush(Color.FromRgb(0xA0, 0xA0, 0xA0));
        private static readonly Brush MetalBrush = CreateFrozenBrush(Color.FromRgb(0xB8, 0xBE, 0xC4));
        private static readonly Brush WindowBrush = CreateFrozenBrush(Color.FromRgb(0xE8, 0xEC, 0xF0));
        private static readonly Pen OutlinePen = CreateFrozenPen(Color.FromRgb(0x30, 0x30, 0x30), 1.0);

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceControl" /> class.
        /// </summary>
        public DeviceControl()
        {
            // Each property follows the data context property of the same name. The fallback
            // applies when there is no data context or it lacks that property. Setting the
            // property locally replaces the binding.
            this.SetBinding(TransmitterHeadTypeProperty, new Binding(nameof(this.TransmitterHeadType)) { FallbackValue = DeviceControlTransmitterHeadType.TransmitterHead });
            this.SetBinding(SealTypeProperty, new Binding(nameof(this.SealType)) { FallbackValue = DeviceControlSealType.NotRequired });
            this.SetBinding(AntennaTypeProperty, new Binding(nameof(this.AntennaType)) { FallbackValue = DeviceControlAntennaType.Undetermined });
        }

        /// <summary>
        /// Gets or sets the transmitter head drawn.
        /// </summary>
        public DeviceControlTransmitterHeadType TransmitterHeadType
        {
            get { return (DeviceControlTransmitterHeadType)this.GetValue(TransmitterHeadTypeProperty); }
            set { this.SetValue(TransmitterHeadTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the process seal drawn.
        /// </summary>
        public DeviceControlSealType SealType
        {
            get { return (DeviceControlSealType)this.GetValue(SealTypeProperty); }
            set { this.SetValue(SealTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the antenna drawn.
        /// </summary>
        public DeviceControlAntennaType AntennaType
        {
            get { return (DeviceControlAntennaType)this.GetValue(AntennaTypeProperty); }
            set { this.SetValue(AntennaTypeProperty, value); }
        }

        /// <summary>
        /// Measures the control: the picture has no size of its own, it takes what it is given (60 x 100 when unbounded).
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        /// <returns>The desired size.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Inside an unbounded parent, such as a StackPanel or ScrollViewer, returning an
            // infinite desired size is not allowed, so 60 x 100 is used instead.
            double width = double.IsInfinity(availableSize.Width) ? 60 : availableSize.Width;
            double height = double.IsInfinity(availableSize.Height) ? 100 : availableSize.Height;
            return new Size(width, height);
        }

        /// <summary>
        /// Draws the transmitter head, seal and antenna from top to bottom, centred, in proportions kept to the control's size.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            double width = this.ActualWidth;
            double height = this.ActualHeight;
            // Nothing to draw before layout has given the control a size.
            if (width <= 0 || height <= 0)
            {
                return;
            }

            bool hasSeal = this.SealType != DeviceControlSealType.NotRequired;
            bool hasAntenna = this.AntennaType != DeviceControlAntennaType.Undetermined;

            // Relative heights of the parts (head 1.0), fitted into the control.
            double headUnits = 1.0;
            // Heights are in head units. The head is always 1.0, so totalUnits is never zero.
            double sealUnits = hasSeal ? 0.25 : 0.0;
            double antennaUnits = hasAntenna ? GetAntennaLength(this.AntennaType) : 0.0;
            double totalUnits = headUnits + sealUnits + antennaUnits;
            // The unit fits both ways. The housing and flanges are 1.1 units wide, so width / 1.2
            // leaves a small margin. Example for 60 x 100 with a flange seal and default horn:
            // total = 1 + 0.25 + 0.9 = 2.15, and unit = min(46.5, 50) = 46.5.
            double unit = Math.Min(height / totalUnits, width / 1.2);
            double centerX = width / 2;
            // Leftover vertical space is split above and below, so the picture is vertically
            // centred. In the example above, top is about 0.
            double top = (height - (unit * totalUnits)) / 2;

            bool rotated = this.TransmitterHeadType == DeviceControlTransmitterHeadType.RotatedLm;
            if (rotated)
            {
                // RotatedLm turns the whole picture 180 degrees about the control's centre, so the
                // antenna points up. This push must be matched by the Pop below.
                drawingContext.PushTransform(new RotateTransform(180, centerX, height / 2));
            }

            this.DrawHead(drawingContext, centerX, top, unit);
            // The head takes exactly one unit: a 0.75 housing plus a 0.25 neck.
            double y = top + (unit * headUnits);

            if (hasSeal)
            {
                DrawSeal(drawingContext, this.SealType, centerX, y, unit, unit * sealUnits);
                y += unit * sealUnits;
            }

            if (hasAntenna)
            {
                DrawAntenna(drawingContext, this.AntennaType, centerX, y, unit, unit * antennaUnits);
            }

            if (rotated)
            {
                drawingContext.Pop();
            }
        }

        /// <summary>
        /// Relative antenna heights in head units. Only the types with explicit cases differ from
        /// the 0.9 horn default. The cases must stay in step with DrawAntenna. Undetermined never
        /// gets here, since it draws no antenna.
        /// </summary>
        private static double GetAntennaLength(DeviceControlAntennaType antenna)
        {
            switch (antenna)
            {
                case DeviceControlAntennaType.ThreadedHeavyDuty:
                case DeviceControlAntennaType.IsoflexPopeHornExtension8_3x6_1:
                    return 1.4;
                case DeviceControlAntennaType.NozzleMounted:
                    return 1.6;
                case DeviceControlAntennaType.FlangedArleDuroid:
                case DeviceControlAntennaType.BlindHornRetroFit39_37x36_9:
                    return 0.5;
                default:
                    return 0.9;
            }
        }

        private static void DrawSeal(DrawingContext context, DeviceControlSealType seal, double centerX, double y, double unit, double height)
        {
            switch (seal)
            {
                case DeviceControlSealType.Torque:
                    // Threaded connection: a narrower threaded neck.
                    var neck = new Rect(centerX - (unit * 0.25), y, unit * 0.5, height);
                    context.DrawRectangle(MetalBrush, OutlinePen, neck);
                    // Thread lines at a quarter, half and three quarters of the neck height. The
                    // loop stops before the bottom edge, which the rectangle outline already
                    // draws.
                    for (double line = y + (height / 4); line < y + height; line += height / 4)
                    {
                        context.DrawLine(OutlinePen, new Point(neck.Left, line), new Point(neck.Right, line));
                    }

                    break;
                // Neck takes the top 60 % of the seal height, and a flange takes the remaining 40
                // %.
                case DeviceControlSealType.EPDExtension:
                    // Seal with extension: a neck and a flange below it.
                    context.DrawRectangle(MetalBrush, OutlinePen, new Rect(centerX - (unit * 0.2), y, unit * 0.4, height * 0.6));
                    context.DrawRectangle(MetalBrush, OutlinePen, new Rect(centerX - (unit * 0.55), y + (height * 0.6), unit * 1.1, height * 0.4));
                    break;
                // EPDOperatingConditions and FlangedOperatingConditions draw a plain flange.
                // NotRequired never reaches here.
                default:
                    // Flange.
                    context.DrawRectangle(MetalBrush, OutlinePen, new Rect(centerX - (unit * 0.55), y, unit * 1.1, height));
                    break;
            }
        }

        private static void DrawAntenna(DrawingContext context, DeviceControlAntennaType antenna, double centerX, double y, double unit, double height)
        {
            switch (antenna)
            {
                case DeviceControlAntennaType.NozzleMounted:
                    // Rod antenna.
                    context.DrawRectangle(WindowBrush, OutlinePen, new Rect(centerX - (unit * 0.08), y, unit * 0.16, height));
                    break;
                // The window fills only 40 % of its 0.5-unit length, about 0.2 units, and the rest
                // stays empty.
                case DeviceControlAntennaType.FlangedArleDuroid:
                case DeviceControlAntennaType.BlindHornRetroFit39_37x36_9:
                    // Flat antenna window below the flange.
                    context.DrawRectangle(WindowBrush, OutlinePen, new Rect(centerX - (unit * 0.4), y, unit * 0.8, height * 0.4));
                    break;
                default:
                    // Horn (cone), with a straight extension for the long types.
                    double coneTop = y;
                    // Long types spend 45 % of their 1.4 units (0.63) on a straight extension, and
                    // the cone takes the remaining 0.77.
                    if (antenna == DeviceControlAntennaType.ThreadedHeavyDuty || antenna == DeviceControlAntennaType.IsoflexPopeHornExtension8_3x6_1)
                    {
                        double extension = height * 0.45;
                        context.DrawRectangle(MetalBrush, OutlinePen, new Rect(centerX - (unit * 0.15), y, unit * 0.3, extension));
                        coneTop += extension;
                    }

                    var cone = new StreamGeometry();
                    using (var geometry = cone.Open())
                    {
                        // Closed, filled figure: 0.3 units wide at the top and 0.9 at the bottom.
                        geometry.BeginFigure(new Point(centerX - (unit * 0.15), coneTop), true, true);
                        geometry.LineTo(new Point(centerX + (unit * 0.15), coneTop), true, false);
                        geometry.LineTo(new Point(centerX + (unit * 0.45), y + height), true, false);
                        geometry.LineTo(new Point(centerX - (unit * 0.45), y + height), true, false);
                    }

                    // Frozen so the geometry built on each render is not tracked for changes.
                    cone.Freeze();
                    context.DrawGeometry(MetalBrush, OutlinePen, cone);
                    break;
            }
        }

        private static Brush CreateFrozenBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        private static Pen CreateFrozenPen(Color color, double thickness)
        {
            var pen = new Pen(new SolidColorBrush(color), thickness);
            pen.Freeze();
            return pen;
        }

        private void DrawHead(DrawingContext context, double centerX, double top, double unit)
        {
            var head = this.TransmitterHeadType;
            // Report uses a plain grey housing instead of the coloured one.
            var housing = head == DeviceControlTransmitterHeadType.Report ? HousingReportBrush : HousingBrush;
            double headWidth = unit * 1.1;

            switch (head)
            {
                case DeviceControlTransmitterHeadType.GWRTransmitter:
                // Gwr is the same value as GWRTransmitter, so both take this case.
                case DeviceControlTransmitterHeadType.Rtt15:
                    // Two compartments side by side.
                    context.DrawRoundedRectangle(housing, OutlinePen, new Rect(centerX - (headWidth / 2), top, headWidth, unit * 0.75), unit * 0.1, unit * 0.1);
                    context.DrawEllipse(WindowBrush, OutlinePen, new Point(centerX - (headWidth / 4), top + (unit * 0.375)), unit * 0.18, unit * 0.18);
                    context.DrawEllipse(WindowBrush, OutlinePen, new Point(centerX + (headWidth / 4), top + (unit * 0.375)), unit * 0.18, unit * 0.18);
                    break;
                default:
                    // Round housing with its display window.
                    context.DrawRoundedRectangle(housing, OutlinePen, new Rect(centerX - (headWidth / 2), top, headWidth, unit * 0.75), unit * 0.3, unit * 0.3);
                    // The non-magnetic housing has no display window.
                    if (head != DeviceControlTransmitterHeadType.NonMagneticTransmitterHead)
                    {
                        context.DrawEllipse(WindowBrush, OutlinePen, new Point(centerX, top + (unit * 0.375)), unit * 0.22, unit * 0.22);
                    }

                    if (head == DeviceControlTransmitterHeadType.WithPush)
                    {
                        // The push button sticks out to the right of the housing.
                        context.DrawRectangle(MetalBrush, OutlinePen, new Rect(centerX + (headWidth / 2), top + (unit * 0.3), unit * 0.08, unit * 0.15));
                    }

                    break;
            }

            // Neck between housing and process connection.
            context.DrawRectangle(housing, OutlinePen, new Rect(centerX - (unit * 0.2), top + (unit * 0.75), unit * 0.4, unit * 0.25));
        }
    }
}
