namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// Состояния страници верификации измерителя
   /// </summary>
   public enum SmvState
   {
      /// <summary>
      /// Начальное состояние страницы
      /// </summary>
      Initial,
      /// <summary>
      /// Состояние "Отчет"
      /// </summary>
      Summary,
      /// <summary>
      /// Состояние "Проверка(запись) Basic"
      /// </summary>
      RecordBasic,
      /// <summary>
      /// Состояние "Проверка(запись) Pro"
      /// </summary>
      RecordPro,
      /// <summary>
      /// Состояние "Изменения в конфигурации с последней сессии измерителя"
      /// </summary>
      ConfigurationChanges,
   }
}
