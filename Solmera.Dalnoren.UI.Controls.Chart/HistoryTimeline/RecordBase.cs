using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline
{
    /// <summary>
    /// Запись шкалы времени истории: одна запись базы данных истории (Trend) в том виде, в каком её показывают
    /// шкала времени и списки событий.
    /// </summary>
    public abstract class RecordBase : ObservableObject
    {
        private DateTime timestamp;
        private bool isSelected;

        /// <summary>
        /// Создает запись.
        /// </summary>
        /// <param name="id">Номер записи в базе данных истории (TrendId).</param>
        /// <param name="percentValue">Значение записи в процентах диапазона (Trend.Value).</param>
        /// <param name="timestamp">Местное время записи.</param>
        /// <param name="timeSelectionInterval">Промежуток времени, который запись занимает на шкале.</param>
        protected RecordBase(long id, double percentValue, DateTime timestamp, TimeSpan timeSelectionInterval)
        {
            // Negative ids mark records that are not in the history database, such as active
            // events.
            this.Id = id;
            this.PercentValue = percentValue;
            this.timestamp = timestamp;
            this.TimeSelectionInterval = timeSelectionInterval;
        }

        /// <summary>
        /// Номер записи в базе данных истории; отрицательный у записей, которых в базе нет (активные события).
        /// </summary>
        public long Id { get; }

        /// <summary>
        /// Значение записи в процентах диапазона.
        /// </summary>
        public double PercentValue { get; }

        /// <summary>
        /// Местное время записи.
        /// </summary>
        public DateTime Timestamp
        {
            get { return this.timestamp; }
            // Notifies under the literal "Timestamp", which must stay in step with the property
            // name.
            set { this.Set("Timestamp", ref this.timestamp, value); }
        }

        /// <summary>
        /// Промежуток времени, который запись занимает на шкале.
        /// </summary>
        public TimeSpan TimeSelectionInterval { get; }

        /// <summary>
        /// Выбрана ли запись (на шкале или в списке).
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set { this.Set("IsSelected", ref this.isSelected, value); }
        }

        /// <summary>
        /// Сообщает об изменении свойства, которое страница изменила без его установщика.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        public new void RaisePropertyChanged(string propertyName)
        {
            // Only widens access. It forwards unchanged to the base method, for pages that changed
            // a value without using its setter.
            base.RaisePropertyChanged(propertyName);
        }
    }
}
