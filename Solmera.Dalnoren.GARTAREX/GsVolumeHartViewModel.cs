using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// The view model for the specific fields for Volume Guided Setup page.
    /// </summary>
    public class GsVolumeHartViewModel : GsVolumeViewModel
    {
        public GsVolumeHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            // All four values are cached so CheckValidity can compare them without a device read.
            this.Parameters.AddParameter("AoutCtrl-PVAssignment", Framework.ParameterHandling.Cached);
            this.Parameters.AddParameter("CM_VarMap-V1", Framework.ParameterHandling.Cached);
            this.Parameters.AddParameter("CM_VarMap-V2", Framework.ParameterHandling.Cached);
            this.Parameters.AddParameter("CM_VarMap-V3", Framework.ParameterHandling.Cached);
        }

        #region readonly
        protected override bool CheckValidity()
        {
            // The comparison is on text, so only the exact display value "4" matches. If any one
            // of the four holds it, that is enough.
            bool isPV = this.Parameters["AoutCtrl-PVAssignment"].DisplayValue.Equals("4")
                        || this.Parameters["CM_VarMap-V1"].DisplayValue.Equals("4")
                        || this.Parameters["CM_VarMap-V2"].DisplayValue.Equals("4")
                        || this.Parameters["CM_VarMap-V3"].DisplayValue.Equals("4");

            // In read only mode level 0 is possible value for volume. Thus, this case should not affect the page validity
            // in these conditions.
            bool isLev0 = this.Parameters["PM_Volume-VolCalcMethod"].DisplayValue.Equals("0")
                && this.UipTools.Device.Options.IsWriteProtected;

            // Same rule as the fieldbus page: valid only when "4" is found and the level-0
            // read-only case does not apply.
            return isPV && !isLev0; 
        }

        #endregion
    }
}
