using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls.Chart
{
    /// <summary>
    /// Кривая графика: ломаная по точкам, заданным в значениях двух осей.
    /// </summary>
    public class Curve
    {
        /// <summary>
        /// Создает кривую.
        /// </summary>
        /// <param name="points">Точки кривой: X - значение горизонтальной оси, Y - значение вертикальной оси.</param>
        /// <param name="xAxisKey">Ключ горизонтальной оси.</param>
        /// <param name="yAxisKey">Ключ вертикальной оси.</param>
        /// <param name="pen">Перо кривой.</param>
        public Curve(List<Point> points, string xAxisKey, string yAxisKey, Pen pen)
        {
            // A null list becomes an empty one so the Count check in Render never sees null.
            this.Points = points ?? new List<Point>();
            this.XAxisKey = xAxisKey;
            this.YAxisKey = yAxisKey;
            this.Pen = pen;
        }

        /// <summary>
        /// Точки кривой в значениях осей.
        /// </summary>
        internal List<Point> Points { get; }

        /// <summary>
        /// Ключ горизонтальной оси.
        /// </summary>
        internal string XAxisKey { get; }

        /// <summary>
        /// Ключ вертикальной оси.
        /// </summary>
        internal string YAxisKey { get; }

        /// <summary>
        /// Перо кривой.
        /// </summary>
        internal Pen Pen { get; }

        /// <summary>
        /// Рисует кривую, переводя ее точки в координаты графика.
        /// </summary>
        /// <param name="dc">Контекст рисования.</param>
        /// <param name="transform">Преобразование значений осей в координаты графика.</param>
        internal void Render(DrawingContext dc, Transform transform)
        {
            // Fewer than two points make no segment, and without a pen nothing would be visible,
            // so both cases draw nothing.
            if (this.Points.Count < 2 || this.Pen == null)
            {
                return;
            }

            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                // The figure is neither filled nor closed, which gives an open polyline rather
                // than a polygon.
                context.BeginFigure(transform.Transform(this.Points[0]), false, false);
                for (var i = 1; i < this.Points.Count; i++)
                {
                    // Each segment is stroked and uses a smooth join with the previous one.
                    context.LineTo(transform.Transform(this.Points[i]), true, true);
                }
            }

            // A frozen geometry is immutable, so WPF does not track it for changes once it is
            // handed to the drawing context.
            geometry.Freeze();
            dc.DrawGeometry(null, this.Pen, geometry);
        }
    }
}
