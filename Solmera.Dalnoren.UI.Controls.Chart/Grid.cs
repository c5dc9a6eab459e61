using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls.Chart
{
    /// <summary>
    /// Сетка графика: линии на делениях двух осей. Рисуется, только если обе оси отображаются.
    /// </summary>
    public class Grid
    {
        /// <summary>
        /// Перо линий сетки по умолчанию.
        /// </summary>
        private static readonly Pen DefaultPen = CreateDefaultPen();

        /// <summary>
        /// Создает сетку по двум осям графика.
        /// </summary>
        /// <param name="firstAxisKey">Ключ первой оси.</param>
        /// <param name="secondAxisKey">Ключ второй оси.</param>
        /// <param name="pen">Перо линий сетки; null - перо по умолчанию.</param>
        public Grid(string firstAxisKey, string secondAxisKey, Pen pen)
        {
            this.FirstAxisKey = firstAxisKey;
            this.SecondAxisKey = secondAxisKey;
            // A null pen falls back to one static pen, so all grids created without a pen share
            // it.
            this.Pen = pen ?? DefaultPen;
        }

        /// <summary>
        /// Ключ первой оси.
        /// </summary>
        internal string FirstAxisKey { get; }

        /// <summary>
        /// Ключ второй оси.
        /// </summary>
        internal string SecondAxisKey { get; }

        /// <summary>
        /// Перо линий сетки.
        /// </summary>
        internal Pen Pen { get; }

        /// <summary>
        /// Рисует линии сетки на делениях обеих осей.
        /// </summary>
        /// <param name="dc">Контекст рисования.</param>
        /// <param name="firstAxis">Первая ось.</param>
        /// <param name="secondAxis">Вторая ось.</param>
        /// <param name="rect">Прямоугольник осей.</param>
        internal void Render(DrawingContext dc, VisualAxis firstAxis, VisualAxis secondAxis, Rect rect)
        {
            // Both axes must exist and be visible; hiding either one hides every grid line.
            if (firstAxis == null || secondAxis == null || !firstAxis.IsVisible || !secondAxis.IsVisible)
            {
                return;
            }

            this.RenderLines(dc, firstAxis, rect);
            this.RenderLines(dc, secondAxis, rect);
        }

        private static Pen CreateDefaultPen()
        {
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(224, 224, 224)), 1.0);
            // Frozen because a single static instance is shared by every grid; a frozen pen is
            // read-only and usable from any thread.
            pen.Freeze();
            return pen;
        }

        private void RenderLines(DrawingContext dc, VisualAxis axis, Rect rect)
        {
            // Follows the zoomed range when there is one, so the lines stay on the same ticks as
            // the axis labels.
            var visibleAxis = axis.ZoomedAxis ?? axis;
            foreach (var tick in visibleAxis.GetTicks())
            {
                var pixel = visibleAxis.ToPixel(tick, rect);
                // A horizontal axis gives vertical lines across the full height, and a vertical
                // axis gives horizontal lines across the full width.
                if (axis.Orientation == Orientation.Horizontal)
                {
                    dc.DrawLine(this.Pen, new Point(pixel, rect.Top), new Point(pixel, rect.Bottom));
                }
                else
                {
                    dc.DrawLine(this.Pen, new Point(rect.Left, pixel), new Point(rect.Right, pixel));
                }
            }
        }
    }
}
