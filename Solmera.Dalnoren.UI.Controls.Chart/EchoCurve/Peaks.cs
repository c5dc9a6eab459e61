using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Пики эхо-кривой на графике: отметки с номерами в точках (амплитуда, дистанция), цвет и размер по категории пика.
    /// </summary>
    public class Peaks : ChartDependentVisualObjectBase
    {
        #region Fields

        /// <summary>
        /// Размер (диаметр) отметки пика поверхности.
        /// </summary>
        private const double SurfacePeakSize = 14.0;

        /// <summary>
        /// Размер (диаметр) отметки остальных пиков.
        /// </summary>
        private const double PeakSize = 10.0;

        /// <summary>
        /// Shared by all instances; peak labels always use this face at 11 px.
        /// </summary>
        private static readonly Typeface LabelTypeface = new Typeface("Verdana");

        /// <summary>
        /// Название пика в подписи отметки (за ним следует номер пика).
        /// </summary>
        private string peakLabel;

        #endregion

        #region Constructors

        /// <summary>
        /// Создает пики графика.
        /// </summary>
        /// <param name="values">Пики.</param>
        /// <param name="chart">График, в координатах которого рисуются пики.</param>
        public Peaks(List<Peak> values, ChartBase chart)
            : base(chart)
        {
            this.Values = values;
            this.PeakCategories = new PeakCategories();
            this.SurfaceBrush = new SolidColorBrush(Color.FromRgb(0, 150, 64));
            this.SuppressedBrush = new SolidColorBrush(Colors.Gray);
            this.PeakBrush = new SolidColorBrush(Color.FromRgb(250, 166, 52));
            this.OutlinePen = new Pen(Brushes.White, 1.5);
            this.LabelBrush = new SolidColorBrush(Color.FromRgb(64, 64, 64));
            // Loads the label now; Render reads only the cached string, so Translate must run
            // again after a language change.
            this.Translate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Пики.
        /// </summary>
        public List<Peak> Values { get; set; }

        /// <summary>
        /// Категории пиков по классификации.
        /// </summary>
        public PeakCategories PeakCategories { get; }

        /// <summary>
        /// Заливка отметки пика поверхности.
        /// </summary>
        private Brush SurfaceBrush { get; }

        /// <summary>
        /// Заливка отметки подавленного пика.
        /// </summary>
        private Brush SuppressedBrush { get; }

        /// <summary>
        /// Заливка отметки остальных пиков.
        /// </summary>
        private Brush PeakBrush { get; }

        /// <summary>
        /// Обводка отметок.
        /// </summary>
        private Pen OutlinePen { get; }

        /// <summary>
        /// Цвет подписей отметок.
        /// </summary>
        private Brush LabelBrush { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Возвращает пик, отметка которого содержит точку; null, если такого пика нет.
        /// </summary>
        /// <param name="clickPoint">Курсор.</param>
        public Peak GetClickedPeak(Point clickPoint)
        {
            if (this.Values == null)
            {
                return null;
            }

            foreach (var peak in this.Values)
            {
                // Peaks not drawn in the last Render have empty bounds and never match. Where
                // marks overlap, the first peak in list order wins.
                if (peak != null && !peak.Bounds.IsEmpty && peak.Bounds.Contains(clickPoint))
                {
                    return peak;
                }
            }

            return null;
        }

        /// <summary>
        /// Обновляет подписи отметок на текущем языке.
        /// </summary>
        public void Translate()
        {
            this.peakLabel = ResourceManager.FindString("STR_EchoPeak");
        }

        public override void Render(DrawingContext dc)
        {
            if (this.Values == null || this.Chart == null)
            {
                return;
            }

            var transform = this.GetAxesTransformWithScale("Amplitude", "Distance");
            var axesRect = this.Chart.AxesRect;
            // An index loop because the label number is list position plus one; null and off-axes
            // peaks still use up a number.
            for (var i = 0; i < this.Values.Count; i++)
            {
                var peak = this.Values[i];
                if (peak == null)
                {
                    continue;
                }

                // Cleared first so that a peak skipped below is not clickable at its old place.
                peak.Bounds = Rect.Empty;
                if (!this.IsVisible || transform == null || peak.Position == null)
                {
                    continue;
                }

                var center = transform.Transform(new Point(peak.Position.Amplitude, peak.Position.Distance));
                // A peak whose centre lies outside the axes is not drawn and keeps empty bounds.
                if (!axesRect.Contains(center))
                {
                    continue;
                }

                // A surface code takes precedence over a suppressed code; a peak in both lists is
                // drawn green at 14 px.
                var isSurface = !peak.CheckIfCanBeSetAsSurface(this.PeakCategories);
                var brush = isSurface ? this.SurfaceBrush : peak.CheckIfCanBeSuppressed(this.PeakCategories) ? this.PeakBrush : this.SuppressedBrush;
                var size = isSurface ? SurfacePeakSize : PeakSize;
                dc.DrawEllipse(brush, this.OutlinePen, center, size / 2.0, size / 2.0);
                // The box encloses the circle; e.g. centre (50, 80) with size 14 gives (43, 73,
                // 14, 14).
                peak.Bounds = new Rect(center.X - size / 2.0, center.Y - size / 2.0, size, size);

                var text = new FormattedText(
                    this.peakLabel + " " + (i + 1).ToString(CultureInfo.CurrentCulture),
                    CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    LabelTypeface,
                    11.0,
                    this.LabelBrush);
                // The label starts 3 px right of the mark and is centred vertically on it.
                dc.DrawText(text, new Point(center.X + size / 2.0 + 3.0, center.Y - text.Height / 2.0));
            }
        }

        #endregion
    }
}
