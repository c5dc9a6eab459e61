namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Представляет расстояние и амплитуду эха кривой или порога.
    /// </summary>
    public class EchoCurvePoint
    {
        // Конструкторы

        /// <summary>
        /// Создает новую точку с указанным местом положения и амплитудой.
        /// </summary>
        /// <param name="distance">Дистанция данной точки.</param>
        /// <param name="amplitude">Амплитуда в этой точке.</param>
        public EchoCurvePoint(double distance, double amplitude)
        {
            // Points are mutable reference objects, so editing a shared instance changes every
            // list that holds it. The threshold curve copies points before editing for this
            // reason.
            Distance = distance;
            Amplitude = amplitude;
        }

        /// <summary>
        /// Создает новую пустую точку. Дистанция и амплитуда задаются в нулевые значения.
        /// </summary>
        public EchoCurvePoint()
            : this(0.0, 0.0)
        {
        }

        /// <summary>
        /// Возвращает или устанавливает амплитуду.
        /// </summary>
        public double Amplitude { get; set; }

        /// <summary>
        /// Возвращает или устанавливает дистанцию.
        /// </summary>
        public double Distance { get; set; }
    }
}
