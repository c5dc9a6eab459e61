using Solmera.Dalnoren.UI;
using System;
using Solmera.Dalnoren.Framework;


namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Model view of the user defined variable page in PlanMate guided setup for tank with Fieldbus option.
	/// </summary>
	public class GsUserDefinedVariableFieldbusViewModel : GsUserDefinedVariableViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GsUserDefinedVariableFieldbusViewModel" /> class
		/// </summary>
		public GsUserDefinedVariableFieldbusViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
		{
			Parameters.AddParameter("CM_HostData-Scratch_49", ParameterHandling.Polled);
		}
		
		
		/// <summary>
		/// Gets whether the page should be visible as part of the PlanMate's page sequence.
		/// </summary>
		protected override bool CheckValidity()
		{
			bool showPage = false;

			uint scratch49ParameterValue;
			// If the value does not parse as an unsigned integer, showPage stays false and the
			// page is hidden.
			if (UInt32.TryParse(Parameters["CM_HostData-Scratch_49"].DisplayValue, out scratch49ParameterValue))
			{
				// Bit 0x400 must be set. For example, 1027 (0x403) shows the page and 3 (0x003)
				// does not.
				showPage = (scratch49ParameterValue & 0x400) == 0x400;
			}

			// The page is enabled and user defined variable is only supported on Fieldbus when licensed
			bool isUserDefinedVariableEnabled = ((R5408DeviceOptions)UipTools.Device.Options).IsOptionUserDefinedVariableEnabled;

			// The page needs both the flag and the licensed option.
			return showPage &&  isUserDefinedVariableEnabled;
		}
	}
}
