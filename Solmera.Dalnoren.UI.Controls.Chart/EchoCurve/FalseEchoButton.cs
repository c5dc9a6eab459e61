using System.Windows;

namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Кнопка ложного (подавленного) эхо на графике.
    /// </summary>
    public class FalseEchoButton
    {
        /// <summary>
        /// Создает кнопку ложного эхо.
        /// </summary>
        /// <param name="distance">Дистанция ложного эхо.</param>
        /// <param name="bounds">Прямоугольник кнопки на графике.</param>
        public FalseEchoButton(double distance, Rect bounds)
        {
            // Bounds are in chart pixels from the last render. FalseEchoes.GetClickedButton
            // hit-tests against them, so a button stops matching once the chart is redrawn
            // elsewhere.
            this.Distance = distance;
            this.Bounds = bounds;
        }

        /// <summary>
        /// Дистанция ложного эхо.
        /// </summary>
        public double Distance { get; }

        /// <summary>
        /// Прямоугольник кнопки на графике.
        /// </summary>
        public Rect Bounds { get; }
    }
}
