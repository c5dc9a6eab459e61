using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Порог амплитуды (ATC) уровнемера 5408: ступенчатая кривая по точкам (дистанция, амплитуда)
    /// и кривая ближней зоны у антенны.
    /// </summary>
    public class Threshold5408 : ThresholdBase
    {
        /// <summary>
        /// Точки ATC (PM_AmplThresh-ATP_Dist_N, PM_AmplThresh-ATP_Ampl_N), по возрастанию дистанции.
        /// </summary>
        private readonly List<EchoCurvePoint> points = new List<EchoCurvePoint>();
        /// <summary>
        /// Returns the list itself. Callers edit it in place, and such edits raise no property
        /// change from this class.
        /// </summary>
        public List<EchoCurvePoint> Points => this.points;

        /// <summary>
        /// Наибольшее число точек ATC (у 5408 - 10, PM_AmplThresh-ATP_Len).
        /// </summary>
        private int maxPointsCount = 10;
        /// <summary>
        /// The setter does not trim Points, so the list can hold more entries than this count.
        /// </summary>
        public int MaxPointsCount
        {
            get => this.maxPointsCount;
            set => base.Set(nameof(this.MaxPointsCount), ref this.maxPointsCount, value);
        }

        /// <summary>
        /// Наименьшая амплитуда, до которой можно опустить точку ATC.
        /// </summary>
        private double minimumAmplitude;
        public double MinimumAmplitude
        {
            get => this.minimumAmplitude;
            set => base.Set(nameof(this.MinimumAmplitude), ref this.minimumAmplitude, value);
        }

        /// <summary>
        /// Амплитуда порога ближней зоны у антенны.
        /// </summary>
        private double nearZoneAmplitude = double.NaN;
        /// <summary>
        /// Starts as NaN, unlike MinimumAmplitude, which starts at 0.
        /// </summary>
        public double NearZoneAmplitude
        {
            get => this.nearZoneAmplitude;
            set => base.Set(nameof(this.NearZoneAmplitude), ref this.nearZoneAmplitude, value);
        }

        /// <summary>
        /// Протяженность ближней зоны от точки отсчета.
        /// </summary>
        private double nearZoneDistance = double.NaN;
        /// <summary>
        /// Also starts as NaN. ThresholdAtDist1 and ThresholdAtDist2 are placed at one and two
        /// thirds of this distance; e.g. 0.9 puts them at 0.3 and 0.6.
        /// </summary>
        public double NearZoneDistance
        {
            get => this.nearZoneDistance;
            set => base.Set(nameof(this.NearZoneDistance), ref this.nearZoneDistance, value);
        }

        /// <summary>
        /// Амплитуда порога ближней зоны на трети ее протяженности.
        /// </summary>
        private double thresholdAtDist1 = double.NaN;
        public double ThresholdAtDist1
        {
            get => this.thresholdAtDist1;
            set => base.Set(nameof(this.ThresholdAtDist1), ref this.thresholdAtDist1, value);
        }

        /// <summary>
        /// Амплитуда порога ближней зоны на двух третях ее протяженности.
        /// </summary>
        private double thresholdAtDist2 = double.NaN;
        public double ThresholdAtDist2
        {
            get => this.thresholdAtDist2;
            set => base.Set(nameof(this.ThresholdAtDist2), ref this.thresholdAtDist2, value);
        }
    }
}
