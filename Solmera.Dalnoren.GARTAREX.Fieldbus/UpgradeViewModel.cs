using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    /// <summary>
    /// Representation model of Upgrade page (the paid software options of the device and how to upgrade them)
    /// </summary>
    public class UpgradeViewModel : DevicePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        /// <param name="isFieldbus">True if the device is a Foundation Fieldbus device (the upgrade goes through the resource block).</param>
        public UpgradeViewModel(UipUiTools uipTools, IPage parentPage, bool isFieldbus)
            : base(uipTools, parentPage)
        {
            this.Label.Reference = "STR_Upgrade";
            // Taken from the caller as given, without asking the device.
            this.IsFieldbus = isFieldbus;

            // Display only: the page shows which software functions are active and does not write
            // this parameter back.
            this.Parameters.AddParameter("DeviceInfo-SwFuncActive", ParameterHandling.IsDisplayOnly);
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Upgrade"; }
        }

        /// <summary>
        /// Gets a value indicating whether the device is a Foundation Fieldbus device.
        /// </summary>
        public bool IsFieldbus { get; }
    }
}
