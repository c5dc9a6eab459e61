/*
 * Checks a parameter view model's variable assignment against field-device options.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
   public interface IPaidParameterHelper
   {
      void CheckVariableAssignment(IParameterViewModel parameter, IFieldDeviceOptions deviceOptions);
   }
}
