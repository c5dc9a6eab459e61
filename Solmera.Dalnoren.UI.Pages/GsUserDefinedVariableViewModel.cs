/*
 * Abstract wizard page base for user-defined-variable pages. It holds the source register, name
 * and unit parameter view models that a builder assigns through the internal setters. The name and
 * unit parameters also get a display validator attached when they are assigned.
 */
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    public abstract class GsUserDefinedVariableViewModel : WizardPageBase
    {
        //===========================constructor==========================
        //=========================public internal========================
        public GsUserDefinedVariableViewModel(
            UipUiTools uipTools,
            IPage parentPage,
            bool isOptional)
            : base(uipTools, parentPage, isOptional)
        {
            // The page label is given as a string-resource key rather than as literal text.
            Label.Reference = "STR_UserDefinedVariable";
        }
        //========================public internal========================
        public IParameterViewModel UserDefIregParameter { get; internal set; }
        /// <summary>
        /// When Set reports a new value, DisplayValidator.ValidateValue is attached as its
        /// validator. The value must be a ParameterViewModelBase, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public IParameterViewModel UserVarUnitParameter
        {
            get
            {
                return userVarUnitParameter;
            }
            
            internal set
            {
                if (Set(ref userVarUnitParameter, value))
                {
                    ((ParameterViewModelBase)UserVarUnitParameter).ValidateValue = DisplayValidator.ValidateValue;
                }
            }
        }
        /// <summary>
        /// Follows the same pattern as the unit parameter: the validator is attached only when Set
        /// reports a change, so assigning the same instance again does nothing.
        /// </summary>
        public IParameterViewModel UserVarNameParameter
        {
            get
            {
                return userVarNameParameter;
            }

            internal set
            {
                if (Set(ref userVarNameParameter, value))
                {
                    ((ParameterViewModelBase)UserVarNameParameter).ValidateValue = DisplayValidator.ValidateValue;
                }
            }
        }
        public override string Name => "UserDefinedVariable";

        //============================variables=======================

        private IParameterViewModel userVarUnitParameter;
        private IParameterViewModel userVarNameParameter;
    }
}
