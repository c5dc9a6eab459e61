/*
 * Turns a TankData snapshot and a drawing area into pixel rectangles, level positions and WPF
 * geometries for drawing a tank. Update is the single entry point and runs the steps in a fixed
 * order: the margin-reduced rectangle first, then the value-to-pixel scale with the tank,
 * transmitter and shape rectangles, then the middle rectangle, the outline, and finally the
 * mounting, product and range geometries. Each step reads properties that earlier steps wrote, so
 * the private steps cannot be reordered or called on their own. The outline helpers append
 * segments to an open StreamGeometryContext, and each one continues from the point where the
 * caller's last segment ended. Results stay in the properties and in the three lists, which are
 * cleared and refilled in place on each call.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls.Tank
{
    /// <summary>
    /// Data class containing all calculated data used for drawing.
    /// </summary>
    internal class TankDrawingData
    {
        /// <summary>
        /// Sets the defaults that hold until the first Update: 3-pixel strokes, a zero scale, empty
        /// rectangles, a picture ratio of 1 and a head width of 0.2 in tank dimension units.
        /// TankGeometry stays null until MakeTankGeometry runs.
        /// </summary>
        public TankDrawingData()
        {
            // Both thicknesses are in pixels. MakeTankMounting subtracts the pipe stroke from the
            // transmitter width, and MakeRanges pushes the range lines out past the tank by the
            // outline stroke.
            TankOutlineStrokeThickness = 3;
            TankPipeStrokeThickness = 3;
            ValueToPixelsScale = 0;
            AvailableRect = new Rect(0, 0, 0, 0);
            TankGeometryRect = new Rect(0, 0, 0, 0);
            TankFullRect = new Rect(0, 0, 0, 0);
            TransmitterRect = new Rect(0, 0, 0, 0);
            TopShapeRect = new Rect(0, 0, 0, 0);
            BottomShapeRect = new Rect(0, 0, 0, 0);
            LeftShapeRect = new Rect(0, 0, 0, 0);
            RightShapeRect = new Rect(0, 0, 0, 0);
            ZeroLevel = 0;
            SurfacePosition = 0;
            AdjustedLevelPosition = 0;
            TankMiddleRect = new Rect(0, 0, 0, 0);
            TankCenter = new Point(0, 0);
            // The ratio and the head width have public setters and are read at the start of every
            // CalculateTankGeometryRectangles call. With a head width of zero or less, that
            // calculation ignores this ratio and uses 0.001 instead.
            TransmitterPictureHeightToWidthRatio = 1;
            TransmitterHeadWidth = 0.2;
            TankGeometry = null;
            // The three lists are created once here. The Make methods later clear and refill them
            // in place, so the list references stay the same across Update calls.
            TankMountingGeometries = new List<Geometry>();
            TankProductGeometries = new List<Geometry>();
            TankRangeGeometries = new List<Geometry>();
        }

        /// <summary>
        /// Tank stroke thickness.
        /// </summary>
        public double TankOutlineStrokeThickness { get; internal set; }

        /// <summary>
        /// Tank pipe stroke thickness.
        /// </summary>
        public double TankPipeStrokeThickness { get; internal set; }

        /// <summary>
        /// Dimension value to pixels scale.
        /// </summary>
        public double ValueToPixelsScale { get; internal set; }

        /// <summary>
        /// Total allocated rectangle.
        /// </summary>
        public Rect AvailableRect { get; internal set; }

        /// <summary>
        /// Full tank rectangle. Rectangle inside which the scaled tank Rect will fit.
        /// </summary>
        public Rect TankFullRect { get; internal set; }

        /// <summary>
        /// Full tank geometry rectangle.
        /// </summary>
        public Rect TankGeometryRect { get; internal set; }

        /// <summary>
        /// Transmitter rectangle.
        /// </summary>
        public Rect TransmitterRect { get; internal set; }

        /// <summary>
        /// Transmitter picture height to width ratio.
        /// </summary>
        public double TransmitterPictureHeightToWidthRatio { get; set; }

        /// <summary>
        /// Transmitter head width.
        /// </summary>
        public double TransmitterHeadWidth { get; set; }

        /// <summary>
        /// Tank top shape rectangle.
        /// </summary>
        public Rect TopShapeRect { get; internal set; }

        /// <summary>
        /// Tank bottom shape rectangle.
        /// </summary>
        public Rect BottomShapeRect { get; internal set; }

        /// <summary>
        /// Tank left shape rectangle.
        /// </summary>
        public Rect LeftShapeRect { get; internal set; }

        /// <summary>
        /// Tank right shape rectangle.
        /// </summary>
        public Rect RightShapeRect { get; internal set; }

        /// <summary>
        /// Tank zero level position.
        /// </summary>
        public double ZeroLevel { get; internal set; }

        /// <summary>
        /// Tank surface level position.
        /// </summary>
        public double SurfacePosition { get; internal set; }

        /// <summary>
        /// Tank adjusted level position.
        /// </summary>
        public double AdjustedLevelPosition { get; internal set; }

        /// <summary>
        /// Percent range level position.
        /// </summary>
        public double PercRangeLevelPosition { get; internal set; }

        /// <summary>
        /// Middle tank rectangle.
        /// </summary>
        public Rect TankMiddleRect { get; internal set; }

        /// <summary>
        /// Tank Center.
        /// </summary>
        public Point TankCenter { get; internal set; }

        /// <summary>
        /// Tank geometry.
        /// </summary>
        public Geometry TankGeometry { get; internal set; }

        /// <summary>
        /// Tank mounting geometries used in tank drawing.
        /// </summary>
        public List<Geometry> TankMountingGeometries { get; internal set; }

        /// <summary>
        /// Tank product geometries used to draw product levels.
        /// </summary>
        public List<Geometry> TankProductGeometries { get; internal set; }

        /// <summary>
        /// Level ranges geometries used to draw ranges.
        /// </summary>
        public List<Geometry> TankRangeGeometries { get; internal set; }

        /// <summary>
        /// Updates calculations.
        /// </summary>
        /// <param name="data">Used animation data.</param>
        /// <param name="avaliableRect">Drawing background Rect.</param>
        /// <param name="margin">Control margin.</param>
        public void Update(TankData data, Rect avaliableRect, Thickness margin)
        {
            // Update available rectangle dimensions.
            avaliableRect.Width = System.Math.Max(avaliableRect.Width, 0);
            // Width and height are clamped to at least zero on a local copy. Rect is a struct, so
            // the caller's rectangle is not changed.
            avaliableRect.Height = System.Math.Max(avaliableRect.Height, 0);

            // AvailableRect keeps the unreduced area, because MakeRanges clamps range lines
            // against its height and not against the margin-reduced rectangle.
            AvailableRect = avaliableRect;
            // TankFullRect must be set before the next call, because the scale and the centering
            // are fitted to it.
            TankFullRect = CalculateTankFullRectangle(avaliableRect, margin);
            // Sets ValueToPixelsScale, TankGeometryRect, TransmitterRect, the four shape
            // rectangles and the three level positions; every later step reads these.
            CalculateTankGeometryRectangles(data);
            // Builds TankMiddleRect and TankCenter from the shape rectangles written by the
            // previous call.
            CalculateTankMiddleRectangle();

            // The outline must exist before the mounting step, because the nozzle and still-pipe
            // geometries subtract or intersect TankGeometry.
            MakeTankGeometry(data);
            // Mounting comes before product and ranges, because both of those read
            // TankMountingGeometries[0] whenever the list is not empty.
            MakeTankMounting(data);
            MakeTankProduct(data);
            MakeRanges(data);
        }

        /// <summary>
        /// Calculates Tank Full Rect.
        /// </summary>
        /// <param name="avaliableRect">Control rectangle.</param>
        /// <param name="margin">Control margin.</param>
        /// <returns>Returns Tank Full Rect.</returns>
        private Rect CalculateTankFullRectangle(Rect avaliableRect, Thickness margin)
        {
            // Negative margins count as zero, so the tank rectangle can only shrink inside the
            // available area. Thickness is a struct, so the caller's margin stays unchanged.
            margin.Left = System.Math.Max(margin.Left, 0);
            margin.Right = System.Math.Max(margin.Right, 0);
            margin.Top = System.Math.Max(margin.Top, 0);
            margin.Bottom = System.Math.Max(margin.Bottom, 0);

            // When the margins use up the whole extent, the size becomes zero instead of going
            // negative. Example: width 200 with Left 10 and Right 10 gives 180, while Left 150 and
            // Right 60 gives 0.
            double newWidth = (margin.Left + margin.Right) >= avaliableRect.Width ? 0 : avaliableRect.Width - (margin.Left + margin.Right);
            double newHeight = (margin.Top + margin.Bottom) >= avaliableRect.Height ? 0 : avaliableRect.Height - (margin.Top + margin.Bottom);

            // The origin moves by the left and top margins. Example: available (0,0,200,100) with
            // all margins 10 gives (10,10,180,80).
            return new Rect(avaliableRect.Left + margin.Left, avaliableRect.Top + margin.Top, newWidth, newHeight);
        }

        /// <summary>
        /// Calculates all tank geometry rectangles (regular tank Rects and calculated tank Rects).
        /// </summary>
        /// <param name="data">Tank calculated data.</param>
        private void CalculateTankGeometryRectangles(TankData data)
        {
            // Define required variables.
            double transmitterPictureHeightToWidthRatio = 0.001, topShapeHeight = 0, tankHeightAboveSurface, transmitterPictureHeight, transmitterPictureWidth;
            // These values come from AnimatedParameters on every call and are in tank dimension
            // units; the scale derived further down converts them to pixels.
            double tankWidth = data.AnimatedParameters[TankDataKeys.Width].Value;
            double tankHeight = data.AnimatedParameters[TankDataKeys.Height].Value;
            double referenceHeight = data.AnimatedParameters[TankDataKeys.ReferenceHeight].Value;
            double endShapeWidth = 0, topShapeHeightReal = 0, bottomShapeHeight = 0;
            double bottomOffset = data.AnimatedParameters[TankDataKeys.BottomOffset].Value;
            // width starts as the head width in dimension units. It can only grow further down, to
            // keep the transmitter at least about 10 pixels wide.
            double width = TransmitterHeadWidth;
            double tankTotalHeight = 0;

            // if (needed) override transmitter Rect parameters according to transmitter description.
            if (width > 0)
            {
                // The configured ratio is used only when the head width is positive. Otherwise the
                // 0.001 default stays, and the transmitter picture becomes almost flat (height =
                // width × 0.001).
                transmitterPictureHeightToWidthRatio = TransmitterPictureHeightToWidthRatio;
            }

            // Calculate shape side lengths.
            TankShapeType tankShape = data.TankShape;
            // Calculate regular tank side Rects.
            switch (tankShape)
            {
                // This is the only case that sets endShapeWidth, so only horizontal cylinders get
                // non-zero widths for LeftShapeRect and RightShapeRect. Even flat ends get at
                // least 2% of the tank width. Example: a width of 10 gives an end width of at
                // least 0.2.
                case TankShapeType.HorizontalCylinder:
                    // Check if tank end shape is spherical or flat.
                    if (data.TankEndShape != TankEndShapeType.Flat)
                    {
                        // Get end shape width.
                        endShapeWidth = data.AnimatedParameters[TankDataKeys.EndShapeWidth].Value;
                    }

                    // Set end shape min width.
                    endShapeWidth = System.Math.Max(endShapeWidth, tankWidth * 0.02);

                    break;

                // The given width is replaced by the height. Top and bottom shape heights stay 0
                // here, so the middle rectangle fills the space between the zero-height top and
                // bottom shape rectangles.
                case TankShapeType.SphericalTank:
                    // Set tank width equal to tank height.
                    tankWidth = tankHeight;

                    break;

                // Cubical tanks get only a bottom shape, and even a flat bottom gets at least 2%
                // of the tank height. The top shape height stays 0.
                case TankShapeType.CubicalTank:
                    // Set bottom shape height
                    if (data.TankBottomShape != TankBottomShapeType.Flat)
                    {
                        bottomShapeHeight = data.AnimatedParameters[TankDataKeys.BottomShapeHeight].Value;
                    }

                    // Set bottom shape min height.
                    bottomShapeHeight = System.Math.Max(bottomShapeHeight, tankHeight * 0.02);

                    break;

                // Both shape heights are read when they are not flat, and each gets a 2% floor.
                // Example: a tank height of 8 gives at least 0.16 for each.
                case TankShapeType.VerticalCylinder:
                    // Set top shape height.
                    if (data.TankTopShape != TankTopShapeType.Flat)
                    {
                        topShapeHeightReal = data.AnimatedParameters[TankDataKeys.TopShapeHeight].Value;
                    }

                    // Set bottom shape height.
                    if (data.TankBottomShape != TankBottomShapeType.Flat)
                    {
                        bottomShapeHeight = data.AnimatedParameters[TankDataKeys.BottomShapeHeight].Value;
                    }

                    // Limit bottom shape height.
                    bottomShapeHeight = System.Math.Max(bottomShapeHeight, tankHeight * 0.02);

                    // Limit top shape height.
                    topShapeHeightReal = System.Math.Max(topShapeHeightReal, tankHeight * 0.02);

                    break;

                // The 2% floors use the given tank height before it is replaced. After that, the
                // height becomes referenceHeight + bottomOffset and the width becomes half the
                // reference height. Example: reference 6, offset 1 and given height 10 give floors
                // of 0.2, a height of 7 and a width of 3.
                case TankShapeType.Other:
                default:
                    // Limit bottom shape height.
                    bottomShapeHeight = System.Math.Max(bottomShapeHeight, tankHeight * 0.02);

                    // Limit top shape height.
                    topShapeHeightReal = System.Math.Max(topShapeHeightReal, tankHeight * 0.02);

                    // Calculate other parameters.
                    tankHeight = referenceHeight + bottomOffset;
                    tankWidth = referenceHeight * 0.5;

                    break;
            }

            // Adjust all dimensions to be correct.
            referenceHeight = (referenceHeight < 0) ? 0 : referenceHeight;
            // Negative dimensions become 0 here. tankHeight and bottomOffset are not clamped, and
            // bottomOffset may still be negative further down.
            tankWidth = (tankWidth < 0) ? 0 : tankWidth;
            topShapeHeightReal = (topShapeHeightReal < 0) ? 0 : topShapeHeightReal;
            bottomShapeHeight = (bottomShapeHeight < 0) ? 0 : bottomShapeHeight;
            endShapeWidth = (endShapeWidth < 0) ? 0 : endShapeWidth;

            // Adjust minimum tank width.
            tankWidth = System.Math.Max(tankWidth, endShapeWidth * 2);

            // Check if reference height as a shape height is leading.
            double heightCheck = topShapeHeightReal + bottomShapeHeight;

            // Calculate new heights.
            if (heightCheck > tankHeight)
            {
                // When the two shapes need more height than the tank has, the tank grows to their
                // sum, and the reference height grows by the same amount, so the difference
                // between them is kept. Example: shapes 3 + 3 and a tank of 5 give a tank of 6 and
                // a reference height 1 higher.
                referenceHeight += heightCheck - tankHeight;
                // Next, tankHeightAboveSurface = reference + bottomOffset − tankHeight, which can
                // be negative. Example: reference 10, offset 1 and tank 8 give 3. tankTotalHeight
                // is the reference plus any positive offset, but never less than tankHeight.
                tankHeight = heightCheck;
            }

            // Calculate tank height above surface.
            tankHeightAboveSurface = referenceHeight + bottomOffset - tankHeight;

            // Calculate tank above surface top point.
            tankTotalHeight = referenceHeight + ((bottomOffset > 0) ? bottomOffset : 0);

            // Correct total height to take into account tank height.
            tankTotalHeight = System.Math.Max(tankTotalHeight, tankHeight);

            // Ensure minimal transmitter width in pixels.
            if (((TankFullRect.Height > 0) && (tankTotalHeight > 0)))
            {
                // Comparing aspect ratios shows which side will limit the fit. If the tank is
                // relatively wider than TankFullRect, the width is fitted, so one pixel equals
                // tankWidth / TankFullRect.Width units and the minimum is ten of those. Example:
                // tankWidth 4 and a rect width of 400 give 0.1.
                if ((tankWidth / tankTotalHeight) > (TankFullRect.Width / TankFullRect.Height))
                {
                    if (TankFullRect.Width > 10)
                    {
                        width = System.Math.Max(width, tankWidth * (10 / TankFullRect.Width));
                    }
                }
                else
                {
                    // Otherwise the height is the limit. The ratio multiplies and then divides
                    // away, which leaves tankHeight × 10 / TankFullRect.Height. Example:
                    // tankHeight 5 and a rect height of 500 give 0.1. The rect height must be
                    // greater than 10 × ratio for this floor to apply.
                    if (TankFullRect.Height > (transmitterPictureHeightToWidthRatio * 10))
                    {
                        width = System.Math.Max(width, tankHeight * ((transmitterPictureHeightToWidthRatio * 10) / TankFullRect.Height) / transmitterPictureHeightToWidthRatio);
                    }
                }
            }

            // Calculate real transmitter picture width.
            transmitterPictureWidth = width / System.Math.Max(tankWidth, 0.01);

            // Normalize transmitter width.
            transmitterPictureWidth = System.Math.Max(transmitterPictureWidth, 0.001) * tankWidth;

            // Calculate transmitter picture height.
            transmitterPictureHeight = transmitterPictureWidth * transmitterPictureHeightToWidthRatio;

            // Caluclate transmitter pipe height.
            topShapeHeight = (transmitterPictureHeight + tankHeightAboveSurface);

            // Adjust transmitter pipe height to be more than zero.
            topShapeHeight = (topShapeHeight < 0) ? 0 : topShapeHeight;

            // Adjust transmitter pipe height to be not more than transmitter picture height.
            topShapeHeight = (topShapeHeight > transmitterPictureHeight) ? transmitterPictureHeight : topShapeHeight;

            // Adjust tank width according to calculated transmitter width.
            tankWidth = System.Math.Max(tankWidth, width);

            // Prepare root point.
            double fullHeight = tankTotalHeight + topShapeHeight;

            // Prevent zero division.
            if ((fullHeight <= 0) || (TankFullRect.Height <= 0))
            {
                // fullHeight adds topShapeHeight, the part of the transmitter picture that sticks
                // out above the tank. The picture width works out to max(width, 0.001 × tankWidth)
                // when tankWidth ≥ 0.01, and its height is that width × ratio. topShapeHeight is
                // height + tankHeightAboveSurface, clamped to [0, height]. Example: height 0.3 and
                // above −0.1 give 0.2. With nothing to fit, the scale is 0, and later pixel sizes
                // shrink to 0 or to their minimums.
                ValueToPixelsScale = 0;
            }
            else
            {
                // Calculate relation scale between pixels and tank value.
                if ((tankWidth / fullHeight) < (TankFullRect.Width / TankFullRect.Height))
                {
                    // The tank is narrower than the rectangle's aspect, so the height is fitted.
                    // Example: tankWidth 4, fullHeight 10 and a rect of 300×500: 0.4 < 0.6, which
                    // gives 50 pixels per unit.
                    ValueToPixelsScale = TankFullRect.Height / fullHeight;
                }
                else if (tankWidth <= 0)
                {
                    // A zero width on the width-limited branch would divide by zero, so the scale
                    // becomes 0.
                    ValueToPixelsScale = 0;
                }
                else
                {
                    // The width is fitted. Example: tankWidth 10, fullHeight 5 and a rect of
                    // 300×500: 2 > 0.6, which gives 30 pixels per unit.
                    ValueToPixelsScale = TankFullRect.Width / tankWidth;
                }
            }

            // Adjust value to pixels scale to be not negative.
            ValueToPixelsScale = (ValueToPixelsScale < 0) ? 0 : ValueToPixelsScale;

            // Calclating Tank Geometry Rect in pixels.
            Rect rect = new Rect();

            // Make a rough rectangle.
            rect.Width = tankWidth;
            // The height fullHeight − topShapeHeight equals tankTotalHeight, so the rectangle
            // covers the tank and the reference span but not the protruding transmitter. Scale
            // also multiplies the origin, which is still zero. X then centers it horizontally, and
            // Y centers the tank and the topShapeHeight pixels above it as one block: top + (H − h
            // + p)/2. Example: H 500, h 450, p 50 give top + 50.
            rect.Height = fullHeight - topShapeHeight;

            // Scale rectangle according to the value to pixels scale.
            rect.Scale(ValueToPixelsScale, ValueToPixelsScale);

            // Define rectangle X.
            rect.X = (TankFullRect.Left + ((TankFullRect.Width - rect.Width) / 2));

            // Define rectangle Y.
            rect.Y = (TankFullRect.Top + ((TankFullRect.Height - rect.Height + (topShapeHeight * ValueToPixelsScale)) / 2));

            // Define full tank rectangle.
            TankGeometryRect = rect;

            // Make transmitter rectangle.
            double pictureMinimalHeight = 10d * transmitterPictureHeight / transmitterPictureWidth;
            // pictureMinimalHeight equals 10 × the picture ratio, so when the width is raised to
            // its 10-pixel floor, the height floor keeps the same proportion. The transmitter
            // starts 20% in from the tank's left edge, with its top topShapeHeight pixels above
            // TankGeometryRect.
            TransmitterRect = new Rect(TankGeometryRect.X + 0.2 * TankGeometryRect.Width, TankGeometryRect.Y - topShapeHeight * ValueToPixelsScale, System.Math.Max(10, transmitterPictureWidth * ValueToPixelsScale), System.Math.Max(pictureMinimalHeight, transmitterPictureHeight * ValueToPixelsScale));

            // Make tank top rectangle.
            TopShapeRect = new Rect(TankGeometryRect.X, TankGeometryRect.Y + (ValueToPixelsScale * System.Math.Max(tankHeightAboveSurface, 0)), TankGeometryRect.Width, ValueToPixelsScale * topShapeHeightReal);

            // Make tank bottom rectangle.
            BottomShapeRect = new Rect(TankGeometryRect.X, TankGeometryRect.Bottom + (ValueToPixelsScale * ((System.Math.Min(bottomOffset, 0)) - bottomShapeHeight)), TankGeometryRect.Width, ValueToPixelsScale * bottomShapeHeight);

            // TopShapeRect (above) starts max(tankHeightAboveSurface, 0) units below the geometry
            // top. BottomShapeRect ends at the geometry bottom, raised by any negative
            // bottomOffset. ZeroLevel is raised above the bottom by a positive offset only.
            // Example: bottom 450, offset 1 and scale 50 give 400.
            ZeroLevel = TankGeometryRect.Bottom - ((bottomOffset > 0) ? bottomOffset : 0) * ValueToPixelsScale;

            // Non-inverted values count upward from ZeroLevel, because screen y decreases upward.
            // Inverted values are pixel distances below TransmitterRect.Bottom. Example: ZeroLevel
            // 400, level 2 and scale 50 give 300. These positions are not clamped; MakeTankProduct
            // uses clamped copies.
            if (!data.IsLevelInverted)
            {
                // Calculate surface level.
                SurfacePosition = ZeroLevel - (data.AnimatedParameters[TankDataKeys.Level].Value * ValueToPixelsScale);

                // Calculate adjusted level.
                AdjustedLevelPosition = ZeroLevel - (data.AnimatedParameters[TankDataKeys.AdjustedLevel].Value * ValueToPixelsScale);

                // Calculate perc range level.
                PercRangeLevelPosition = ZeroLevel - (data.PercRangeLevel * ValueToPixelsScale);
            }
            else
            {
                // Calculate surface level.
                SurfacePosition = TransmitterRect.Bottom + (data.AnimatedParameters[TankDataKeys.Level].Value * ValueToPixelsScale);

                // Calculate adjusted level.
                AdjustedLevelPosition = TransmitterRect.Bottom + (data.AnimatedParameters[TankDataKeys.AdjustedLevel].Value * ValueToPixelsScale);

                // Calculate perc range level.
                PercRangeLevelPosition = TransmitterRect.Bottom + (data.PercRangeLevel * ValueToPixelsScale);
            }

            // Calculate end shape width in pixels.
            double endShapeWidthPx = endShapeWidth * ValueToPixelsScale;

            // Make tank side rectangles.
            LeftShapeRect = new Rect(TankGeometryRect.X, TopShapeRect.Y, endShapeWidthPx, System.Math.Max(BottomShapeRect.Bottom - TopShapeRect.Top, 0));
            // Both side rectangles span from TopShapeRect.Top to BottomShapeRect.Bottom, with the
            // height clamped at 0. Their width is endShapeWidth in pixels, which is 0 for every
            // shape except horizontal cylinders. The right one sits flush with the geometry's
            // right edge.
            RightShapeRect = new Rect(TankGeometryRect.Right - endShapeWidthPx, TopShapeRect.Y, endShapeWidthPx, System.Math.Max(BottomShapeRect.Bottom - TopShapeRect.Top, 0));
        }

        /// <summary>
        /// Calculates tank middle rectangle.
        /// </summary>
        private void CalculateTankMiddleRectangle()
        {
            // Create new tank middle rectangle.
            TankMiddleRect = new Rect(LeftShapeRect.Right - 0.5, TopShapeRect.Bottom - 0.5, System.Math.Max(RightShapeRect.Left - LeftShapeRect.Right, 0) + 1, System.Math.Max(BottomShapeRect.Top - TopShapeRect.Bottom, 0) + 1);

            // Calculate tank middle point.
            TankCenter = new Point(TankMiddleRect.Left + (TankMiddleRect.Width / 2), TankMiddleRect.Top + (TankMiddleRect.Height / 2));
        }

        /// <summary>
        /// Makes tank geometry.
        /// </summary>
        /// <param name="data">Tank data.</param>
        private void MakeTankGeometry(TankData data)
        {
            // Spheres get an ellipse that fills TankMiddleRect and return early, so this geometry
            // is not frozen and no StreamGeometry is built. TankMiddleRect reaches 0.5 px past the
            // shape rectangles on each side.
            if (data.TankShape == TankShapeType.SphericalTank)
            {
                TankGeometry = new EllipseGeometry(TankMiddleRect);
                return;
            }

            // With EvenOdd, regions enclosed an odd number of times are filled.
            StreamGeometry tankGeometry = new StreamGeometry
            {
                FillRule = FillRule.EvenOdd
            };

            // Disposing the context at the end of the using block commits the figure into the
            // geometry, which has to happen before Freeze.
            using (StreamGeometryContext stream = tankGeometry.Open())
            {
                // The horizontal outline runs from the middle top-left across the top. The right
                // cap goes from near RightShapeRect's top-left down to its bottom-left, the
                // outline runs back along the bottom, and the left cap rises to LeftShapeRect's
                // top-right. The closed figure then joins back to the start.
                if (data.TankShape == TankShapeType.HorizontalCylinder)
                {
                    stream.BeginFigure(this.TankMiddleRect.TopLeft, true, true);
                    stream.LineTo(this.TankMiddleRect.TopRight, true, true);

                    // Only Dome ends get the curved cap. Every other end type gets the flat cap
                    // with rounded corners, even though endShapeWidth was read from data for any
                    // type that is not flat.
                    if (data.TankEndShape == TankEndShapeType.Dome)
                    {
                        this.DrawDomeToContext(stream, this.RightShapeRect, true, true);
                        stream.LineTo(this.TankMiddleRect.BottomLeft, true, true);
                        this.DrawDomeToContext(stream, this.LeftShapeRect, false, true);
                    }
                    else
                    {
                        this.DrawFlatToContext(stream, this.RightShapeRect, true, true);
                        stream.LineTo(this.TankMiddleRect.BottomLeft, true, true);
                        this.DrawFlatToContext(stream, this.LeftShapeRect, false, true);
                    }
                }
                else
                {
                    // Vertical cylinders, cubical tanks and Other go this way: up the left side,
                    // the top cap ending at TopShapeRect.BottomRight, down to the middle
                    // bottom-right, and the bottom cap ending at BottomShapeRect.TopLeft. Closing
                    // the figure joins it back to the start.
                    stream.BeginFigure(this.TankMiddleRect.BottomLeft, true, true);
                    stream.LineTo(this.TankMiddleRect.TopLeft, true, true);

                    // Check top shape.
                    if ((data.TankShape == TankShapeType.VerticalCylinder) && (data.TankTopShape != TankTopShapeType.Flat))
                    {
                        // Dome and cone tops apply only to vertical cylinders; cubical tanks and
                        // Other get the flat top in the else branch.
                        if (data.TankTopShape == TankTopShapeType.Dome)
                        {
                            this.DrawDomeToContext(stream, this.TopShapeRect, true, false);
                        }
                        else
                        {
                            this.DrawConeToContext(stream, this.TopShapeRect, true);
                        }
                    }
                    else
                    {
                        this.DrawFlatToContext(stream, this.TopShapeRect, true, false);
                    }

                    stream.LineTo(this.TankMiddleRect.BottomRight, true, true);

                    // Check bottom shape.
                    if (data.TankShape == TankShapeType.Other)
                    {
                        // Other gets a flat bottom whatever its bottom shape type is.
                        this.DrawFlatToContext(stream, this.BottomShapeRect, false, false);
                    }
                    else if (data.TankBottomShape == TankBottomShapeType.Conical)
                    {
                        // A conical bottom applies to every remaining shape, cubical tanks
                        // included.
                        this.DrawConeToContext(stream, this.BottomShapeRect, false);
                    }
                    else if ((data.TankBottomShape == TankBottomShapeType.Dome) && (data.TankShape == TankShapeType.VerticalCylinder))
                    {
                        // Dome bottoms are drawn only for vertical cylinders; a cubical tank with
                        // a Dome bottom falls through to the flat branch.
                        this.DrawDomeToContext(stream, this.BottomShapeRect, false, false);
                    }
                    else if (data.TankBottomShape == TankBottomShapeType.FlatInclined)
                    {
                        // The flag is true only for vertical cylinders and selects the variant
                        // where two slopes meet at the top middle; other shapes get a floor
                        // inclined on one side.
                        this.DrawInclinedToContext(stream, this.BottomShapeRect, data.TankShape == TankShapeType.VerticalCylinder);
                    }
                    else
                    {
                        this.DrawFlatToContext(stream, this.BottomShapeRect, false, false);
                    }
                }
            }

            // Freezing makes the geometry read-only, so it can be used from other threads and
            // skips change tracking.
            tankGeometry.Freeze();
            this.TankGeometry = tankGeometry;
        }

        /// <summary>
        /// Draws dome into geometry.
        /// </summary>
        /// <param name="ctx">Geometry conext reference.</param>
        /// <param name="area">Area to draw into.</param>
        /// <param name="isUp">Shape orientation.</param>
        /// <param name="isRotated">True if drawing horizontally.</param>
        private void DrawDomeToContext(StreamGeometryContext ctx, Rect area, bool isUp, bool isRotated)
        {
            // Each branch draws two cubic Béziers that trace a half-oval across the area, with the
            // inner control points set 9% in from the corners (example: 9 px for a 100-px side).
            // The arc starts at the current point, which callers place on the starting corner.
            double centerHorizontal = area.Left + (area.Width / 2);
            double centerVertical = area.Top + (area.Height / 2);

            // The endpoints per orientation are: up upright, bottom-left to top center to
            // bottom-right; up rotated, top-left to right middle to bottom-left.
            if (isUp)
            {
                if (isRotated)
                {
                    ctx.BezierTo(
                    new Point(centerHorizontal, area.Top), // Top
                    new Point(area.Right, area.Top + (0.09 * area.Height)), // Right Up
                    new Point(area.Right, centerVertical), // Right
                    true,
                    true);

                    ctx.BezierTo(
                    new Point(area.Right, area.Bottom - (0.09 * area.Height)), // Right Down
                    new Point(centerHorizontal, area.Bottom), // Bottom Right
                    area.BottomLeft, // Bottom
                    true,
                    true);
                }
                else
                {
                    ctx.BezierTo(
                    new Point(area.Left, centerVertical), // Left
                    new Point(area.Left + (0.09 * area.Width), area.Top), // Left Up
                    new Point(centerHorizontal, area.Top), // Top
                    true,
                    true);

                    ctx.BezierTo(
                    new Point(area.Right - (0.09 * area.Width), area.Top), // Top Right
                    new Point(area.Right, centerVertical), // Right Up
                    area.BottomRight, // Right Bottom
                    true,
                    true);
                }
            }
            else
            {
                // The endpoints per orientation are: down rotated, bottom-right to left middle to
                // top-right; down upright, top-right to bottom center to top-left. The chamber
                // mounting reuses the down upright case.
                if (isRotated)
                {
                    ctx.BezierTo(
                    new Point(centerHorizontal, area.Bottom), // Bottom
                    new Point(area.Left, area.Bottom - (0.09 * area.Height)), // Bottom Left
                    new Point(area.Left, centerVertical), // Left
                    true,
                    true);

                    ctx.BezierTo(
                    new Point(area.Left, area.Top + (0.09 * area.Height)), // Left Up
                    new Point(centerHorizontal, area.Top), // Top Left
                    area.TopRight, // Top
                    true,
                    true);
                }
                else
                {
                    ctx.BezierTo(
                    new Point(area.Right, centerVertical), // Right
                    new Point(area.Right - (0.09 * area.Width), area.Bottom), // Right Bottom
                    new Point(centerHorizontal, area.Bottom), // Bottom
                    true,
                    true);

                    ctx.BezierTo(
                    new Point(area.Left + (0.09 * area.Width), area.Bottom), // Bottom Left
                    new Point(area.Left, centerVertical), // Left Bottom
                    area.TopLeft, // Left Top
                    true,
                    true);
                }
            }
        }

        /// <summary>
        /// Draws flat shape into geometry.
        /// </summary>
        /// <param name="ctx">Geometry conext reference.</param>
        /// <param name="area">Area to draw into.</param>
        /// <param name="isUp">Shape orientation.</param>
        /// <param name="isRotated">True if drawing horizontally.</param>
        private void DrawFlatToContext(StreamGeometryContext ctx, Rect area, bool isUp, bool isRotated)
        {
            // Uses the same start and end corners as DrawDomeToContext for each orientation, but
            // the far edge is straight: a short curve to a point 3.6% in, a line to 3.6% from the
            // other end, then a curve to the end corner.
            double centerHorizontal = area.Left + (area.Width / 2);
            double centerVertical = area.Top + (area.Height / 2);

            // Dome rise.
            double domeRise = 0.02;

            if (isUp)
            {
                if (isRotated)
                {
                    ctx.BezierTo(
                    new Point(centerHorizontal, area.Top), // Top
                    new Point(area.Right, area.Top + (domeRise * area.Height)), // Right Up
                    new Point(area.Right, area.Top + (0.036 * area.Height)), // Right
                    true,
                    true);

                    // The straight run stays on the right edge, so the rotated flat cap is a
                    // vertical side whose corners bend over the full area width.
                    ctx.LineTo(
                    new Point(area.Right, area.Bottom - (0.036 * area.Height)), // Right Down
                    true,
                    true);

                    ctx.BezierTo(
                    new Point(area.Right, area.Bottom - (domeRise * area.Height)), // Right Down
                    new Point(centerHorizontal, area.Bottom), // Bottom Right
                    area.BottomLeft, // Bottom
                    true,
                    true);
                }
                else
                {
                    ctx.BezierTo(
                    new Point(area.Left, centerVertical), // Left
                    new Point(area.Left + (domeRise * area.Width), area.Top), // Left Up
                    new Point(area.Left + (0.036 * area.Width), area.Top), // Top
                    true,
                    true);

                    ctx.LineTo(
                    new Point(area.Right - (0.036 * area.Width), area.Top), // Top Right
                    true,
                    true);

                    ctx.BezierTo(
                    new Point(area.Right - (domeRise * area.Width), area.Top), // Left Up
                    new Point(area.Right, centerVertical), // Right
                    area.BottomRight, // Bottom
                    true,
                    true);
                }
            }
            else
            {
                if (isRotated)
                {
                    ctx.BezierTo(
                    new Point(centerHorizontal, area.Bottom), // Bottom
                    new Point(area.Left, area.Bottom - (domeRise * area.Height)), // Bottom Left
                    new Point(area.Left, area.Bottom - (0.036 * area.Height)), // Left
                    true,
                    true);

                    ctx.LineTo(
                    new Point(area.Left, area.Top + (0.036 * area.Height)), // Left Up
                    true,
                    true);

                    ctx.BezierTo(
                    new Point(area.Left, area.Top + (domeRise * area.Height)), // Left Up.
                    new Point(centerHorizontal, area.Top), // Top
                    area.TopRight, // Right Up
                    true,
                    true);
                }
                else
                {
                    ctx.BezierTo(
                    new Point(area.Right, centerVertical), // Right
                    new Point(area.Right - (domeRise * area.Width), area.Bottom), // Right Bottom
                    new Point(area.Right - (0.036 * area.Width), area.Bottom), // Bottom
                    true,
                    true);

                    ctx.LineTo(
                    new Point(area.Left + (0.036 * area.Width), area.Bottom), // Bottom Left
                    true,
                    true);

                    ctx.BezierTo(
                    new Point(area.Left + (domeRise * area.Width), area.Bottom), // Bottom Left
                    new Point(area.Left, centerVertical), // Left Bottom
                    area.TopLeft, // Left Top
                    true,
                    true);
                }
            }
        }

        /// <summary>
        /// Draws cone into geometry.
        /// </summary>
        /// <param name="ctx">Geometry conext reference.</param>
        /// <param name="area">Area to draw into.</param>
        /// <param name="isUp">Shape orientation.</param>
        private void DrawConeToContext(StreamGeometryContext ctx, Rect area, bool isUp)
        {
            // The outline runs from the current corner straight to the apex at the middle of the
            // top edge (up) or the bottom edge (down). It ends at BottomRight (up) or TopLeft
            // (down), the same endpoints the dome and flat helpers use.
            ctx.LineTo(
                new Point(area.Left + (area.Width / 2), isUp ? area.Top : area.Bottom),
                true,
                true);

            ctx.LineTo(
                isUp ? area.BottomRight : area.TopLeft,
                true,
                true);
        }

        /// <summary>
        /// Draws inclined bottom shape into geometry.
        /// </summary>
        /// <param name="ctx">Geometry conext reference.</param>
        /// <param name="area">Area to draw into.</param>
        /// <param name="isCone">is bottom shape flatinclined</param>
        private void DrawInclinedToContext(StreamGeometryContext ctx, Rect area, bool isCone)
        {
            // The outline starts from the current point near the area's top-right and ends at
            // TopLeft. inclineWidth is the 3.8% inset used for the rounded bottom corners.
            // Example: an area 100 wide gives a 3.8-px inset.
            double centerHorizontal = area.Left + (area.Width / 2);
            double inclineWidth = 0.038 * area.Width;
            if (isCone)
            {
                // The cone variant has a rounded corner down to the bottom near the right, a
                // straight line up to the top center, a line down to the bottom near the left, and
                // a curve back up to TopLeft, so two slopes meet at the top middle.
                ctx.BezierTo(
                    area.BottomRight,
                    new Point(area.Right - (0.02 * area.Width), area.Bottom),
                    new Point(area.Right - inclineWidth, area.Bottom),
                    true,
                    true);

                ctx.LineTo(
                    new Point(centerHorizontal, area.Top),
                    true,
                    true);

                ctx.LineTo(
                    new Point(area.Left + inclineWidth, area.Bottom),
                    true,
                    true);

                ctx.BezierTo(
                    area.BottomLeft,
                    new Point(area.Left, area.Bottom - (0.1 * area.Height)),
                    area.TopLeft,
                    true,
                    true);
            }
            else
            {
                // The right side goes down to 14% above the bottom, then curves into the bottom
                // 3.8% in. A diagonal rises to 14% below the top near the left, and a final curve
                // reaches TopLeft. Example: an area 100×20 gives 2.8 and 1.4 px offsets.
                double inclineHeightBegin = 0.14 * area.Height;
                double inclineHeight = 0.07 * area.Height;

                ctx.LineTo(
                    new Point(area.Right, area.Bottom - inclineHeightBegin),
                    true,
                    true);

                ctx.BezierTo(
                    new Point(area.Right, area.Bottom - inclineHeight),
                    area.BottomRight,
                    new Point(area.Right - inclineWidth, area.Bottom),
                    true,
                    true);

                ctx.LineTo(
                    new Point(area.Left + inclineWidth, area.Top + inclineHeightBegin),
                    true,
                    true);

                ctx.BezierTo(
                    new Point(area.Left + (0.02 * area.Width), area.Top + inclineHeightBegin),
                    new Point(area.Left, area.Top + inclineHeight),
                    area.TopLeft,
                    true,
                    true);
            }
        }

        /// <summary>
        /// Makes tank mounting.
        /// </summary>
        /// <param name="data">Mounting data.</param>
        private void MakeTankMounting(TankData data)
        {
            TankMountingTypeType type = data.TankMountingType;
            // Any mounting type other than the three below leaves the list empty, and later steps
            // check that through Count.
            TankMountingGeometries.Clear();

            if (type == TankMountingTypeType.Nozzle)
            {
                Geometry geometry = null;
                // Runs only when the transmitter's bottom is at or above the middle rectangle's
                // top. The column under the transmitter, down to TankCenter.Y, minus the tank
                // outline, leaves the stretch between the transmitter and the tank wall.
                // Rect(Point, Point) orders the corners itself.
                if (TransmitterRect.Bottom <= TankMiddleRect.Top)
                {
                    Rect rect = new Rect(TransmitterRect.BottomLeft, new Point(TransmitterRect.Right, TankCenter.Y));
                    geometry = new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(rect), TankGeometry);
                }

                // When that result is missing or has no area, the fallback intersects the column
                // between the transmitter bottom and TopShapeRect.Top with the outline instead.
                if ((geometry == null) || geometry.IsEmpty() || (geometry.Bounds.IsEmpty))
                {
                    Rect rect = new Rect(TransmitterRect.BottomLeft, new Point(TransmitterRect.Right, TopShapeRect.Top));
                    geometry = new CombinedGeometry(GeometryCombineMode.Intersect, new RectangleGeometry(rect), TankGeometry);
                }

                // Add drawing geometry.
                if (geometry != null)
                {
                    TankMountingGeometries.Add(geometry);
                }
            }
            else if (type == TankMountingTypeType.Chamber)
            {
                // The body is one pipe stroke narrower than the transmitter and starts half a
                // stroke in, so it is centered under the transmitter.
                double chamberWidth = System.Math.Max(TransmitterRect.Width - TankPipeStrokeThickness, 0);
                double chamberHeight = chamberWidth / 2;
                double chamberToTankHeight = TankGeometryRect.Bottom - TransmitterRect.Bottom;

                // The gap down to the tank bottom is split between the body and a bottom dome that
                // is half the chamber width tall, unless the width exceeds the gap; then both get
                // half the gap. Example: width 40 and gap 200 give a dome of 20 and a body of 180;
                // a gap of 30 gives 15 and 15.
                if (chamberWidth > chamberToTankHeight)
                {
                    chamberHeight = chamberToTankHeight / 2;
                    chamberToTankHeight = chamberHeight;
                }
                else
                {
                    chamberToTankHeight -= chamberHeight;
                }

                // Prepare chamber rectangle.
                Rect chamberRect = new Rect(TransmitterRect.Left + (TankPipeStrokeThickness / 2), TransmitterRect.Bottom, chamberWidth, chamberToTankHeight);
                Rect chamberBottom = new Rect(chamberRect.Left, chamberRect.Bottom, chamberRect.Width, chamberHeight);

                StreamGeometry chamberGeometry = new StreamGeometry
                {
                    FillRule = FillRule.EvenOdd
                };

                using (StreamGeometryContext stream = chamberGeometry.Open())
                {
                    // The outline has three sides of the body. The downward dome runs from
                    // chamberBottom's top-right to its top-left, which is the body's bottom-left
                    // where the figure began.
                    stream.BeginFigure(chamberRect.BottomLeft, true, true);
                    stream.LineTo(chamberRect.TopLeft, true, true);
                    stream.LineTo(chamberRect.TopRight, true, true);
                    stream.LineTo(chamberRect.BottomRight, true, true);

                    // Add bottom dome.
                    DrawDomeToContext(stream, chamberBottom, false, false);
                }

                chamberGeometry.Freeze();
                TankMountingGeometries.Add(chamberGeometry);

                // Prepare pipe Rects.
                double pipeWidthHeight = System.Math.Min(chamberWidth * 0.5, chamberToTankHeight * 0.1);

                // The pipe side is the smaller of half the chamber width and 10% of the body
                // height. The vertical inset from the middle rectangle's edges is 25% of its
                // height for spheres and 5% otherwise. Example: a middle height of 200 gives 10
                // px.
                double variableHeight = data.TankShape == TankShapeType.SphericalTank ? 0.25 * TankMiddleRect.Height : 0.05 * TankMiddleRect.Height;

                // Add upper pipe drawer.
                Rect pipeRect = new Rect(chamberRect.Right, TankMiddleRect.Top + variableHeight, pipeWidthHeight, pipeWidthHeight);
                // The upper pipe sits just right of the chamber, below the middle top by the
                // inset.
                TankMountingGeometries.Add(DrawPipe(pipeRect));

                // Add lower pipe drawer.
                pipeRect = new Rect(chamberRect.Right, TankMiddleRect.Bottom - (variableHeight + pipeWidthHeight), pipeWidthHeight, pipeWidthHeight);
                // The lower pipe's top is placed so that its bottom edge lies the inset above the
                // middle bottom.
                TankMountingGeometries.Add(DrawPipe(pipeRect));
            }
            else if (type == TankMountingTypeType.StillPipe)
            {
                // Make stillpipe rect.
                Rect stillpipeRect = new Rect(new Point(TankGeometryRect.Left, TankCenter.Y), TankGeometryRect.BottomRight);
                // The box covering the lower half of TankGeometryRect grows by 0.8 px on every
                // side before the outline is subtracted.
                stillpipeRect.Inflate(0.8, 0.8);

                double chamberWidth = System.Math.Max(TransmitterRect.Width - TankPipeStrokeThickness, 0);
                // The column runs from the transmitter bottom all the way to the geometry bottom,
                // with the same half-stroke inset as the chamber.
                double chamberHeight = TankGeometryRect.Bottom - TransmitterRect.Bottom;

                // Prepare additional pipe.
                Rect chamberRect = new Rect(TransmitterRect.Left + (TankPipeStrokeThickness / 2), TransmitterRect.Bottom, chamberWidth, chamberHeight);

                // The grown box minus the tank outline leaves only the slivers of the lower half
                // that lie outside the tank.
                Geometry additionalPipe = new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(stillpipeRect), TankGeometry);
                // The column minus those slivers keeps the part of the pipe that is inside the
                // tank in its lower half, while keeping its full length above the center.
                Geometry stillpipeGeometry = new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(chamberRect), additionalPipe);
                stillpipeGeometry.Freeze();

                TankMountingGeometries.Add(stillpipeGeometry);
            }
        }

        /// <summary>
        /// Makes pipe geometry.
        /// </summary>
        /// <param name="area">Reference area.</param>
        /// <returns>Returns Geometry.</returns>
        private Geometry DrawPipe(Rect area)
        {
            // The figure starts at the area's bottom-left, rises to 30% below the top, slants to
            // 60% across the top edge, then arcs clockwise with radii one tenth of the area to a
            // point 85% across and 60% down. Closing the figure returns to the start.
            StreamGeometry pipe = new StreamGeometry
            {
                FillRule = FillRule.EvenOdd
            };

            using (StreamGeometryContext stream = pipe.Open())
            {
                stream.BeginFigure(area.BottomLeft, true, true);
                stream.LineTo(new Point(area.Left, area.Top + (0.3 * area.Height)), true, true);
                stream.LineTo(new Point(area.Left + (0.6 * area.Width), area.Top), true, true);
                Point tmp1 = new Point(area.Left + (0.85 * area.Width), area.Top + (0.6 * area.Height));
                stream.ArcTo(tmp1, new Size((area.Width / 10d), (area.Height / 10d)), 0, false, SweepDirection.Clockwise, true, true);
            }

            pipe.Freeze();
            return pipe;
        }

        /// <summary>
        /// Makes tank product related geometry.
        /// </summary>
        /// <param name="data">Tank data.</param>
        private void MakeTankProduct(TankData data)
        {
            double surfaceLevel, adjustedLevel;
            // middleTankWidth is half the geometry width and sets the width of the half-width
            // product rectangles.
            double middleTankWidth = TankGeometryRect.Width / 2;

            // Calculate level surface.
            if (!data.IsLevelInverted)
            {
                // Uses the same formulas as SurfacePosition and AdjustedLevelPosition, but Min
                // keeps each level from going below the geometry bottom. This keeps the product
                // rectangle heights at zero or more.
                surfaceLevel = System.Math.Min(ZeroLevel - (data.AnimatedParameters[TankDataKeys.Level].Value * ValueToPixelsScale), TankGeometryRect.Bottom);

                // Calculate adjusted level surface.
                adjustedLevel = System.Math.Min(ZeroLevel - (data.AnimatedParameters[TankDataKeys.AdjustedLevel].Value * ValueToPixelsScale), TankGeometryRect.Bottom);
            }
            else
            {
                // Inverted levels are pixel distances below the transmitter bottom, clamped at the
                // geometry bottom.
                surfaceLevel = System.Math.Min(TransmitterRect.Bottom + (data.AnimatedParameters[TankDataKeys.Level].Value * ValueToPixelsScale), TankGeometryRect.Bottom);

                // Calculate adjusted level surface.
                adjustedLevel = System.Math.Min(TransmitterRect.Bottom + (data.AnimatedParameters[TankDataKeys.AdjustedLevel].Value * ValueToPixelsScale), TankGeometryRect.Bottom);
            }

            // Make tank product rectangles.
            Rect productRect = new Rect(TankGeometryRect.Left, surfaceLevel, TankGeometryRect.Width, TankGeometryRect.Bottom - surfaceLevel);
            // The left half runs from the adjusted level down to the bottom.
            Rect productRectHalf = new Rect(TankGeometryRect.Left, adjustedLevel, middleTankWidth, TankGeometryRect.Bottom - adjustedLevel);
            // The full-width lower half runs from TankCenter.Y down and does not depend on any
            // level value.
            Rect productRectHalf2 = new Rect(new Point(TankGeometryRect.Left, TankCenter.Y), TankGeometryRect.BottomRight);
            // The right half runs from the surface level down; each rectangle is later intersected
            // with the outline.
            Rect productRectHalf3 = new Rect(new Point(productRect.Right - middleTankWidth, productRect.Top), productRect.BottomRight);

            // Clear old data.
            TankProductGeometries.Clear();

            // Standard Tank
            TankProductGeometries.Add(new CombinedGeometry(
                GeometryCombineMode.Intersect,
                TankGeometry,
                new RectangleGeometry(productRect)));

            // Agitated Tank
            TankProductGeometries.Add(new CombinedGeometry(
                GeometryCombineMode.Intersect,
                TankGeometry,
                new RectangleGeometry(productRectHalf2)));

            // Movable Tank
            TankProductGeometries.Add(new CombinedGeometry(
                GeometryCombineMode.Intersect,
                TankGeometry,
                new RectangleGeometry(productRectHalf3)));

            // Add last Agitated Tank.
            TankProductGeometries.Add(new CombinedGeometry(
                GeometryCombineMode.Intersect,
                TankGeometry,
                new RectangleGeometry(productRectHalf)));

            // Add some more through mounting geometries to invisible Agitated Tank.
            if (TankMountingGeometries.Count > 0)
            {
                // Still Pipe.
                TankProductGeometries.Add(new CombinedGeometry(
                GeometryCombineMode.Intersect,
                TankMountingGeometries[0],
                new RectangleGeometry(productRect)));

                // The mounting entries use only TankMountingGeometries[0], which is the chamber
                // body for a Chamber mounting. The list holds four or seven entries in the order
                // of these Add calls, so anything that reads it by position depends on this order.
                TankProductGeometries.Add(new CombinedGeometry(
                    GeometryCombineMode.Intersect,
                    TankMountingGeometries[0],
                    new RectangleGeometry(productRectHalf)));

                // Movable Tank stillPipe.
                TankProductGeometries.Add(new CombinedGeometry(
                    GeometryCombineMode.Intersect,
                    TankMountingGeometries[0],
                    new RectangleGeometry(productRectHalf2)));
            }
        }

        /// <summary>
        /// Makes ranges geometry.
        /// </summary>
        /// <param name="data">Tank data.</param>
        private void MakeRanges(TankData data)
        {
            // Range lines reach 10 px plus the outline stroke past each side of the tank
            // rectangle.
            double rangeToTankLeftOffset = TankGeometryRect.Left - 10 - TankOutlineStrokeThickness;
            double rangeToTankRightOffset = TankGeometryRect.Right + 10 + TankOutlineStrokeThickness;
            double range0Level = 0, range100Level = 0;

            if (data.IsRangeInverted)
            {
                // Inverted range values are pixel distances below the transmitter bottom, using
                // the same rule as inverted levels.
                range0Level = TransmitterRect.Bottom + (data.AnimatedParameters[TankDataKeys.Range0].Value * ValueToPixelsScale);
                range100Level = TransmitterRect.Bottom + (data.AnimatedParameters[TankDataKeys.Range100].Value * ValueToPixelsScale);
            }
            else
            {
                // Non-inverted range values count upward from ZeroLevel. Example: ZeroLevel 400,
                // Range0 1, Range100 6 and scale 50 give 350 and 100.
                range0Level = ZeroLevel - (data.AnimatedParameters[TankDataKeys.Range0].Value * ValueToPixelsScale);
                range100Level = ZeroLevel - (data.AnimatedParameters[TankDataKeys.Range100].Value * ValueToPixelsScale);
            }

            // Limit range to min/max.
            range0Level = System.Math.Min(System.Math.Max(range0Level, 10), AvailableRect.Height - 10);
            // Both lines are kept between 10 px from the top and 10 px from the bottom of
            // AvailableRect's height. Example: a height of 300 limits them to [10, 290].
            range100Level = System.Math.Min(System.Math.Max(range100Level, 10), AvailableRect.Height - 10);

            // Clear old data.
            TankRangeGeometries.Clear();

            // Add upper range geometries.
            TankRangeGeometries.Add(new LineGeometry(new Point(rangeToTankLeftOffset, range0Level), new Point(rangeToTankRightOffset, range0Level)));
            // Index 1 dims the area from the range-0 line. For inverted ranges it dims toward the
            // top, otherwise toward the bottom, so only the area outside the range is dimmed.
            TankRangeGeometries.Add(MakeDimmedArea(range0Level, data.IsRangeInverted, data));

            // Add lower range geometries.
            TankRangeGeometries.Add(new LineGeometry(new Point(rangeToTankLeftOffset, range100Level), new Point(rangeToTankRightOffset, range100Level)));
            // Index 3 dims the area from the range-100 line toward the opposite side from index 1.
            TankRangeGeometries.Add(MakeDimmedArea(range100Level, !data.IsRangeInverted, data));
        }

        /// <summary>
        /// Makes dimmed area geometry.
        /// </summary>
        /// <param name="levelLimit">Level to which dim is required.</param>
        /// <param name="top">true if should be dimed from top</param>
        /// <param name="data">Tank data.</param>
        /// <returns>Returns geometry.</returns>
        private Geometry MakeDimmedArea(double levelLimit, bool top, TankData data)
        {
            Rect dimmedRect;
            // The dim rectangle runs from the geometry's top or bottom edge to the level at the
            // right edge. Rect(Point, Point) orders the corners, so a level beyond that edge still
            // gives a strip.
            Point rightPoint = new Point(TankGeometryRect.Right, levelLimit);

            // Check Dimmed points.
            if (top)
            {
                dimmedRect = new Rect(TankGeometryRect.TopLeft, rightPoint);
            }
            else
            {
                dimmedRect = new Rect(TankGeometryRect.BottomLeft, rightPoint);
            }

            // Make dimmed geometry.
            Geometry tankGeometryCorrect = TankGeometry;

            // For Chamber and StillPipe mountings, the first mounting geometry is unioned with the
            // outline, so dimming also covers the chamber or pipe. Nozzle mountings and the pipes
            // are left out.
            if (TankMountingGeometries.Count > 0)
            {
                if ((data.TankMountingType == TankMountingTypeType.Chamber) || (data.TankMountingType == TankMountingTypeType.StillPipe))
                {
                    tankGeometryCorrect = new CombinedGeometry(GeometryCombineMode.Union, TankGeometry, TankMountingGeometries[0]);
                }
            }

            // Intersecting with the rectangle limits the dimmed area to the tank, plus any
            // mounting that was included, on one side of the level.
            Geometry dimmedArea = new CombinedGeometry(
                GeometryCombineMode.Intersect,
                tankGeometryCorrect,
                new RectangleGeometry(dimmedRect));

            // Add geometry.
            return dimmedArea;
        }
    }
}
