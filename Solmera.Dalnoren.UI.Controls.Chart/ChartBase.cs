using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls.Chart
{
    /// <summary>
    /// График: именованные оси, сетки и кривые в прямоугольнике осей (область элемента без полей <see cref="AxesMargin"/>).
    /// Колесо мыши над прямоугольником осей увеличивает или уменьшает все оси вокруг курсора; <see cref="ResetZoom"/> возвращает полный масштаб.
    /// </summary>
    public class ChartBase : FrameworkElement
    {
        #region Fields

        /// <summary>
        /// Во сколько раз один шаг колеса мыши меняет видимый участок осей.
        /// </summary>
        private const double ZoomStep = 1.25;

        /// <summary>
        /// Наименьший видимый участок осей в долях их полной длины.
        /// </summary>
        private const double MinimumZoomWindow = 0.001;

        private static readonly Pen AxisPen = CreateAxisPen();

        private static readonly Brush AxisTextBrush = Brushes.DimGray;

        private readonly Dictionary<string, VisualAxis> axes = new Dictionary<string, VisualAxis>();

        private readonly List<Grid> grids = new List<Grid>();

        private readonly List<Curve> curves = new List<Curve>();

        /// <summary>
        /// Окно увеличения в долях прямоугольника осей (X слева направо, Y сверху вниз); (0, 0, 1, 1) - без увеличения.
        /// </summary>
        private Rect zoomWindow = new Rect(0.0, 0.0, 1.0, 1.0);

        #endregion

        #region Dependency properties and events

        public static readonly DependencyProperty AxesMarginProperty
            = DependencyProperty.Register("AxesMargin", typeof(Thickness), typeof(ChartBase),
            new FrameworkPropertyMetadata(new Thickness(50), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Поля между краями элемента и прямоугольником осей (в них рисуются подписи осей).
        /// </summary>
        public Thickness AxesMargin
        {
            get { return (Thickness)this.GetValue(AxesMarginProperty); }
            set { this.SetValue(AxesMarginProperty, value); }
        }

        public static readonly RoutedEvent ChartUpdatedEvent
            = EventManager.RegisterRoutedEvent("ChartUpdated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ChartBase));

        /// <summary>
        /// Возникает, когда меняется масштаб графика (увеличение или его сброс).
        /// </summary>
        public event RoutedEventHandler ChartUpdated
        {
            add { this.AddHandler(ChartUpdatedEvent, value); }
            remove { this.RemoveHandler(ChartUpdatedEvent, value); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Прямоугольник осей в координатах элемента.
        /// </summary>
        public Rect AxesRect
        {
            get
            {
                var margin = this.AxesMargin;
                // The size is clamped to 0 when the margins exceed the element size, because Rect
                // rejects a negative width or height.
                return new Rect(
                    margin.Left,
                    margin.Top,
                    Math.Max(0.0, this.ActualWidth - margin.Left - margin.Right),
                    Math.Max(0.0, this.ActualHeight - margin.Top - margin.Bottom));
            }
        }

        /// <summary>
        /// Признак того, что хотя бы одна ось увеличена.
        /// </summary>
        public bool IsZoomed => this.axes.Values.Any(axis => axis.IsZoomed);

        #endregion

        #region Public methods

        /// <summary>
        /// Добавляет ось (или заменяет ось с тем же ключом).
        /// </summary>
        /// <param name="key">Ключ оси.</param>
        /// <param name="axis">Ось.</param>
        public void AddAxis(string key, VisualAxis axis)
        {
            this.axes[key] = axis;
            // A newly added axis takes the current zoom window, so it lines up with the axes that
            // were already zoomed.
            axis.Zoom(this.zoomWindow);
            this.InvalidateVisual();
        }

        /// <summary>
        /// Возвращает ось по ключу; null, если такой оси нет.
        /// </summary>
        /// <param name="key">Ключ оси.</param>
        public VisualAxis GetAxisByKey(string key)
        {
            VisualAxis axis;
            // The null check is needed because Dictionary.TryGetValue throws on a null key, and
            // null should give null here.
            return key != null && this.axes.TryGetValue(key, out axis) ? axis : null;
        }

        /// <summary>
        /// Добавляет сетку.
        /// </summary>
        /// <param name="grid">Сетка.</param>
        public void AddGrid(Grid grid)
        {
            this.grids.Add(grid);
            this.InvalidateVisual();
        }

        /// <summary>
        /// Добавляет кривую.
        /// </summary>
        /// <param name="curve">Кривая.</param>
        public void AddCurve(Curve curve)
        {
            this.curves.Add(curve);
            this.InvalidateVisual();
        }

        /// <summary>
        /// Удаляет все кривые.
        /// </summary>
        public void ClearCurves()
        {
            this.curves.Clear();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Возвращает преобразование точки (значение горизонтальной оси, значение вертикальной оси) в координаты элемента
        /// с учетом увеличения осей; null, если одной из осей нет.
        /// </summary>
        /// <param name="xAxisKey">Ключ горизонтальной оси.</param>
        /// <param name="yAxisKey">Ключ вертикальной оси.</param>
        public TransformGroup GetAxesTransform(string xAxisKey, string yAxisKey)
        {
            var xAxis = this.GetAxisByKey(xAxisKey);
            var yAxis = this.GetAxisByKey(yAxisKey);
            if (xAxis == null || yAxis == null)
            {
                return null;
            }

            var rect = this.AxesRect;
            // The zoomed copy is used when present, so curves follow the current zoom.
            var x = xAxis.ZoomedAxis ?? xAxis;
            var y = yAxis.ZoomedAxis ?? yAxis;
            var xStartPixel = x.ToPixel(x.Start, rect);
            var yStartPixel = y.ToPixel(y.Start, rect);
            // An axis with End equal to Start gets scale 0 instead of a division by zero, so every
            // value collapses onto the start pixel.
            var xScale = x.End == x.Start ? 0.0 : (x.ToPixel(x.End, rect) - xStartPixel) / (x.End - x.Start);
            var yScale = y.End == y.Start ? 0.0 : (y.ToPixel(y.End, rect) - yStartPixel) / (y.End - y.Start);

            var transformGroup = new TransformGroup();
            // The order matters: shift so that Start is 0, scale to pixels per unit, then move to
            // the start pixel. For example, with Start 0, End 10 and pixels 50..250, the scale is
            // 20, and the value 5 maps to 150.
            transformGroup.Children.Add(new TranslateTransform(-x.Start, -y.Start));
            transformGroup.Children.Add(new ScaleTransform(xScale, yScale));
            transformGroup.Children.Add(new TranslateTransform(xStartPixel, yStartPixel));
            return transformGroup;
        }

        /// <summary>
        /// Переводит значение одной оси в значение другой оси того же направления, находящееся на том же месте графика.
        /// </summary>
        /// <param name="value">Значение исходной оси.</param>
        /// <param name="fromAxisKey">Ключ исходной оси.</param>
        /// <param name="toAxisKey">Ключ целевой оси.</param>
        /// <returns>Значение целевой оси; NaN, если одной из осей нет.</returns>
        public double ConvertValueFromOneAxisToAnother(double value, string fromAxisKey, string toAxisKey)
        {
            var fromAxis = this.GetAxisByKey(fromAxisKey);
            var toAxis = this.GetAxisByKey(toAxisKey);
            if (fromAxis == null || toAxis == null)
            {
                return double.NaN;
            }

            // Оси занимают весь прямоугольник осей, поэтому перевод не зависит от его размера.
            var unitRect = new Rect(0.0, 0.0, 1.0, 1.0);
            return toAxis.FromPixel(fromAxis.ToPixel(value, unitRect), unitRect);
        }

        /// <summary>
        /// Проверяет, находится ли мышь внутри прямоугольника осей, расширенного на указанный размер с каждой стороны.
        /// </summary>
        /// <param name="inflateSize">Размер расширения.</param>
        public bool IsMouseInsideInflatedAxes(Size inflateSize)
        {
            var rect = this.AxesRect;
            rect.Inflate(inflateSize);
            return rect.Contains(Mouse.GetPosition(this));
        }

        /// <summary>
        /// Сбрасывает увеличение всех осей.
        /// </summary>
        public void ResetZoom()
        {
            // Resetting goes through SetZoomWindow, so ChartUpdated is raised even when nothing
            // was zoomed.
            this.SetZoomWindow(new Rect(0.0, 0.0, 1.0, 1.0));
        }

        #endregion

        #region Overridden methods

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Прозрачный фон, чтобы график получал события мыши по всей своей площади.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(this.RenderSize));

            var rect = this.AxesRect;
            // When the axes rectangle is empty there is nothing to draw apart from the hit-test
            // background.
            if (rect.Width <= 0.0 || rect.Height <= 0.0)
            {
                return;
            }

            // Grids and curves are clipped to the axes rectangle, so zoomed data does not spill
            // into the margins.
            drawingContext.PushClip(new RectangleGeometry(rect));
            foreach (var grid in this.grids)
            {
                grid.Render(drawingContext, this.GetAxisByKey(grid.FirstAxisKey), this.GetAxisByKey(grid.SecondAxisKey), rect);
            }

            foreach (var curve in this.curves)
            {
                var transform = this.GetAxesTransform(curve.XAxisKey, curve.YAxisKey);
                if (transform != null)
                {
                    curve.Render(drawingContext, transform);
                }
            }

            // The clip must be popped before the frame and the axes are drawn, because their
            // labels lie in the margins.
            drawingContext.Pop();

            drawingContext.DrawRectangle(null, AxisPen, rect);
            foreach (var axis in this.axes.Values.Where(axis => axis.IsVisible))
            {
                axis.Render(drawingContext, rect, AxisPen, AxisTextBrush);
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            var rect = this.AxesRect;
            var position = e.GetPosition(this);
            // An event that is already handled, or a wheel step outside the axes, is passed on
            // unchanged.
            if (e.Handled || rect.Width <= 0.0 || rect.Height <= 0.0 || !rect.Contains(position))
            {
                base.OnMouseWheel(e);
                return;
            }

            // Точка под курсором остается на месте, видимый участок уменьшается (колесо от себя) или растет.
            var factor = e.Delta > 0 ? 1.0 / ZoomStep : ZoomStep;
            // Contains and the positive width and height checks above keep these fractions in 0..1
            // and avoid division by zero.
            var cursorX = (position.X - rect.Left) / rect.Width;
            var cursorY = (position.Y - rect.Top) / rect.Height;
            // Each step is clamped between MinimumZoomWindow and 1: zooming out at full scale
            // stays at 1, and zooming in stops at 0.001 of the full length.
            var width = Math.Max(MinimumZoomWindow, Math.Min(1.0, this.zoomWindow.Width * factor));
            var height = Math.Max(MinimumZoomWindow, Math.Min(1.0, this.zoomWindow.Height * factor));
            // Each new edge is placed so the cursor keeps the same fraction of the full range. For
            // example, with window 0..1, cursorX 0.5 and a forward step, width becomes 0.8 and
            // left becomes 0 + 0.5 - 0.4 = 0.1, so the cursor is at 0.1 + 0.5 * 0.8 = 0.5, as
            // before.
            var left = this.zoomWindow.Left + cursorX * this.zoomWindow.Width - cursorX * width;
            var top = this.zoomWindow.Top + cursorY * this.zoomWindow.Height - cursorY * height;
            // This keeps the window inside the full range, so it never shows past the ends of the
            // axes. Near an edge this shifts the window, and the point under the cursor then
            // moves.
            left = Math.Max(0.0, Math.Min(1.0 - width, left));
            top = Math.Max(0.0, Math.Min(1.0 - height, top));

            this.SetZoomWindow(new Rect(left, top, width, height));
            // Marking the event handled stops ancestors from also acting on this wheel step.
            e.Handled = true;
        }

        #endregion

        #region Private methods

        private static Pen CreateAxisPen()
        {
            var pen = new Pen(Brushes.Gray, 1.0);
            // The pen is shared by every chart, so it is frozen to make it immutable and usable
            // from any thread.
            pen.Freeze();
            return pen;
        }

        private void SetZoomWindow(Rect window)
        {
            this.zoomWindow = window;
            foreach (var axis in this.axes.Values)
            {
                axis.Zoom(window);
            }

            this.InvalidateVisual();
            // The event is raised after every axis has taken the new window, so handlers see the
            // updated zoom.
            this.RaiseEvent(new RoutedEventArgs(ChartUpdatedEvent, this));
        }

        #endregion
    }
}
