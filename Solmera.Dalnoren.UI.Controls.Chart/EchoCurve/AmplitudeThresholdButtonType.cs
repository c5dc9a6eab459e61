namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Вид кнопки редактирования ATC: какое значение точки ATC она меняет.
    /// </summary>
    public enum AmplitudeThresholdButtonType
    {
        /// <summary>
        /// Кнопка на отрезке постоянной амплитуды (вертикальном): перемещение меняет амплитуду точки.
        /// </summary>
        Amplitude,

        /// <summary>
        /// Кнопка на отрезке постоянной дистанции (горизонтальном): перемещение меняет дистанцию точки.
        /// </summary>
        Distance
    }
}
