using System.Windows;

namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Пик эхо-кривой на графике: положение, классификация и место, где он нарисован.
    /// </summary>
    public class Peak
    {
        /// <summary>
        /// Создает пик с указанной позицией и классификацией.
        /// </summary>
        /// <param name="position">Местоположение пика.</param>
        /// <param name="classification">Классификация пика.</param>
        /// <param name="isAboveSurface">Позиция пика выше поверхности жидкости.</param>
        public Peak(EchoCurvePoint position, uint classification, bool isAboveSurface)
        {
            this.Position = position;
            this.Classification = classification;
            this.IsAboveSurface = isAboveSurface;
            // Stays empty until Peaks.Render draws the peak; Peaks.GetClickedPeak ignores peaks
            // with empty bounds.
            this.Bounds = Rect.Empty;
        }

        /// <summary>
        /// Позиция пика.
        /// </summary>
        public EchoCurvePoint Position { get; }

        /// <summary>
        /// Классификация пика.
        /// </summary>
        public uint Classification { get; }

        /// <summary>
        /// Позиция пика выше поверхности жидкости.
        /// </summary>
        public bool IsAboveSurface { get; }

        /// <summary>
        /// Прямоугольник, в котором пик нарисован последний раз; пустой, если пик не нарисован.
        /// </summary>
        internal Rect Bounds { get; set; }

        /// <summary>
        /// Проверяет, можно ли подавить пик (как ложное эхо): нельзя, если он уже подавлен.
        /// </summary>
        /// <param name="categories">Категории пиков.</param>
        public bool CheckIfCanBeSuppressed(PeakCategories categories)
        {
            // Only the classification code is checked, so a peak with a surface code still counts
            // as suppressible.
            return !categories.SuppressedClassifications.Contains(this.Classification);
        }

        /// <summary>
        /// Проверяет, можно ли назначить пик поверхностью: нельзя, если он уже поверхность.
        /// </summary>
        /// <param name="categories">Категории пиков.</param>
        public bool CheckIfCanBeSetAsSurface(PeakCategories categories)
        {
            // Returns false for a current surface peak; Peaks.Render uses the negation to pick the
            // surface colour and size.
            return !categories.SurfaceClassifications.Contains(this.Classification);
        }

        /// <summary>
        /// Возвращает размер (диаметр), с которым пик нарисован последний раз; 0, если пик не нарисован.
        /// </summary>
        public double GetRenderedSize()
        {
            // Checked first because Rect.Empty reports a negative infinite width. Bounds is
            // square, so the width is the diameter: 14 for a surface peak, 10 for others.
            return this.Bounds.IsEmpty ? 0.0 : this.Bounds.Width;
        }
    }
}
