using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Содержит описание низкоуровневой кривой.
    /// </summary>
    public class EchoCurveDescription : ObservableObject
    {
        /// <summary>
        /// Создает описание кривой с указанным конвертером единиц измерения.
        /// </summary>
        /// <param name="unitConverter">Ссылка на класс-конвертер единиц измерения.</param>
        public EchoCurveDescription(IUnitConverter unitConverter)
        {
            // Only the converter is set here. It is stored as given, with no null check.
            // PresentationLengthUnit and DeviceLengthUnit are plain auto-properties and do not go
            // through Set.
            UnitConverter = unitConverter;
        }

        /// <summary>
        /// Ссылка на класс-конвертер единиц измерения.
        /// </summary>
        public IUnitConverter UnitConverter { get; }

        /// <summary>
        /// Единица длины для отображения.
        /// </summary>
        public UnitCode PresentationLengthUnit { get; set; }

        /// <summary>
        /// Единица измерения длины устройства, с использованием которой кодированы значения расстояний.
        /// </summary>
        public uint DeviceLengthUnit { get; set; }

        /// <summary>
        /// Сбор пороговых кривых.
        /// </summary>
        private readonly List<ThresholdBase> thresholds = new List<ThresholdBase>();
        /// <summary>
        /// Each list instance is fixed for the object's lifetime. Contents are changed in place,
        /// and those changes go through no Set call.
        /// </summary>
        public List<ThresholdBase> Thresholds => this.thresholds;

        /// <summary>
        /// Сбор пиков.
        /// </summary>
        private readonly List<PeakEntry> peaks = new List<PeakEntry>();
        public List<PeakEntry> Peaks => this.peaks;

        /// <summary>
        /// Сбор кривых.
        /// </summary>
        private readonly List<List<EchoCurvePoint>> curves = new List<List<EchoCurvePoint>>();
        /// <summary>
        /// Each inner list is one curve; the outer list can hold several.
        /// </summary>
        public List<List<EchoCurvePoint>> Curves => this.curves;

        /// <summary>
        /// Данные ложных эхо сигналов данной кривой.
        /// </summary>
        private readonly List<EchoCurvePoint> falseEchoes = new List<EchoCurvePoint>();
        /// <summary>
        /// Holds every supplied false echo; MaxFalseEchoesCount does not trim this list.
        /// </summary>
        public List<EchoCurvePoint> FalseEchoes => this.falseEchoes;

        /// <summary>
        /// Идентификатор данной кривой.
        /// </summary>
        private long id;
        public long Id
        {
            get => this.id;
            // Set takes the property name and the backing field by reference, so each property
            // must pass its own field.
            set => base.Set(nameof(this.Id), ref this.id, value);
        }

        /// <summary>
        /// Задает или возвращает максимальное количество псевдо-отражений, которые должны быть отображены в результате предоставления данных FalseEchoes.
        /// Псевдо-отражения, превышающие данное число, отображаться не должны.
        /// </summary>
        private int maxFalseEchoesCount = 10;
        /// <summary>
        /// Defaults to 10. This class neither enforces the limit nor rejects negative values.
        /// </summary>
        public int MaxFalseEchoesCount
        {
            get => this.maxFalseEchoesCount;
            set => base.Set(nameof(this.MaxFalseEchoesCount), ref this.maxFalseEchoesCount, value);
        }

        /// <summary>
        /// Возвращает признак того, следует ли отображать ложные эхо.
        /// </summary>
        private bool falseEchoesEnabled = true;
        public bool FalseEchoesEnabled
        {
            get => this.falseEchoesEnabled;
            set => base.Set(nameof(this.FalseEchoesEnabled), ref this.falseEchoesEnabled, value);
        }

        /// <summary>
        /// Значение уровня.
        /// </summary>
        private double levelValue = double.NaN;
        /// <summary>
        /// NaN marks a value not yet supplied. Comparing with NaN is always false, so test with
        /// double.IsNaN.
        /// </summary>
        public double LevelValue
        {
            get => this.levelValue;
            set => base.Set(nameof(this.LevelValue), ref this.levelValue, value);
        }

        /// <summary>
        /// Текущий уровень в емкости (резервуаре), варьирующийся между 0 и 100%.
        /// </summary>
        private double levelPercent = double.NaN;
        /// <summary>
        /// The 0 to 100 range is descriptive only; the setter does no clamping.
        /// </summary>
        public double LevelPercent
        {
            get => this.levelPercent;
            set => base.Set(nameof(this.LevelPercent), ref this.levelPercent, value);
        }

        /// <summary>
        /// Высота емкости (резервуара).
        /// </summary>
        private double tankHeight = double.NaN;
        public double TankHeight
        {
            get => this.tankHeight;
            set => base.Set(nameof(this.TankHeight), ref this.tankHeight, value);
        }

        /// <summary>
        /// Опорная высота.
        /// </summary>
        private double referenceHeight = double.NaN;
        public double ReferenceHeight
        {
            get => this.referenceHeight;
            set => base.Set(nameof(this.ReferenceHeight), ref this.referenceHeight, value);
        }

        /// <summary>
        /// Смещение точки отсчета.
        /// </summary>
        private double referenceOffset = double.NaN;
        /// <summary>
        /// This is separate from AmplitudeThresholdCurve.ReferenceOffset, which is set on its own
        /// and maps NaN to zero.
        /// </summary>
        public double ReferenceOffset
        {
            get => this.referenceOffset;
            set => base.Set(nameof(this.ReferenceOffset), ref this.referenceOffset, value);
        }

        /// <summary>
        /// Смещение точки отсчета нижней части датчика.
        /// </summary>
        private double bottomOffset = double.NaN;
        public double BottomOffset
        {
            get => this.bottomOffset;
            set => base.Set(nameof(this.BottomOffset), ref this.bottomOffset, value);
        }

        /// <summary>
        /// Высота столба жидкости, соответствующая 100% уровня.
        /// </summary>
        private double upperRangeValue = double.NaN;
        public double UpperRangeValue
        {
            get => this.upperRangeValue;
            set => base.Set(nameof(this.UpperRangeValue), ref this.upperRangeValue, value);
        }

        /// <summary>
        /// Высота столба жидкости, соответствующая 0% уровня.
        /// </summary>
        private double lowerRangeValue = double.NaN;
        public double LowerRangeValue
        {
            get => this.lowerRangeValue;
            set => base.Set(nameof(this.LowerRangeValue), ref this.lowerRangeValue, value);
        }

        /// <summary>
        /// Возвращает или задает признак того, что значение является дистанцией PV.
        /// </summary>
        private bool isPvDistance = false;
        public bool IsPvDistance
        {
            get => this.isPvDistance;
            set => base.Set(nameof(this.IsPvDistance), ref this.isPvDistance, value);
        }

        /// <summary>
        /// Обозначение единицы дистанции.
        /// </summary>
        private string distanceUnit = string.Empty;
        /// <summary>
        /// The strings start empty rather than null, but the setters do not block null.
        /// </summary>
        public string DistanceUnit
        {
            get => this.distanceUnit;
            set => base.Set(nameof(this.DistanceUnit), ref this.distanceUnit, value);
        }

        /// <summary>
        /// Маска вывода дистанции.
        /// </summary>
        private string distanceUnitDisplayMask = string.Empty;
        public string DistanceUnitDisplayMask
        {
            get => this.distanceUnitDisplayMask;
            set => base.Set(nameof(this.DistanceUnitDisplayMask), ref this.distanceUnitDisplayMask, value);
        }

        /// <summary>
        /// Обозначение единицы амплитуды.
        /// </summary>
        private string amplitudeUnit = string.Empty;
        public string AmplitudeUnit
        {
            get => this.amplitudeUnit;
            set => base.Set(nameof(this.AmplitudeUnit), ref this.amplitudeUnit, value);
        }

        /// <summary>
        /// Маска вывода амплитуды.
        /// </summary>
        private string amplitudeUnitDisplayMask = string.Empty;
        public string AmplitudeUnitDisplayMask
        {
            get => this.amplitudeUnitDisplayMask;
            set => base.Set(nameof(this.AmplitudeUnitDisplayMask), ref this.amplitudeUnitDisplayMask, value);
        }
    }
}
