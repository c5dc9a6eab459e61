namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Builds the advanced level setup page; each part flag records whether its setter has run.
    /// </summary>
    public class LevelSetupAdvancedViewModelBuilder : PageBuilder<LevelSetupAdvancedViewModel>
    {
        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LevelSetupAdvancedViewModelBuilder"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The parent page.</param>
        public LevelSetupAdvancedViewModelBuilder(UipUiTools uipTools, IPage parentPage)
        {
            // All parts start as not set; each Set method turns its flag on only after its
            // parameters are registered.
            Parts["SetUserDefinedVariable"] = false;
            Parts["SetTankUserLevelOffset"] = false;
            Parts["SetUserDefSourceIreg"] = false;
            Product = new LevelSetupAdvancedViewModel(uipTools, parentPage);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Sets the user defined variable.
        /// </summary>
        /// <param name="variableValueReg">The variable value register.</param>
        /// <param name="unitRegName">Name of the unit register.</param>
        /// <param name="variableNameReg">The variable name register.</param>
        /// <returns>Calling Builder</returns>
        public LevelSetupAdvancedViewModelBuilder SetUserDefinedVariable(string variableValueReg, string unitRegName, string variableNameReg)
        {
           
            // The name is kept so ApplyChangesCallback can read this value back after an apply.
            Product.UserDefVariableValueParameterName = variableValueReg;
            // Each parameter is added before it is looked up by the same name through the
            // Parameters indexer.
            Product.Parameters.AddParameter(variableValueReg);
            Product.UserDefVariableValueParameter = Product.Parameters[variableValueReg];

            // The unit and name parameters also get the display validator. The cast requires their
            // view models to derive from ParameterViewModelBase.
            Product.Parameters.AddParameter(unitRegName);
            Product.UserVarUnitParameter = Product.Parameters[unitRegName];
            ((ParameterViewModelBase)Product.UserVarUnitParameter).ValidateValue = DisplayValidator.ValidateValue;

            Product.Parameters.AddParameter(variableNameReg);
            Product.UserVarNameParameter = Product.Parameters[variableNameReg];
            ((ParameterViewModelBase)Product.UserVarNameParameter).ValidateValue = DisplayValidator.ValidateValue;

            Parts["SetUserDefinedVariable"] = true;
            return this;
        }

        /// <summary>
        /// Sets the tank user level offset.
        /// </summary>
        /// <param name="userLevelOffsetParameterName">Name of the user level offset parameter.</param>
        /// <returns>Calling Builder</returns>
        public LevelSetupAdvancedViewModelBuilder SetTankUserLevelOffset(string userLevelOffsetParameterName)
        {
            Product.Parameters.AddParameter(userLevelOffsetParameterName);
            Product.UserLevelOffsetParameter = Product.Parameters[userLevelOffsetParameterName];
            Parts["SetTankUserLevelOffset"] = true;
            return this;
        }

        /// <summary>
        /// Sets the user defined source inverter register.
        /// </summary>
        /// <param name="iRegName">Name of the i register.</param>
        /// <returns>Calling Builder</returns>
        public LevelSetupAdvancedViewModelBuilder SetUserDefSourceIreg(string iRegName)
        {
            Product.Parameters.AddParameter(iRegName);
            Product.UserDefIregParameter = Product.Parameters[iRegName];
            Parts["SetUserDefSourceIreg"] = true;
            return this;
        }

        /// <summary>
        /// Determines if smart proof test option is visible.
        /// </summary>
        /// <param name="isSmartProofTestVisible">If true, the option should be visible, hidden otherwise.</param>
        /// <returns>Calling Builder</returns>
        public LevelSetupAdvancedViewModelBuilder SetSmartProofTest(bool isSmartProofTestVisible)
        {
            // Only stored here; IsSmartProofTestDisabled picks it up on the next refresh or option
            // change, so call this before the page is first refreshed.
            Product.IsSmartProofTestVisible = isSmartProofTestVisible;
            return this;
        }
        #endregion
    }
}
