using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// The view model for the specific fields for Volume Guided Setup page.
    /// </summary>
    public class GsVolumeFieldbusViewModel : GsVolumeViewModel
    {
        public GsVolumeFieldbusViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            // The raw value is kept in the cache and read as an unsigned number by CheckValidity.
            this.Parameters.AddParameter("CM_HostData-Scratch_49", Framework.ParameterHandling.Cached);
        }

        #region readonly
        protected override bool CheckValidity()
        {
            bool isPV = false;
            uint operationMode;
            // If the value does not parse as an unsigned integer, isPV stays false and the page is
            // invalid.
            if (uint.TryParse(this.Parameters["CM_HostData-Scratch_49"].DisplayValue, out operationMode))
            {
                // Only bit 0x0010 counts, e.g. 19 (0x13) sets isPV and 15 (0x0F) does not.
                isPV = ((operationMode & 0x0010) == 0x0010);
            }

            // In read only mode level 0 is possible value for volume. Thus, this case should not affect the page validity
            // in these conditions.
            bool isLev0 = this.Parameters["PM_Volume-VolCalcMethod"].DisplayValue.Equals("0")
                && this.UipTools.Device.Options.IsWriteProtected;

            // Valid only when the bit is set and the level-0 read-only case does not apply.
            return isPV && !isLev0; 
        }

        #endregion
    }
}
