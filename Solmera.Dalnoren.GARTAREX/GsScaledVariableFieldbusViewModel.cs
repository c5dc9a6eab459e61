using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{  
  /// <summary>
  ///   ViewModel to the guided setup scaled variable page in the variant with Fieldbus.
  /// </summary>
  public class GsScaledVariableFieldbusViewModel : GsScaledVariableViewModel
  {
    /// <summary>
    ///   Initializes a new instance of the GsScaledVariableFieldbusViewModel class.
    /// </summary>
    /// <param name="uipTools">Device UipTools.</param>
    /// <param name="parentPage">Parent page.</param>
    /// <param name="isOptional">True if the page is optional.</param>
    public GsScaledVariableFieldbusViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
      : base(uipTools, parentPage, isOptional)
    {
      // Added so IsScaledVariableShown can read the host flag from this page's parameters.
      this.Parameters.AddParameter("CM_HostData-Scratch_49", ParameterHandling.Unlimited);
    }

    /// <summary>
    ///   Checks if the host shows the scaled variable (mask 128 of the host data).
    /// </summary>
    /// <param name="parameters">The page's parameters, holding CM_HostData-Scratch_49.</param>
    /// <returns>True if the scaled variable is shown.</returns>
    public static bool IsScaledVariableShown(ParameterCache parameters)
    {
      bool isValid = false;

      uint result;
      if (uint.TryParse(parameters["CM_HostData-Scratch_49"].DisplayValue, out result))
      {
        // Tests bit 128 only: 130 gives true, 2 gives false, and an unparseable value gives false.
        isValid = (result & (uint)128) == 128;
      }

      return isValid;
    }

    /// <summary>
    ///   Checks if the page is valid.
    /// </summary>
    /// <returns>True if the page is valid.</returns>
    protected override bool CheckValidity()
    {
      bool isValid = IsScaledVariableShown(this.Parameters);

      // True when the scaled variable option is off, whatever the name suggests.
      bool isScaledVariableEnabled =
        !(this.UipTools.Device.Options as R5408DeviceOptions).IsOptionScaledVariableEnabled;

      // Calculation method "0" on a write protected device also makes the page invalid.
      if (this.Parameters["PM_ScaledVar-CalcMethod"].DisplayValue.Equals("0") && this.UipTools.Device.Options.IsWriteProtected)
      {
        isScaledVariableEnabled = true;
      }

      // Valid only if the host shows the variable, the option is on, and the method-0
      // write-protect case does not apply.
      return isValid && !isScaledVariableEnabled;
    }
  }
}
