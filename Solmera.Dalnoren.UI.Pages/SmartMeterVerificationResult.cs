using System;

namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// Тип верификации измерителя
   /// </summary>
   public enum SmartMeterVerificationType
   {
      /// <summary>
      /// Ручная 
      /// </summary>
      Manual,
      /// <summary>
      /// По расписанию
      /// </summary>
      Scheduled
   }

   /// <summary>
   /// Перечисление возможных результатов верификации измерителя. 
   /// Результаты могут быт комбинированными(flag)
   /// </summary>
   [Flags]
   public enum SmartMeterVerificationResult : uint
   {
      /// <summary>
      /// Проверка успешная
      /// </summary>
      Passed = 1,
      /// <summary>
      /// Полный прогон
      /// </summary>
      FullRun = 2,
      /// <summary>
      /// Конфигурация изменилась
      /// </summary>
      ConfigurationChanged = 4,
      /// <summary>
      /// По расписанию
      /// </summary>
      ScheduledRun = 8,
      /// <summary>
      /// Отмена
      /// </summary>
      Canceled = 0x10,
   }
}
