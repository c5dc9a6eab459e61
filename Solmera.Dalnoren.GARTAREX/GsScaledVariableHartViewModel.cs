using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{  
  /// <summary>
  ///   ViewModel to the guided setup scaled variable page in the variant with HART.
  /// </summary>
  public class GsScaledVariableHartViewModel : GsScaledVariableViewModel
  {
    /// <summary>
    ///   Initializes a new instance of the GsScaledVariableHartViewModel class.
    /// </summary>
    /// <param name="uipTools">Device UipTools.</param>
    /// <param name="parentPage">Parent page.</param>
    /// <param name="isOptional">True if the page is optional.</param>
    public GsScaledVariableHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
      : base(uipTools, parentPage, isOptional)
    {
      this.Parameters.AddParameter("AoutCtrl-PVAssignment", ParameterHandling.Unlimited);
      this.Parameters.AddParameter("CM_VarMap-V1", ParameterHandling.Unlimited);
      this.Parameters.AddParameter("CM_VarMap-V2", ParameterHandling.Unlimited);
      this.Parameters.AddParameter("CM_VarMap-V3", ParameterHandling.Unlimited);
    }

    /// <summary>
    ///   Checks if the page is valid.
    /// </summary>
    /// <returns>True if the page is valid.</returns>
    protected override bool CheckValidity()
    {
      bool isValid = false;

      // Requires "6" to be assigned to the PV assignment or to any of V1 to V3. Display values are
      // compared as strings.
      isValid =
        this.Parameters["AoutCtrl-PVAssignment"].DisplayValue.Equals("6") ||
        this.Parameters["CM_VarMap-V1"].DisplayValue.Equals("6") ||
        this.Parameters["CM_VarMap-V2"].DisplayValue.Equals("6") ||
        this.Parameters["CM_VarMap-V3"].DisplayValue.Equals("6");

      // Holds true when the scaled-variable option is not enabled. The page is valid only while
      // this stays false.
      bool isScaledVariableEnabled =
        !(this.UipTools.Device.Options as R5408DeviceOptions).IsOptionScaledVariableEnabled;

      // Calculation method "0" on a write-protected device also makes the page invalid, regardless
      // of the option.
      if (this.Parameters["PM_ScaledVar-CalcMethod"].DisplayValue.Equals("0") && this.UipTools.Device.Options.IsWriteProtected)
      {
        isScaledVariableEnabled = true;
      }

      return isValid && !isScaledVariableEnabled;
    }
  }
}
