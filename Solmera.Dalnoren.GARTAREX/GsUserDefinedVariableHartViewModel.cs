using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.Framework;


namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Model view of the user defined variable page in PlanMate guided setup for tank with HART option.
	/// </summary>
	public class GsUserDefinedVariableHartViewModel : GsUserDefinedVariableViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GsUserDefinedVariableHartViewModel" /> class
		/// </summary>
		public GsUserDefinedVariableHartViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
		{
			Parameters.AddParameter("AoutCtrl-PVAssignment", ParameterHandling.Polled);
			Parameters.AddParameter("CM_VarMap-V1", ParameterHandling.Polled);
			Parameters.AddParameter("CM_VarMap-V2", ParameterHandling.Polled);
			Parameters.AddParameter("CM_VarMap-V3", ParameterHandling.Polled);
		}


		/// <summary>
		/// Gets whether the page should be visible as part of the PlanMate's page sequence.
		/// </summary>
		protected override bool CheckValidity()
		{
			// This is an exact string match on each display value. A single "9" in any of the four
			// parameters is enough.
			bool showPage = Parameters["AoutCtrl-PVAssignment"].DisplayValue.Equals("9") ||
							Parameters["CM_VarMap-V1"].DisplayValue.Equals("9") ||
							Parameters["CM_VarMap-V2"].DisplayValue.Equals("9") ||
							Parameters["CM_VarMap-V3"].DisplayValue.Equals("9");
			
			// The page is enabled and user defined variable is only supported on HART when licensed
			bool isUserDefinedVariableEnabled = ((R5408DeviceOptions)UipTools.Device.Options).IsOptionUserDefinedVariableEnabled;

			// The cast throws if the device options are not R5408DeviceOptions. Even when a
			// variable is mapped to "9", the page stays hidden without the license.
			return showPage && isUserDefinedVariableEnabled;
		}
	}
}
