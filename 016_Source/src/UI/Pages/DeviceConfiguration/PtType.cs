namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// Класс точности
   /// </summary>
   public enum PtType: uint
   {
      /// <summary>
      /// Не определен
      /// </summary>
      Undefined = 0,

      /// <summary>
      /// Класс точности А
      /// </summary>
      A = 1,

      /// <summary>
      /// Класс точности B
      /// </summary>
      B = 2,

      /// <summary>
      /// Класс точности C
      /// </summary>
      C = 3,

      /// <summary>
      /// Класс точности D
      /// </summary>
      D = 4,

      /// <summary>
      /// Класс точности E
      /// </summary>
      E = 5,

      /// <summary>
      /// Класс точности F
      /// </summary>
      F = 6,

      /// <summary>
      /// Класс точности G
      /// </summary>
      G = 7,
   }
}
