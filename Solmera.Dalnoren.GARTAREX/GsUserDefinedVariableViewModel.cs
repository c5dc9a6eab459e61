using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Base model view of the user defined variable page in PlanMate guided setup.
	/// </summary>
	public abstract class GsUserDefinedVariableViewModel : WizardPageBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GsUserDefinedVariableViewModel" /> class
		/// </summary>
		public GsUserDefinedVariableViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional)
			: base(uipTools, parentPage, isOptional)
		{
			Label.Reference = "STR_UserDefinedVariable";

			// User Variable init
			Parameters.AddParameter("PM_MeasVars-UserDef_SourceIreg", ParameterHandling.Cached);
			// Each validator below is attached through the indexer, so the parameter must already
			// be registered here. The cast assumes the view model derives from
			// ParameterViewModelBase.
			Parameters.AddParameter("CM_Display-UserVarUnit", ParameterHandling.Cached);
			Parameters.AddParameter("CM_Display-UserVarName", ParameterHandling.Cached);

			((ParameterViewModelBase)Parameters["CM_Display-UserVarUnit"]).ValidateValue = DisplayValidator.ValidateValue;
			((ParameterViewModelBase)Parameters["CM_Display-UserVarName"]).ValidateValue = DisplayValidator.ValidateValue;
		}


		/// <summary>
		/// Gets the name of the page.
		/// </summary>
		public override string Name { get { return "UserDefinedVariable"; } }
	}
}
