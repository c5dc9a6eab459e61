/*
 * Draws an editable, step-shaped amplitude threshold on a chart and exposes drag handles for
 * editing it. SetAtp, SplitAtc and MergeAtc work on a copy of ThresholdData.Points that is made on
 * the first accepted change, and ResetAtc drops that copy so the source points show again. Render
 * builds a closed step polygon in data coordinates (X is amplitude, Y is distance) and may unite
 * it with a near-zone polygon. It draws the result through the axes transform and rebuilds the
 * handle list. GetClickedButton hit-tests against the handle Bounds written by the latest Render,
 * which maps a click to a point index and a handle type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls.Chart.EchoCurve
{
    /// <summary>
    /// Описывает графическое представление ATC и связанные с ним данные (точки, ...).
    /// </summary>
    public class AmplitudeThresholdCurve : ChartDependentVisualObjectBase
    {
        /// <summary>
        /// Upper clamp for amplitudes set through SetAtp; the lower clamp comes from
        /// ThresholdData.MinimumAmplitude.
        /// </summary>
        private const double MaxAtpAmplitude = 200000;

        /// <summary>
        /// Null until the first accepted edit. While non-null it replaces ThresholdData.Points for
        /// drawing, makes Render use AtcModifiedPen, and keeps IsEditable true even if the
        /// threshold is disabled.
        /// </summary>
        private List<EchoCurvePoint> modifiedPoints;

        /// <summary>
        /// Смещение по вертикали для ближней зоны.
        /// </summary>
        private double referenceOffset;

        /// <summary>
        /// Кэширование текущего представления ATC.
        /// </summary>
        private PathGeometry finalGeometry;

        /// <summary>
        /// Объект кнопок (точек) атс которые необходимо рендерить
        /// </summary>
        private List<AmplitudeThresholdButton> buttonsList;

        /// <summary>
        /// Скейлинг по дистанции.
        /// </summary>
        private VisualAxis distanceAxis;

        /// <summary>
        /// With a null chart no distance axis is looked up, and Render falls back to fixed extents
        /// for the filled area.
        /// </summary>
        public AmplitudeThresholdCurve(ChartBase chart)
            : base(chart)
        {
            ThresholdData = null;
            referenceOffset = 0.0;
            finalGeometry = null;

            // Настройка стилей для кривой по умолчанию.
            AtcNormalPen = new Pen(new SolidColorBrush(Color.FromRgb(0, 75, 141)), 3);
            AtcModifiedPen = new Pen(new SolidColorBrush(Color.FromRgb(250, 166, 52)), 3);
            FadeBrush = new SolidColorBrush(Colors.LightGray) { Opacity = 0.3 };
            // The dashed pen only outlines the near-zone fade area. It and its dash style are
            // frozen, so later code can replace the property but not change this pen.
            var pen = new Pen(new SolidColorBrush(Colors.LightGray), 1) { DashStyle = new DashStyle(new[] { 4d, 4d }, 0d) };
            AtcWithoutNearZonePen = pen;
            AtcWithoutNearZonePen.DashStyle.Freeze();
            AtcWithoutNearZonePen.Freeze();
            // Replaced by a list sized to the point count in every Render; until then
            // GetClickedButton finds nothing.
            buttonsList = new List<AmplitudeThresholdButton>(20); //Хотя бы точек ATC 20 штук.

            var brush = new SolidColorBrush(Color.FromRgb(79, 129, 189));
            var penOfPoint = new Pen(new SolidColorBrush(Color.FromRgb(56, 93, 138)), 2);
            // Both handle visuals are drawn once here and reused as VisualBrush content on every
            // Render; the big one adds white arrows.
            SmallButton = CreateAtpButtonVisual(4, penOfPoint, brush, null);
            BigButton = CreateAtpButtonVisual(10, penOfPoint, brush, new Pen(new SolidColorBrush(Colors.White), 2));
            distanceAxis = chart == null ? null : Chart.GetAxisByKey("Distance");
        }

        /// <summary>
        /// Данные порога ATС
        /// </summary>
        public Threshold5408 ThresholdData { get; set; }

        /// <summary>
        /// Получает набор точек ATС: измененных, если ATC была модифицирована, иначе исходных.
        /// </summary>
        public List<EchoCurvePoint> CurrentPoints
        {
            // Returns the live list rather than a copy, so changes made through it alter what
            // Render draws; it is null while no ThresholdData is set.
            get { return modifiedPoints ?? ThresholdData?.Points; }
        }

        /// <summary>
        /// Возвращает признак того, была ли кривая отредактирована.
        /// </summary>
        public bool IsModified => modifiedPoints != null;

        /// <summary>
        /// Вертикальное смещение кривой ближней зоны. Некорректные значения заменяются нулем.
        /// </summary>
        public double ReferenceOffset
        {
            get
            {
                return referenceOffset;
            }

            set
            {
                // Read only by Render, where it shifts every distance of the near-zone polygon.
                referenceOffset = double.IsNaN(value) || double.IsInfinity(value) ? 0.0 : value;
            }
        }

        /// <summary>
        /// «Законченное» представление кривой в указанном месте и с указанным масштабом.
        /// </summary>
        public PathGeometry FinalGeometry => finalGeometry;

        /// <summary>
        /// Параметры рисования неизмененной кривой.
        /// </summary>
        public Pen AtcNormalPen { get; set; }

        /// <summary>
        /// Параметры рисования измененной кривой.
        /// </summary>
        public Pen AtcModifiedPen { get; set; }

        /// <summary>
        /// Параметры рисования для ATC без ближней зоны, если ближняя зона задана.
        /// </summary>
        public Pen AtcWithoutNearZonePen { get; set; }

        /// <summary>
        /// Заливка области кривой.
        /// </summary>
        public Brush FadeBrush { get; set; }

        /// <summary>
        /// Маленькая кнопка отображения ATС
        /// </summary>
        private DrawingVisual SmallButton { get; set; }

        /// <summary>
        /// Большая кнопка отображения ATС
        /// </summary>
        private DrawingVisual BigButton { get; set; }

        /// <summary>
        /// Признак возможности редактирования ATC.
        /// </summary>
        private bool IsEditable
        {
            // Once a modified copy exists, the curve stays editable after ThresholdData.IsEnabled
            // turns false, until ResetAtc drops the copy.
            get { return ThresholdData != null && (ThresholdData.IsEnabled || modifiedPoints != null); }
        }

        /// <summary>
        /// Возвращает кнопку, по которой кликнули, если есть.
        /// </summary>
        /// <param name="clickPoint">Курсор.</param>
        public AmplitudeThresholdButton GetClickedButton(Point clickPoint)
        {
            // Returns the first handle, in render order, whose screen-space Bounds contains the
            // point, or null when none does.
            AmplitudeThresholdButton button = null;
            // Проверяем входит ли мышь в прямоугольники
            foreach (AmplitudeThresholdButton pressetButton in buttonsList)
            {
                if (pressetButton == null)
                {
                    continue;
                }

                if (pressetButton.Bounds.Contains(clickPoint))
                {
                    button = pressetButton;
                    break;
                }
            }

            return button;
        }

        /// <summary>
        /// Устанавливает параметры точки линии в соответствии с заданным индексом и заданной величиной.
        /// </summary>
        /// <param name="value">Величина, задающая параметры для установки.</param>
        /// <param name="index">Индекс точки линии.</param>
        /// <returns>Признак того, была ли внесены изменения в ATС.</returns>
        public bool SetAtp(EchoCurvePoint value, int index)
        {
            // Проверка и коммит в соответствии с типом и состоянием кривой.
            bool isAmplitudeValid = !double.IsNaN(value.Amplitude);
            // A NaN coordinate means leave it unchanged, so either coordinate can be set alone;
            // the call is refused only when both are NaN.
            bool isDistanceValid = !double.IsNaN(value.Distance);

            // Модификация АТС доступна только если имеется ненулевое число точек и заданы соответствующие параметры для изменения.
            if (ThresholdData == null || !IsEditable || ThresholdData.Points == null || ((modifiedPoints != null && modifiedPoints.Count <= index) || !(isAmplitudeValid || isDistanceValid)))
            {
                // Refused when there is no data, the curve is not editable, there are no source
                // points, the index is past the modified copy, or both values are NaN; in that
                // case nothing is copied.
                return false;
            }

            // Copy-on-write: the source points are cloned one by one on the first accepted edit,
            // so the edits here leave ThresholdData.Points as it was and ResetAtc can restore it.
            if (modifiedPoints == null)
            {
                // Создаем модифицированную копию АТС
                if (ThresholdData.Points.Count <= index)
                {
                    // The index is checked against the source before copying, so a refused call
                    // leaves IsModified false.
                    return false;
                }

                modifiedPoints = new List<EchoCurvePoint>();
                foreach (var p in ThresholdData.Points)
                {
                    modifiedPoints.Add(new EchoCurvePoint(p.Distance, p.Amplitude));
                }
            }

            if (isAmplitudeValid)
            {
                var currentValue = value.Amplitude;
                // Clamping happens only when the chart has an Amplitude axis; otherwise the value
                // is stored as given. Example: with MinimumAmplitude 10, an input of 250000
                // becomes 200000 and an input of 5 becomes 10.
                var atpAxis = Chart.GetAxisByKey("Amplitude");
                if (atpAxis != null)
                {
                    // ограничиваем амплитуду диапазоном [MinimumAmplitude, MaxAtpAmplitude]
                    currentValue = Math.Max(ThresholdData.MinimumAmplitude, currentValue);
                    currentValue = Math.Min(MaxAtpAmplitude, currentValue);
                }

                modifiedPoints[index].Amplitude = currentValue;
            }

            if (isDistanceValid)
            {
                var currentValue = value.Distance;
                var distAxis = Chart.GetAxisByKey("Distance");
                // Example: axis edges 0 and 50, neighbours at 10 and 20, input 35. The axis clamp
                // keeps 35, the left bound keeps 35 and the right bound lowers it to 20, so points
                // stay ordered by distance. The neighbour bounds apply only when a Distance axis
                // exists.
                if (distAxis != null)
                {
                    // ограничиваем позицию линии диапазоном оси, но не меньше 0.0
                    currentValue = Math.Max(0.0, Math.Min(Math.Max(currentValue, distAxis.MinEdge), distAxis.MaxEdge));

                    // ограничиваем позицию горизонтальной линии слева и справа положением двух соседних точек.
                    if (modifiedPoints.Count > index)
                    {
                        // Point 0 is bounded below by 0. The last point has no right neighbour, so
                        // it can move up to the axis MaxEdge.
                        currentValue = Math.Max(index == 0 ? 0.0 : modifiedPoints[index - 1].Distance, currentValue); // ограничиваем слева
                        if (modifiedPoints.Count > index + 1)
                        {
                            currentValue = Math.Min(modifiedPoints[index + 1].Distance, currentValue); // ограничиваем справа
                        }
                    }
                }

                // Устанавливаем дистанцию.
                modifiedPoints[index].Distance = currentValue;
            }

            // Returns true for every accepted edit, even when clamping leaves the value unchanged.
            return true;
        }

        /// <summary>
        /// Сбрасывает ATС
        /// </summary>
        public void ResetAtc()
        {
            // With the copy gone, CurrentPoints, IsModified and the pen chosen by Render revert to
            // the source data, and IsEditable again depends only on ThresholdData.IsEnabled.
            modifiedPoints = null;
        }

        /// <summary>
        /// Разбивает пополам линию, связывающую с заданной точкой.
        /// </summary>
        /// <param name="index">Индекс точки порога выше или ниже которой разделяется линия.</param>
        public void SplitAtc(int index)
        {
            // Доступно только для АТС
            var isAmplitudeValid = IsEditable;
            // Does nothing unless the curve is editable; the copy-on-write step below works as in
            // SetAtp.
            if (isAmplitudeValid)
            {
                if (modifiedPoints == null)
                {
                    // Создаем модифицированную копию АТС
                    if (ThresholdData.Points.Count <= index)
                    {
                        return;
                    }

                    modifiedPoints = new List<EchoCurvePoint>();
                    foreach (var p in ThresholdData.Points)
                    {
                        modifiedPoints.Add(new EchoCurvePoint(p.Distance, p.Amplitude));
                    }
                }

                // The new point takes the split point's amplitude, so the drawn step shape stays
                // the same until the new point is moved; only an extra handle appears.
                var amp = modifiedPoints[index].Amplitude;
                var dist = modifiedPoints[index].Distance;
                var distAxis = Chart.GetAxisByKey("Distance");
                if (index == 0)
                {
                    // Example with axis Range 40: the lone point moves to distance 0 and a second
                    // point is added at 20, both with the same amplitude.
                    if (modifiedPoints.Count == 1)
                    {
                        // Спилитили самую верхнюю точку - добавляем ровно по центру.
                        dist = distAxis.Range / 2.0;
                        modifiedPoints[0].Distance = 0.0;
                        modifiedPoints[0].Amplitude = amp;
                        modifiedPoints.Add(new EchoCurvePoint(dist, amp));
                    }
                    else
                    {
                        // Спилили верхнюю точку - добавляем на полпути к следующей.
                        dist = distAxis.LimitToRange(modifiedPoints[1].Distance) / 2.0;
                        // Example: if the second point is at 30 after LimitToRange, the first
                        // point is replaced by one at 15 and a point at 0 is inserted before it,
                        // so the list reads 0, 15, 30. The old first distance is dropped.
                        modifiedPoints[index] = new EchoCurvePoint(dist, amp);
                        modifiedPoints.Insert(index, new EchoCurvePoint(0.0, amp));
                    }
                }
                else if (index == modifiedPoints.Count - 1)
                {
                    // Добавляем на полпути к концу длины.
                    dist = (distAxis.Range + dist) / 2.0;
                    // Example: Range 40 and a last point at 20 give a new last point at 30,
                    // halfway to the axis Range.
                    modifiedPoints.Add(new EchoCurvePoint(dist, amp));
                }
                else
                {
                    // Добавляем на полпути к следующей точке.
                    dist = (distAxis.LimitToRange(modifiedPoints[index + 1].Distance) + dist) / 2.0;
                    // Example: a point at 10 and the next at 30 give a new point at 20. It is
                    // inserted right after the split point, so distance order holds.
                    modifiedPoints.Insert(index + 1, new EchoCurvePoint(dist, amp));
                }
            }
        }

        /// <summary>
        /// Соединяет вершины кривой
        /// </summary>
        /// <param name="index">Индекс точки порога, следующая за которой удаляется.</param>
        public void MergeAtc(int index)
        {
            // Доступны только для точек АТС кроме нижней
            if (IsEditable && this.CurrentPoints != null && index < CurrentPoints.Count - 1)
            {
                // The outer guard needs at least two points and an index below the last one, so a
                // merge can't leave fewer than one point. The copy-on-write step works as in
                // SetAtp.
                if (modifiedPoints == null)
                {
                    // Создаем модифицированную копию АТС
                    if (ThresholdData.Points.Count <= index)
                    {
                        return;
                    }

                    modifiedPoints = new List<EchoCurvePoint>();
                    foreach (var p in ThresholdData.Points)
                    {
                        modifiedPoints.Add(new EchoCurvePoint(p.Distance, p.Amplitude));
                    }
                }

                // Removing the point after index makes point index's amplitude run on to the
                // following point's distance. Example: points at 0, 10 and 20 with MergeAtc(0)
                // leave 0 and 20.
                modifiedPoints.RemoveRange(index + 1, 1);
            }
        }

        /// <summary>
        /// Returning early leaves FinalGeometry and the handle list from the previous render in
        /// place.
        /// </summary>
        public override void Render(DrawingContext dc)
        {
            // A far-off coordinate. It is the start distance of both polygons and the amplitude of
            // the main polygon's closing edge.
            var upperAmplitude = -100000.0;
            if (!ValidateAtp() || this.Chart == null)
            {
                return;
            }

            // Maps data points (X amplitude, Y distance) to screen. Its Inverse is used below to
            // carry AxesRect corners back into data units.
            var dataTransform = GetAxesTransformWithScale("Amplitude", "Distance");
            if (dataTransform == null)
            {
                return;
            }

            // AxesRect is in screen units. It serves both as the clip and as the rectangle a
            // handle must touch to exist.
            var invertedRect = this.Chart.AxesRect;

            // рисуем кривую
            var mainLine = new PathFigure { IsClosed = true };

            var atpGeometry = new PathFigure { IsClosed = true };

            var points = modifiedPoints ?? ThresholdData.Points;
            var atpPen = modifiedPoints == null ? AtcNormalPen : AtcModifiedPen;

            // Handles from the previous render are discarded here, and each handle added below
            // gets its Bounds set in the final loop.
            buttonsList = new List<AmplitudeThresholdButton>(points.Count);
            // The outline starts at the first amplitude and the far-off distance, so the first
            // point's own distance is never drawn.
            Point p1 = new Point(points[0].Amplitude, points[0].Distance);
            mainLine.StartPoint = new Point(p1.X, upperAmplitude);
            Point pp = mainLine.StartPoint;
            // Each point adds two segments: one from the previous point, at its amplitude, down to
            // this point's distance (p2), and one across at that distance to this point's
            // amplitude. Example: (a=5, d=0) then (a=8, d=10) add (5,10) and (8,10).
            for (int i = 1; i < points.Count; ++i)
            {
                Point p = new Point(points[i].Amplitude, points[i].Distance);
                Point p2 = new Point(pp.X, p.Y);
                mainLine.Segments.Add(new LineSegment(p2, true));
                mainLine.Segments.Add(new LineSegment(p, true));
                // The segment pp→p2 keeps the previous amplitude, so MakeButton types it Amplitude
                // and ties it to point i-1. The segment p2→p keeps the distance and becomes a
                // Distance handle for point i. Segments entirely outside the axes get no handle.
                if (IsEditable)
                {
                    // Делаем кнопки управления только при редактировании
                    AmplitudeThresholdButton button = MakeButton((uint)(i - 1), pp, p2, invertedRect, dataTransform);
                    if (button != null)
                    {
                        buttonsList.Add(button);
                    }

                    // Вертикальная линия
                    button = MakeButton((uint)i, p2, p, invertedRect, dataTransform);
                    if (button != null)
                    {
                        buttonsList.Add(button);
                    }
                }

                // From here on steps start at the real point rather than the far-off start.
                pp = p;
            }

            //Последняя грань
            if (points.Count == 1)
            {
                // With one point the curve is a single line at its amplitude, so one Amplitude
                // handle spans the axes rectangle's distance range, obtained by inverting its
                // corners.
                if (IsEditable)
                {
                    Point inveredTopLeft = dataTransform.Inverse.Transform(invertedRect.TopLeft);

                    Point inveredBottomRight = dataTransform.Inverse.Transform(invertedRect.BottomRight);
                    AmplitudeThresholdButton button = MakeButton(0, new Point(p1.X, inveredTopLeft.Y), new Point(p1.X, inveredBottomRight.Y), invertedRect, dataTransform);
                    if (button != null)
                    {
                        buttonsList.Add(button);
                    }
                }
            }
            else if (points.Count > 1 && IsEditable)
            {
                // The last point's amplitude line runs from that point to the axes rectangle's
                // bottom-right distance, and its handle edits the last point's amplitude.
                Point inveredBottomRight = dataTransform.Inverse.Transform(invertedRect.BottomRight);
                AmplitudeThresholdButton button = MakeButton((uint)(points.Count - 1), pp, new Point(pp.X, inveredBottomRight.Y), invertedRect, dataTransform);
                if (button != null)
                {
                    buttonsList.Add(button);
                }
            }

            // The fill reaches past the last point by one axis Range, and at least to MaxEdge plus
            // Range. Example: MaxEdge 50, Range 40 and a last distance of 70 give max(90, 110) =
            // 110. Without an axis, 100 and 1000 are used.
            var distExtension = distanceAxis == null ? 100.0 : distanceAxis.Range;
            var dist = distanceAxis == null ? 1000d : distanceAxis.MaxEdge + distExtension;
            var bottomDistance = Math.Max(dist, pp.Y + distExtension);
            // The outline goes to that distance, across to the far-off amplitude and back to the
            // start, which closes the region on the smaller-amplitude side of the steps.
            mainLine.Segments.Add(new LineSegment(new Point(pp.X, bottomDistance), true));
            mainLine.Segments.Add(new LineSegment(new Point(upperAmplitude, bottomDistance), true));
            mainLine.Segments.Add(new LineSegment(new Point(upperAmplitude, mainLine.StartPoint.Y), true));
            mainLine.Freeze();
            // The transform is attached to the geometry, so the Combine calls and drawing below
            // work in screen units.
            var mainAtpGeometry = new PathGeometry(new[] { mainLine }, FillRule.EvenOdd, dataTransform);
            mainAtpGeometry.Freeze();

            // рисуем кривую "ближней зоны"
            PathGeometry fadeGeometry = null;
            // The near-zone part is added only when both near-zone values are numbers with a
            // magnitude of at least 1e-6.
            if (!double.IsNaN(ThresholdData.NearZoneAmplitude)
                && !double.IsNaN(ThresholdData.NearZoneDistance)
                && Math.Abs(ThresholdData.NearZoneAmplitude) >= 0.000001
                && Math.Abs(ThresholdData.NearZoneDistance) >= 0.000001)
            {
                // The near-zone polygon runs from the far-off start along NearZoneAmplitude to
                // referenceOffset, through ThresholdAtDist1 and ThresholdAtDist2 at one and two
                // thirds of NearZoneDistance, to amplitude 0 at NearZoneDistance, then out to
                // amplitude -200000 and back. Example: NearZoneDistance 3 and offset 1 put
                // vertices at distances 1, 2, 3 and 4.
                var offset = referenceOffset + ThresholdData.NearZoneDistance;

                atpGeometry.StartPoint = new Point(ThresholdData.NearZoneAmplitude, upperAmplitude);
                atpGeometry.Segments.Add(new LineSegment(new Point(ThresholdData.NearZoneAmplitude, referenceOffset), true));
                atpGeometry.Segments.Add(new LineSegment(new Point(ThresholdData.ThresholdAtDist1, 0.3333333333333333 * ThresholdData.NearZoneDistance + referenceOffset), true));
                atpGeometry.Segments.Add(new LineSegment(new Point(ThresholdData.ThresholdAtDist2, 0.6666666666666666 * ThresholdData.NearZoneDistance + referenceOffset), true));
                atpGeometry.Segments.Add(new LineSegment(new Point(0.0, offset), true));
                atpGeometry.Segments.Add(new LineSegment(new Point(-200000, offset), true));
                atpGeometry.Segments.Add(new LineSegment(new Point(-200000, upperAmplitude), true));
                atpGeometry.Freeze();

                var atpGeom = new PathGeometry(new[] { atpGeometry }, FillRule.EvenOdd, dataTransform);
                atpGeom.Freeze();

                // The union is kept in finalGeometry, so FinalGeometry exposes the combined shape
                // from the last Render.
                this.finalGeometry = Geometry.Combine(mainAtpGeometry, atpGeom, GeometryCombineMode.Union, null);
                this.finalGeometry.Freeze();

                // Рассчитываем геометрию затененного участка - между кривыми ближней зоны и основной кривой.
                fadeGeometry = Geometry.Combine(
                    Geometry.Combine(mainAtpGeometry, this.finalGeometry, GeometryCombineMode.Xor, null),
                    new RectangleGeometry(invertedRect),
                    GeometryCombineMode.Intersect,
                    null);
                // Xor of the main polygon with the union leaves only the area the near-zone
                // polygon adds. It is cut to the axes rectangle and outlined with the dashed pen
                // below.
                fadeGeometry.Freeze();
            }
            else
            {
                // Without a near zone, fadeGeometry stays null and nothing is drawn for it.
                this.finalGeometry = mainAtpGeometry;
            }

            // The clip keeps both curves inside the axes rectangle. Handles are drawn after Pop,
            // so they aren't clipped.
            dc.PushClip(new RectangleGeometry(invertedRect));
            dc.DrawGeometry(null, (Pen)AtcWithoutNearZonePen.GetAsFrozen(), fadeGeometry);

            // Сама кривая
            dc.DrawGeometry(FadeBrush, atpPen, this.finalGeometry);
            dc.Pop();

            // Big handles with arrows are used while the chart reports the mouse inside the
            // inflated axes area; otherwise the small plain circles are used.
            var drawingVisual = this.Chart.IsMouseInsideInflatedAxes(new Size(15.0, 15.0)) ? BigButton : SmallButton;
            {
                var visual = drawingVisual;
                var visualBrush = new VisualBrush(visual);
                {
                    foreach (AmplitudeThresholdButton button in buttonsList)
                    {
                        // The ellipse is drawn around the origin, so the visual's content bounds,
                        // moved by Position, centre on the handle. GetClickedButton tests exactly
                        // these Bounds.
                        button.Bounds = Rect.Offset(visual.ContentBounds, button.Position.X, button.Position.Y);
                        if (button.Type == AmplitudeThresholdButtonType.Amplitude)
                        {
                            dc.DrawRectangle(visualBrush, null, button.Bounds);
                        }
                        else
                        {
                            // Distance handles are rotated 90° about their centre to turn the
                            // arrows, while their stored Bounds stay unrotated.
                            dc.PushTransform(new RotateTransform(90.0, button.Position.X, button.Position.Y));
                            dc.DrawRectangle(visualBrush, null, button.Bounds);
                            dc.Pop();
                        }
                    }
                }
            }
        }

        private bool ValidateAtp()
        {
            // Render needs a visible curve and at least one point in either the source or the
            // modified list.
            return IsVisible
                && ThresholdData != null
                && ((ThresholdData.Points != null && ThresholdData.Points.Count != 0)
                    || (modifiedPoints != null && modifiedPoints.Count != 0));
        }

        /// <summary>
        /// Проверяет корректность параметров ближней зоны порога.
        /// </summary>
        private bool ValidateAntennaThreshold()
        {
            return ThresholdData != null
                && !double.IsNaN(ThresholdData.NearZoneAmplitude) && !double.IsInfinity(ThresholdData.NearZoneAmplitude)
                && !double.IsNaN(ThresholdData.NearZoneDistance) && !double.IsInfinity(ThresholdData.NearZoneDistance);
        }

        /// <summary>
        /// Draws a circle of radius size around the origin. With arrowsPen it adds a chevron whose
        /// tip is at -0.7·size on X, plus a copy turned 180° about the origin that points the other
        /// way.
        /// </summary>
        private DrawingVisual CreateAtpButtonVisual(double size, Pen pen, Brush brush, Pen arrowsPen)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            EllipseGeometry ellipseGeometry = new EllipseGeometry(new Point(0.0, 0.0), size, size);
            GeometryGroup arrows = null;
            if (arrowsPen != null)
            {
                arrows = new GeometryGroup();
                GeometryGroup geometryGroup = new GeometryGroup();
                Point point1 = new Point(-(size * 0.2), -(size * 0.6));
                Point point2 = new Point(-(size * 0.7), 0.0);
                Point point3 = new Point(-(size * 0.2), size * 0.6);
                geometryGroup.Children.Add(new LineGeometry(point1, point2));
                geometryGroup.Children.Add(new LineGeometry(point2, point3));
                GeometryGroup geometryGroup1 = geometryGroup.Clone();
                geometryGroup1.Transform = new RotateTransform(180.0, 0.0, 0.0);
                arrows.Children.Add(geometryGroup);
                arrows.Children.Add(geometryGroup1);
            }

            drawingContext.DrawGeometry(brush, pen, ellipseGeometry);
            if (arrows != null)
            {
                drawingContext.DrawGeometry(null, arrowsPen, arrows);
            }

            drawingContext.Close();
            return drawingVisual;
        }

        /// <summary>
        /// Создает новую кнопку для манипулирования ATC.
        /// </summary>
        /// <param name="pointIndex">Идентификатор точки с которой связана кнопка.</param>
        /// <param name="pnt1">Точка начала линии на экране.</param>
        /// <param name="pnt2">Точка конца линии на экране.</param>
        /// <param name="clipRect">Прямоугольник в который входит кнопка.</param>
        /// <param name="transform">Transform преобразования на координаты в Rect.</param>
        private AmplitudeThresholdButton MakeButton(uint pointIndex, Point pnt1, Point pnt2, Rect clipRect, Transform transform)
        {
            AmplitudeThresholdButton button = null;
            // The data line is mapped to screen by the transform and widened with a 1-unit pen, so
            // even an axis-aligned line has area. It is then intersected with clipRect, and an
            // empty result means no handle.
            LineGeometry lineGeom = new LineGeometry(pnt1, pnt2, transform);
            PathGeometry outlinedGeom = lineGeom.GetWidenedPathGeometry(new Pen(Brushes.Black, 1), 0.1, ToleranceType.Absolute);
            PathGeometry resGeom = Geometry.Combine(outlinedGeom, new RectangleGeometry(clipRect), GeometryCombineMode.Intersect, null);
            if (!resGeom.Bounds.IsEmpty)
            {
                // Определяем ориентацию линии - вертикальная или горизонтальная.
                AmplitudeThresholdButtonType buttonType;
                // The orientation test compares raw data deltas, amplitude against distance,
                // before the transform. Equal deltas, including a zero-length line, give
                // Amplitude.
                if (Math.Abs(pnt1.X - pnt2.X) > Math.Abs(pnt1.Y - pnt2.Y))
                {
                    buttonType = AmplitudeThresholdButtonType.Distance;
                }
                else
                {
                    buttonType = AmplitudeThresholdButtonType.Amplitude;
                }

                // The handle sits at the centre of the visible part of the line, so a partly
                // clipped segment still gets its handle inside the axes.
                Point p = new Point(resGeom.Bounds.Left + resGeom.Bounds.Width / 2, resGeom.Bounds.Top + resGeom.Bounds.Height / 2);
                button = new AmplitudeThresholdButton(buttonType, pointIndex, p);
            }

            return button;
        }
    }
}
