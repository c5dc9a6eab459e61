using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Ложные (подавленные) эхо на графике: штриховая линия на дистанции каждого эхо и кнопка у левого края осей.
    /// </summary>
    public class FalseEchoes : ChartDependentVisualObjectBase
    {
        /// <summary>
        /// Размер кнопки ложного эхо.
        /// </summary>
        private const double ButtonSize = 10.0;

        /// <summary>
        /// Кнопки, нарисованные последний раз.
        /// </summary>
        private List<FalseEchoButton> buttonsList = new List<FalseEchoButton>();

        /// <summary>
        /// Создает ложные эхо графика.
        /// </summary>
        /// <param name="echoes">Дистанции ложных эхо.</param>
        /// <param name="chart">График, в координатах которого рисуются ложные эхо.</param>
        public FalseEchoes(List<double> echoes, ChartBase chart)
            : base(chart)
        {
            this.Echoes = echoes;
            this.LinePen = new Pen(new SolidColorBrush(Colors.Gray), 1) { DashStyle = new DashStyle(new[] { 2d, 2d }, 0d) };
            this.ButtonBrush = new SolidColorBrush(Colors.Gray);
            this.ButtonPen = new Pen(Brushes.White, 1.5);
        }

        /// <summary>
        /// Дистанции ложных эхо.
        /// </summary>
        public List<double> Echoes { get; set; }

        /// <summary>
        /// Линия ложного эхо.
        /// </summary>
        private Pen LinePen { get; }

        /// <summary>
        /// Заливка кнопки.
        /// </summary>
        private Brush ButtonBrush { get; }

        /// <summary>
        /// Крестик на кнопке.
        /// </summary>
        private Pen ButtonPen { get; }

        /// <summary>
        /// Возвращает кнопку ложного эхо, которая содержит точку; null, если такой кнопки нет.
        /// </summary>
        /// <param name="clickPoint">Курсор.</param>
        public FalseEchoButton GetClickedButton(Point clickPoint)
        {
            // Searches only the buttons added by the last Render. Before the first render, or
            // after a render that returned early, the list is empty and the result is null.
            foreach (var button in this.buttonsList)
            {
                if (button.Bounds.Contains(clickPoint))
                {
                    return button;
                }
            }

            return null;
        }

        public override void Render(DrawingContext dc)
        {
            // Reset before the early return so that a hidden chart or a missing transform leaves
            // no clickable buttons from an earlier frame.
            this.buttonsList = new List<FalseEchoButton>();
            var transform = this.GetAxesTransformWithScale("Amplitude", "Distance");
            if (!this.IsVisible || this.Echoes == null || transform == null)
            {
                return;
            }

            var axesRect = this.Chart.AxesRect;
            foreach (var distance in this.Echoes)
            {
                // Only Y is used: the line spans the whole axes width, so the amplitude passed in
                // is just 0.
                var y = transform.Transform(new Point(0.0, distance)).Y;
                // Distances that map to NaN or fall outside the axes get neither a line nor a
                // button, so they cannot be clicked.
                if (double.IsNaN(y) || y < axesRect.Top || y > axesRect.Bottom)
                {
                    continue;
                }

                dc.DrawLine(this.LinePen, new Point(axesRect.Left, y), new Point(axesRect.Right, y));
                // The 10 px square is centred on the line and sits 2 px in from the left edge;
                // e.g. y = 100 gives top 95 and bottom 105.
                var bounds = new Rect(axesRect.Left + 2.0, y - ButtonSize / 2.0, ButtonSize, ButtonSize);
                dc.DrawRectangle(this.ButtonBrush, null, bounds);
                // The two diagonals, each inset 2.5 px from the corners, form the cross.
                dc.DrawLine(this.ButtonPen, new Point(bounds.Left + 2.5, bounds.Top + 2.5), new Point(bounds.Right - 2.5, bounds.Bottom - 2.5));
                dc.DrawLine(this.ButtonPen, new Point(bounds.Left + 2.5, bounds.Bottom - 2.5), new Point(bounds.Right - 2.5, bounds.Top + 2.5));
                this.buttonsList.Add(new FalseEchoButton(distance, bounds));
            }
        }
    }
}
