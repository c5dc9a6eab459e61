using Solmera.Dalnoren.Database;

namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// тип делегата для события выбора записи верификации
   /// </summary>
   public delegate void SmvRecordSelectedEventHandler(object sender, SmvRecordSelectedEventArgs e);
}
