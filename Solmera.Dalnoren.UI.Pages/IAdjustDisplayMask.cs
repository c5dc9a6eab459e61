using System.Collections;
using System.Collections.Generic;

namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// интерфейс объекта содержащего параметры,
   /// который может подкорректировать их маску отображения
   /// </summary>
   public interface IAdjustDisplayMask
   {
      /// <summary>
      /// Корректировка отображения параметров в соответствии с моделью устройства
      /// </summary>
      /// <param name="parameters">Параметры устройства для каждого из которых устанавливается маска отображения в соответствии с опциями устройства</param>
      void AdjustDisplayMask(IEnumerable<IParameterViewModel> parameters);
   }
}
