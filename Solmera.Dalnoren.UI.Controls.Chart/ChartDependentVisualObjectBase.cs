using System.Windows;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls.Chart
{
    /// <summary>
    /// Базовый класс объектов, которые рисуются поверх графика в его координатах (пороговые кривые, пики, ложные эхо).
    /// </summary>
    public abstract class ChartDependentVisualObjectBase
    {
        /// <summary>
        /// Создает объект, связанный с графиком.
        /// </summary>
        /// <param name="chart">График, в координатах которого рисуется объект.</param>
        protected ChartDependentVisualObjectBase(ChartBase chart)
        {
            this.Chart = chart;
            // Objects start visible; callers switch them off through IsVisible.
            this.IsVisible = true;
        }

        /// <summary>
        /// График, в координатах которого рисуется объект.
        /// </summary>
        protected ChartBase Chart { get; }

        /// <summary>
        /// Признак того, что объект отображается.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Рисует объект.
        /// </summary>
        /// <param name="dc">Контекст рисования.</param>
        public abstract void Render(DrawingContext dc);

        /// <summary>
        /// Рисует объект и возвращает элемент с рисунком для размещения поверх графика (элемент не участвует в проверке попадания мыши).
        /// </summary>
        public UIElement Render()
        {
            // The drawing is recorded once into a DrawingVisual and wrapped so it can sit in a
            // panel's Children.
            var drawingVisual = new DrawingVisual();
            // Disposing the context closes it, and the recorded content is committed to the visual
            // only at that point.
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                this.Render(drawingContext);
            }

            // Hit testing is off so mouse input passes through the overlay to the chart
            // underneath.
            return new VisualHost(drawingVisual) { IsHitTestVisible = false };
        }

        /// <summary>
        /// Возвращает преобразование значений двух осей графика в его координаты, если у него есть масштаб
        /// (оси заданы и прямоугольник осей не пуст); иначе null.
        /// </summary>
        /// <param name="xAxisKey">Ключ горизонтальной оси.</param>
        /// <param name="yAxisKey">Ключ вертикальной оси.</param>
        protected TransformGroup GetAxesTransformWithScale(string xAxisKey, string yAxisKey)
        {
            // With no chart the null-conditional call yields null, and the method returns null.
            var transform = this.Chart?.GetAxesTransform(xAxisKey, yAxisKey);
            // A matrix without an inverse means a zero-size scale, such as an axes rectangle with
            // zero width, so it can't be drawn into or mapped back.
            return transform != null && transform.Value.HasInverse ? transform : null;
        }
    }
}
