namespace Solmera.Dalnoren.UI.Controls.Chart
{
    /// <summary>
    /// Угол прямоугольника осей, в котором находится начало оси (значение <see cref="VisualAxis.Start"/>).
    /// Горизонтальная ось рисуется вдоль верхней или нижней стороны прямоугольника, вертикальная - вдоль левой или правой.
    /// </summary>
    public enum AxisStartPosition
    {
        /// <summary>
        /// Левый нижний угол.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// Правый нижний угол.
        /// </summary>
        BottomRight,

        /// <summary>
        /// Левый верхний угол.
        /// </summary>
        TopLeft,

        /// <summary>
        /// Правый верхний угол.
        /// </summary>
        TopRight
    }
}
