using System;

namespace Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline
{
    /// <summary>
    /// Запись события (alert) шкалы времени истории: запись журнала событий базы данных истории
    /// (Trend с AlertLogDetails) или активное событие прибора.
    /// </summary>
    public class AlertRecord : RecordBase
    {
        /// <summary>
        /// Holds DateTime.MaxValue while the event has not ended, so subtracting Timestamp from it
        /// gives a huge span rather than a duration.
        /// </summary>
        private DateTime endTimestamp;
        private uint alertDetails;

        /// <summary>
        /// Создает запись события.
        /// </summary>
        /// <param name="id">Номер записи в базе данных истории; отрицательный у активного события.</param>
        /// <param name="percentValue">Значение записи в процентах диапазона.</param>
        /// <param name="timestamp">Местное время начала события.</param>
        /// <param name="timeSelectionInterval">Промежуток времени, который запись занимает на шкале.</param>
        /// <param name="endTimestamp">Местное время конца события (DateTime.MaxValue, пока событие не кончилось).</param>
        /// <param name="alertCategory">Категория события (<see cref="AlertCategories"/>).</param>
        /// <param name="alertCode">Код события (номер бита сводки событий) или особая запись из <see cref="AlertCategories"/>.</param>
        /// <param name="alertDetails">Подробности события (подробная информация журнала).</param>
        /// <param name="isActive">Активно ли событие сейчас.</param>
        public AlertRecord(long id, double percentValue, DateTime timestamp, TimeSpan timeSelectionInterval,
            DateTime endTimestamp, int alertCategory, int alertCode, uint alertDetails, bool isActive)
            : base(id, percentValue, timestamp, timeSelectionInterval)
        {
            // Category, code and activity are fixed here. Only the end time and details can change
            // later, and they raise change notifications.
            this.endTimestamp = endTimestamp;
            this.AlertCategory = alertCategory;
            // Negative codes mark the special Downloading and NoActiveAlerts rows, which are not
            // device events.
            this.AlertCode = alertCode;
            this.alertDetails = alertDetails;
            this.IsActive = isActive;
        }

        /// <summary>
        /// Местное время конца события.
        /// </summary>
        public DateTime EndTimestamp
        {
            get { return this.endTimestamp; }
            // The literal name must match the property; a rename would leave notifications naming
            // the old property.
            set { this.Set("EndTimestamp", ref this.endTimestamp, value); }
        }

        /// <summary>
        /// Категория события (<see cref="AlertCategories"/>); списки сортируют по ней.
        /// </summary>
        public int AlertCategory { get; }

        /// <summary>
        /// Код события; отрицательный у особых записей (<see cref="AlertCategories.Downloading"/>,
        /// <see cref="AlertCategories.NoActiveAlerts"/>).
        /// </summary>
        public int AlertCode { get; }

        /// <summary>
        /// Подробности события.
        /// </summary>
        public uint AlertDetails
        {
            get { return this.alertDetails; }
            set { this.Set("AlertDetails", ref this.alertDetails, value); }
        }

        /// <summary>
        /// Активно ли событие сейчас (иначе это запись истории).
        /// </summary>
        public bool IsActive { get; }
    }
}
