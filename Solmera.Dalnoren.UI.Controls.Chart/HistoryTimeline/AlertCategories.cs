namespace Solmera.Dalnoren.UI.Controls.Chart.HistoryTimeline
{
    /// <summary>
    /// Категории событий, как их дает база данных истории (DatabaseManager.ProvideAlertCategory) и
    /// IAlertInformationProvider.ProvideAlertCategory, и коды особых записей списка событий.
    /// </summary>
    public static class AlertCategories
    {
        /// <summary>
        /// Нет события.
        /// </summary>
        public const int None = 0;

        /// <summary>
        /// Предупреждение.
        /// </summary>
        public const int Warning = 1;

        /// <summary>
        /// Информация.
        /// </summary>
        public const int Information = 2;

        /// <summary>
        /// Важное событие.
        /// </summary>
        public const int Important = 3;

        /// <summary>
        /// Критическое событие.
        /// </summary>
        public const int Critical = 4;

        /// <summary>
        /// Особая запись «Загрузка...»: журнал событий прибора еще читается.
        /// </summary>
        public const int Downloading = -1;

        /// <summary>
        /// Особая запись «Активных событий нет».
        /// </summary>
        public const int NoActiveAlerts = -2;
    }
}
