using System;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Pages;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Base class for proof test step view models.
    /// Holds functionality and properties for generic proof test steps like complete the test with custom test result or
    /// verification of a given parameter (test slider based)
    /// </summary>
    public abstract class PtStepViewModelBase : WizardPageBase
    {
        #region Properties

        /// <summary>
        /// Occurs when a proof test was finished.
        /// </summary>
        public event Action ProofTestFinished;

        public PtStepHandledValueType HandledValueType { get; set; }

        public IParameterViewModel TargetOutputParameter { get; set; }

        public TankViewPresetsType TankViewPreset { get; set; } = TankViewPresetsType.Tank1;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the PtStepViewModelBase class.
        /// </summary>
        /// <param name="uipTools">Instance of UipUiTools class which provides access
        /// to common functionalities of UIP.</param>
        /// <param name="parentPage">Instance of IPage for which the current wizard step is created.</param>
        /// <param name="isOptional">A value indicating whether this step is optional or not.</param>
        protected PtStepViewModelBase(UipUiTools uipTools, IPage parentPage, bool isOptional) : base(uipTools, parentPage, isOptional)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Evaluates, whether the ApplyChangesCommand can be executed, or not.
        /// Will be called, if 'CanExecute' is requested by the command interface.
        /// Specifies a method to determine if the command can be executed.
        /// </summary>
        /// <param name="param">Optional parameter provided by the command.</param>
        /// <returns>True, if the command can be executed, otherwise false.</returns>
        protected override bool ApplyChangesCommandCanExecute(object param)
        {
            // Any ProofTestFinished subscriber enables apply even when the base checks would
            // refuse it.
            return ProofTestFinished != null || base.ApplyChangesCommandCanExecute(param);
        }

        /// <summary>
        /// Proof test part needs to be finished.
        /// Calls base implementation to execute the actual apply changes command.
        /// </summary>
        /// <param name="operationCallback">Callback of the apply operation.</param>
        protected override void ApplyChangesSync(Action operationCallback)
        {
            // Subscribers run synchronously before the base apply, so the finished proof test is
            // handled first.
            ProofTestFinished?.Invoke();
            base.ApplyChangesSync(operationCallback);
        }

        #endregion
    }
}
