namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Описывает классифицированный пик.
    /// </summary>
    public class PeakEntry
    {
        // Конструкторы

        /// <summary>
        /// Создает новый пик с указанной позицией и классификацией.
        /// </summary>
        /// <param name="position">Местоположения этого пика.</param>
        /// <param name="classification">Классификация этого пика.</param>
        /// <param name="isAboveSurface">Позиция пика выше поверхности жидкости.</param>
        public PeakEntry(EchoCurvePoint position, uint classification, bool isAboveSurface)
        {
            // Position is kept by reference, so later changes to that EchoCurvePoint show through
            // this entry. The other values are set only here.
            Position = position;
            Classification = classification;
            IsAboveSurface = isAboveSurface;
        }

        /// <summary>
        /// Позиция пика.
        /// </summary>
        public EchoCurvePoint Position { get; private set; }

        /// <summary>
        /// Классификация пика.
        /// </summary>
        public uint Classification { get; private set; }

        /// <summary>
        /// Позиция пика выше поверхности жидкости.
        /// </summary>
        public bool IsAboveSurface { get; private set; }
    }
}
