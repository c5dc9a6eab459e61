using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls.Chart
{
    /// <summary>
    /// Ось графика: диапазон значений от <see cref="Start"/> до <see cref="End"/>, ее место на прямоугольнике осей,
    /// подпись и увеличенный участок (<see cref="ZoomedAxis"/>).
    /// </summary>
    public class VisualAxis
    {
        #region Fields

        /// <summary>
        /// Длина засечки деления в пикселях.
        /// </summary>
        private const double TickLength = 5.0;

        /// <summary>
        /// Размер шрифта подписей оси.
        /// </summary>
        private const double FontSize = 11.0;

        /// <summary>
        /// Shared by all axes; tick labels and the axis label always use this face at FontSize.
        /// </summary>
        private static readonly Typeface LabelTypeface = new Typeface("Verdana");

        /// <summary>
        /// Желаемое число делений оси.
        /// </summary>
        private readonly int ticksCount;

        /// <summary>
        /// Угол прямоугольника осей, в котором находится начало оси.
        /// </summary>
        private readonly AxisStartPosition startPosition;

        /// <summary>
        /// Направление оси.
        /// </summary>
        private readonly Orientation orientation;

        /// <summary>
        /// Признак того, что значения растут от начала оси к ее концу (задается при создании оси и сохраняется при ее обновлении).
        /// </summary>
        private readonly bool isForward;

        /// <summary>
        /// Начало увеличенного участка: доля длины оси, считая от ее начала.
        /// </summary>
        private double zoomStartFraction;

        /// <summary>
        /// Конец увеличенного участка: доля длины оси, считая от ее начала.
        /// </summary>
        private double zoomEndFraction = 1.0;

        /// <summary>
        /// Увеличенный участок оси; null, если ось не увеличена.
        /// </summary>
        private VisualAxis zoomedAxis;

        #endregion

        #region Constructors

        /// <summary>
        /// Создает ось с указанным диапазоном значений.
        /// </summary>
        /// <param name="start">Значение в начале оси.</param>
        /// <param name="end">Значение в конце оси.</param>
        /// <param name="ticksCount">Желаемое число делений оси.</param>
        /// <param name="startPosition">Угол прямоугольника осей, в котором находится начало оси.</param>
        /// <param name="orientation">Направление оси.</param>
        /// <param name="isVisible">Признак того, что ось отображается.</param>
        public VisualAxis(double start, double end, int ticksCount, AxisStartPosition startPosition, Orientation orientation, bool isVisible)
        {
            this.Start = start;
            this.End = end;
            this.ticksCount = ticksCount;
            this.startPosition = startPosition;
            this.orientation = orientation;
            // Fixed at construction. UpdateAxis does not recompute it, even when the new start is
            // greater than the new end.
            this.isForward = start <= end;
            this.IsVisible = isVisible;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Значение в начале оси.
        /// </summary>
        public double Start { get; private set; }

        /// <summary>
        /// Значение в конце оси.
        /// </summary>
        public double End { get; private set; }

        /// <summary>
        /// Длина диапазона оси (всегда неотрицательная).
        /// </summary>
        public double Range => Math.Abs(this.End - this.Start);

        /// <summary>
        /// Наименьшее значение диапазона оси.
        /// </summary>
        public double MinEdge => Math.Min(this.Start, this.End);

        /// <summary>
        /// Наибольшее значение диапазона оси.
        /// </summary>
        public double MaxEdge => Math.Max(this.Start, this.End);

        /// <summary>
        /// Признак того, что значения растут от начала оси к ее концу.
        /// </summary>
        public bool IsForward => this.isForward;

        /// <summary>
        /// Подпись оси (обычно единица измерения).
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Признак того, что ось отображается.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Признак того, что на оси выбран увеличенный участок.
        /// </summary>
        public bool IsZoomed => this.zoomedAxis != null;

        /// <summary>
        /// Увеличенный (видимый) участок оси; null, если ось не увеличена.
        /// </summary>
        public VisualAxis ZoomedAxis => this.zoomedAxis;

        /// <summary>
        /// Направление оси.
        /// </summary>
        internal Orientation Orientation => this.orientation;

        /// <summary>
        /// Признак того, что начало оси находится у левой стороны прямоугольника осей.
        /// </summary>
        private bool StartsAtLeft => this.startPosition == AxisStartPosition.BottomLeft || this.startPosition == AxisStartPosition.TopLeft;

        /// <summary>
        /// Признак того, что начало оси находится у нижней стороны прямоугольника осей.
        /// </summary>
        private bool StartsAtBottom => this.startPosition == AxisStartPosition.BottomLeft || this.startPosition == AxisStartPosition.BottomRight;

        #endregion

        #region Public methods

        /// <summary>
        /// Задает новый диапазон оси. Увеличенный участок сохраняет свое положение на оси.
        /// </summary>
        /// <param name="start">Значение в начале оси.</param>
        /// <param name="end">Значение в конце оси.</param>
        public void UpdateAxis(double start, double end)
        {
            this.Start = start;
            this.End = end;
            this.UpdateZoomedAxis();
        }

        /// <summary>
        /// Проверяет, лежит ли значение в диапазоне оси.
        /// </summary>
        /// <param name="value">Проверяемое значение.</param>
        /// <param name="tolerance">Допуск, на который значение может выходить за края диапазона.</param>
        public bool IsInRange(double value, double tolerance = 0.0)
        {
            // The tolerance widens both ends; e.g. range 0..10 with tolerance 0.5 accepts -0.5 to
            // 10.5. A NaN value returns false.
            return value >= this.MinEdge - tolerance && value <= this.MaxEdge + tolerance;
        }

        /// <summary>
        /// Ограничивает значение диапазоном оси.
        /// </summary>
        /// <param name="value">Ограничиваемое значение.</param>
        public double LimitToRange(double value)
        {
            // Works for reversed axes through MinEdge and MaxEdge; e.g. axis 10..0 clamps 12 to
            // 10. A NaN value comes back as NaN.
            return Math.Max(this.MinEdge, Math.Min(this.MaxEdge, value));
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Переводит значение оси в координату на прямоугольнике осей (X для горизонтальной оси, Y для вертикальной).
        /// </summary>
        /// <param name="value">Значение оси.</param>
        /// <param name="rect">Прямоугольник осей.</param>
        internal double ToPixel(double value, Rect rect)
        {
            var span = this.End - this.Start;
            // A zero-length axis maps every value to the start edge instead of dividing by zero.
            // The fraction is not clamped, so out-of-range values land outside the rectangle; e.g.
            // axis 0..100 from the left on a rect at X = 40 with width 200 maps 25 to 90.
            var fraction = span == 0.0 ? 0.0 : (value - this.Start) / span;
            if (this.orientation == Orientation.Horizontal)
            {
                return this.StartsAtLeft ? rect.Left + fraction * rect.Width : rect.Right - fraction * rect.Width;
            }

            // Screen Y grows downward, so an axis that starts at the bottom subtracts from Bottom.
            return this.StartsAtBottom ? rect.Bottom - fraction * rect.Height : rect.Top + fraction * rect.Height;
        }

        /// <summary>
        /// Переводит координату на прямоугольнике осей (X для горизонтальной оси, Y для вертикальной) в значение оси.
        /// </summary>
        /// <param name="pixel">Координата.</param>
        /// <param name="rect">Прямоугольник осей.</param>
        internal double FromPixel(double pixel, Rect rect)
        {
            double fraction;
            if (this.orientation == Orientation.Horizontal)
            {
                // Inverse of ToPixel; a zero-size rectangle yields Start.
                fraction = rect.Width == 0.0 ? 0.0 : (this.StartsAtLeft ? pixel - rect.Left : rect.Right - pixel) / rect.Width;
            }
            else
            {
                fraction = rect.Height == 0.0 ? 0.0 : (this.StartsAtBottom ? rect.Bottom - pixel : pixel - rect.Top) / rect.Height;
            }

            // Maps over this axis's own range, so values on a zoomed view come from calling this
            // on ZoomedAxis.
            return this.Start + fraction * (this.End - this.Start);
        }

        /// <summary>
        /// Выбирает увеличенный участок оси по окну увеличения графика.
        /// </summary>
        /// <param name="window">Окно увеличения в долях прямоугольника осей (X слева направо, Y сверху вниз); (0, 0, 1, 1) - без увеличения.</param>
        internal void Zoom(Rect window)
        {
            if (this.orientation == Orientation.Horizontal)
            {
                // Window X runs left to right, so an axis that starts at the right gets mirrored
                // fractions; e.g. window 0.2..0.6 gives 0.4..0.8.
                this.zoomStartFraction = this.StartsAtLeft ? window.Left : 1.0 - window.Right;
                this.zoomEndFraction = this.StartsAtLeft ? window.Right : 1.0 - window.Left;
            }
            else
            {
                // Window Y runs top down, so an axis that starts at the bottom is mirrored; e.g.
                // Top 0.1 and Bottom 0.5 give 0.5..0.9.
                this.zoomStartFraction = this.StartsAtBottom ? 1.0 - window.Bottom : window.Top;
                this.zoomEndFraction = this.StartsAtBottom ? 1.0 - window.Top : window.Bottom;
            }

            // A window covering (0, 0, 1, 1) or more clears the zoom.
            this.UpdateZoomedAxis();
        }

        /// <summary>
        /// Рисует ось на стороне прямоугольника осей: линию, деления с подписями значений и подпись оси.
        /// </summary>
        /// <param name="dc">Контекст рисования.</param>
        /// <param name="rect">Прямоугольник осей.</param>
        /// <param name="pen">Перо линий оси.</param>
        /// <param name="textBrush">Кисть подписей.</param>
        internal void Render(DrawingContext dc, Rect rect, Pen pen, Brush textBrush)
        {
            // Tick values come from the zoomed range, but the line and label positions come from
            // this axis's corner.
            var visibleAxis = this.zoomedAxis ?? this;
            var culture = CultureInfo.CurrentCulture;
            // All tick labels get the decimals of the step, so they line up; e.g. a 0.05 step
            // gives "F2".
            var format = "F" + visibleAxis.GetTickDecimals();
            if (this.orientation == Orientation.Horizontal)
            {
                var y = this.StartsAtBottom ? rect.Bottom : rect.Top;
                // +1 draws ticks downward under a bottom axis and -1 draws them upward over a top
                // axis, so ticks point out of the rectangle.
                var direction = this.StartsAtBottom ? 1.0 : -1.0;
                dc.DrawLine(pen, new Point(rect.Left, y), new Point(rect.Right, y));
                foreach (var tick in visibleAxis.GetTicks())
                {
                    var x = visibleAxis.ToPixel(tick, rect);
                    dc.DrawLine(pen, new Point(x, y), new Point(x, y + direction * TickLength));
                    var text = CreateText(tick.ToString(format, culture), textBrush, TextAlignment.Center);
                    dc.DrawText(text, new Point(x, this.StartsAtBottom ? y + TickLength : y - TickLength - text.Height));
                }

                if (!string.IsNullOrEmpty(this.Label))
                {
                    var label = CreateText(this.Label, textBrush, TextAlignment.Right);
                    // The axis label sits one text line below (or above) the tick labels,
                    // right-aligned to the rectangle's right edge.
                    dc.DrawText(label, new Point(rect.Right, this.StartsAtBottom ? y + TickLength + label.Height : y - TickLength - 2.0 * label.Height));
                }
            }
            else
            {
                var x = this.StartsAtLeft ? rect.Left : rect.Right;
                // Ticks point outward: leftward on a left axis, rightward on a right axis.
                var direction = this.StartsAtLeft ? -1.0 : 1.0;
                dc.DrawLine(pen, new Point(x, rect.Top), new Point(x, rect.Bottom));
                foreach (var tick in visibleAxis.GetTicks())
                {
                    var y = visibleAxis.ToPixel(tick, rect);
                    dc.DrawLine(pen, new Point(x, y), new Point(x + direction * TickLength, y));
                    var text = CreateText(tick.ToString(format, culture), textBrush, this.StartsAtLeft ? TextAlignment.Right : TextAlignment.Left);
                    dc.DrawText(text, new Point(x + direction * (TickLength + 2.0), y - text.Height / 2.0));
                }

                if (!string.IsNullOrEmpty(this.Label))
                {
                    var label = CreateText(this.Label, textBrush, TextAlignment.Center);
                    // The vertical axis label is centred on the axis line, just above the
                    // rectangle.
                    dc.DrawText(label, new Point(x, rect.Top - label.Height - TickLength));
                }
            }
        }

        /// <summary>
        /// Возвращает значения делений оси: круглые числа с шагом 1, 2 или 5 * 10^n, дающие около <see cref="ticksCount"/> делений.
        /// </summary>
        internal IEnumerable<double> GetTicks()
        {
            var step = this.GetTickStep();
            if (double.IsNaN(step))
            {
                yield break;
            }

            // The first tick is the smallest multiple of step not below MinEdge; e.g. range 3..47
            // with step 10 gives 10, 20, 30, 40.
            var first = Math.Ceiling(this.MinEdge / step) * step;
            // The 1e-9 slack keeps the last tick when rounding puts it just above MaxEdge.
            for (var i = 0; first + i * step <= this.MaxEdge + step * 1e-9; i++)
            {
                // Computed from the index rather than by repeated addition, so rounding error does
                // not build up along the axis.
                yield return first + i * step;
            }
        }

        #endregion

        #region Private methods

        private static FormattedText CreateText(string text, Brush brush, TextAlignment alignment)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, LabelTypeface, FontSize, brush)
            {
                TextAlignment = alignment
            };
        }

        /// <summary>
        /// Шаг делений оси; NaN, если диапазон оси пуст или не задан.
        /// </summary>
        private double GetTickStep()
        {
            var range = this.Range;
            // A zero, negative, NaN or infinite range, or a non-positive tick count, gives NaN;
            // GetTicks then yields nothing and labels use 0 decimals.
            if (this.ticksCount <= 0 || range <= 0.0 || double.IsNaN(range) || double.IsInfinity(range))
            {
                return double.NaN;
            }

            var roughStep = range / this.ticksCount;
            // The step is rounded up to 1, 2, 5 or 10 times a power of ten; e.g. range 47 with 5
            // ticks: rough 9.4, magnitude 1, residual 9.4, step 10. Range 30 with 10 ticks: rough
            // 3, step 5.
            var magnitude = Math.Pow(10.0, Math.Floor(Math.Log10(roughStep)));
            var residual = roughStep / magnitude;
            var factor = residual > 5.0 ? 10.0 : residual > 2.0 ? 5.0 : residual > 1.0 ? 2.0 : 1.0;
            return factor * magnitude;
        }

        /// <summary>
        /// Число знаков после запятой в подписях делений.
        /// </summary>
        private int GetTickDecimals()
        {
            var step = this.GetTickStep();
            // The 1e-9 keeps exact powers of ten from flooring one too low; e.g. step 0.2 gives 1
            // decimal, 0.05 gives 2, and 5 or 10 give 0.
            return double.IsNaN(step) ? 0 : Math.Max(0, (int)-Math.Floor(Math.Log10(step) + 1e-9));
        }

        /// <summary>
        /// Пересчитывает увеличенный участок по долям оси и ее текущему диапазону.
        /// </summary>
        private void UpdateZoomedAxis()
        {
            // Full-range fractions mean no zoom, so the zoomed axis is dropped and renderers fall
            // back to this axis.
            if (this.zoomStartFraction <= 0.0 && this.zoomEndFraction >= 1.0)
            {
                this.zoomedAxis = null;
                return;
            }

            var span = this.End - this.Start;
            // Rebuilt from the stored fractions, so the zoom keeps its share of the axis when the
            // range changes; e.g. fractions 0.25..0.5 on 0..200 give 50..100. IsVisible is copied
            // at this moment.
            this.zoomedAxis = new VisualAxis(
                this.Start + this.zoomStartFraction * span,
                this.Start + this.zoomEndFraction * span,
                this.ticksCount,
                this.startPosition,
                this.orientation,
                this.IsVisible)
            {
                Label = this.Label
            };
        }

        #endregion
    }
}
