/*
 * Backs the page that shows revision data: it registers the device, software and hardware revision
 * parameters and the ITK version, with default handling. It also captures the UIP version from the
 * device information once, at construction.
 */
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Fieldbus {
	public class DeviceInfoRevisionsViewModel : DevicePageBase {
		#region Constructors

		public DeviceInfoRevisionsViewModel(UipUiTools uipTools, IPage parentPage) :
			base(uipTools, parentPage) {
			this.Label.Reference = "STR_Revisions";

			this.Parameters.AddParameter("RB.DEV_REV");
			this.Parameters.AddParameter("DeviceInfo-ApplSWVerNum");
			this.Parameters.AddParameter("RB.SOFTWARE_REV");
			this.Parameters.AddParameter("RB.HARDWARE_REVISION");
			this.Parameters.AddParameter("RB.ITK_VER");

			// set the UIP version (which is defined during the uip build process)
			this.UipVersion = uipTools.Device.DeviceInformation.UipVersion;
		}

		#endregion

		#region Properties

		public override string Name {
			get { return "Revisions"; }
		}

		/// <summary>
		/// Get-only and read once in the constructor, so it does not change while the page is open.
		/// </summary>
		public string UipVersion { get; }

		#endregion
	}
}
