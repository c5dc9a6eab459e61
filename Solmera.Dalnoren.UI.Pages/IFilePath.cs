using System.ComponentModel;
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
  /// <summary>
  /// Интерфейс сохраняющего в файле, объекта выдающего путь для файла
  /// </summary>
  public interface IFilePath: INotifyPropertyChanged
  {
    /// <summary>
    /// Возвращает полный путь к файлу, где сохраняет данные объект
    /// </summary>
    string FilePath { get; }


    /// <summary>
    /// Возвращает путь к папке где расположен файл, где сохраняет данные объект
    /// </summary>
    string FileFolder { get; }
    
    /// <summary>
    /// Возвращает имя файла с подтвержденной перезаписью. 
    /// </summary>
    string OverwriteConfirmedFilePath { set; get; }
  }
}
