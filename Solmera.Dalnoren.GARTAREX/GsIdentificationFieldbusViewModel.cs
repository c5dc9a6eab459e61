/*
 * Wizard page for identification data: antenna type and extension length, serial number, model
 * code and the RB.PD_TAG parameter. CanMoveToPreviousPage always returns false, so the wizard
 * offers no step back from here.
 */
namespace Solmera.Dalnoren.GARTAREX
{
	using Solmera.Dalnoren.UI;

	public class GsIdentificationFieldbusViewModel : WizardPageBase
	{
		public GsIdentificationFieldbusViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
		{
			this.Label.Reference = "STR_Identification";

			this.Parameters.AddParameter("PM_Tank-AntennaType");
			this.Parameters.AddParameter("CM_Factory-FinalAssemblySerialNo_0");
			this.Parameters.AddParameter("CM_Factory-ModelCode_0");
			this.Parameters.AddParameter("PM_Tank-AntennaExtensionLength");
			this.Parameters.AddParameter("RB.PD_TAG");
		}

		public override string Name
		{
			get { return "Identification"; }
		}

		public override bool CanMoveToPreviousPage()
		{
			return false;
		}
	}
}
