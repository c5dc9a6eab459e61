using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline
{
    /// <summary>
    /// Шкала времени истории, которую страницы эхо-кривой и событий размещают под графиком и на которую переводят фокус.
    /// Страницы этой версии не задают ей ни данных, ни выбора (их разметка называет только сам элемент и его событие TargetUpdated).
    /// </summary>
    public class HistoryTimelineChart : Control
    {
    }
}
