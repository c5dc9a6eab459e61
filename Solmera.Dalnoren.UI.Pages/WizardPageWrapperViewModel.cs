using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Makes a page that is no wizard page (an identification page, a volume page) a step of a wizard: the wrapper
    /// shows the page, shares its parameters (so the wizard writes them when moving on) and tells the wizard
    /// whether it may move on and back by the functions it is given.
    /// </summary>
    public class WizardPageWrapperViewModel : WizardPageBase
    {
        private readonly Func<bool> canMoveToPreviousPageFunction;
        private readonly Func<bool> checkValidityFunction;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardPageWrapperViewModel"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The wizard that holds the page.</param>
        /// <param name="isOptional">'True' if the wizard may skip the page.</param>
        /// <param name="page">The page shown as the wizard step.</param>
        /// <param name="canMoveToPreviousPageFunction">Tells whether the wizard may move back from the step (no step
        /// before it applies otherwise); null: it may.</param>
        /// <param name="checkValidityFunction">Tells whether the values of the step are valid; null: the parameters
        /// of the page have no validation and no status error.</param>
        public WizardPageWrapperViewModel(UipUiTools uipTools, IPage parentPage, bool isOptional, IPage page, Func<bool> canMoveToPreviousPageFunction, Func<bool> checkValidityFunction)
            : base(uipTools, parentPage, isOptional)
        {
            // Name, Label and Translate all use the page, so null is refused here.
            this.Page = page ?? throw new ArgumentNullException(nameof(page));
            this.canMoveToPreviousPageFunction = canMoveToPreviousPageFunction;
            this.checkValidityFunction = checkValidityFunction;

            // Copied once. Later changes to the page's label do not reach the wrapper.
            this.Label.Reference = page.Label.Reference;

            var devicePage = page as DevicePageBase;
            if (devicePage != null)
            {
                // Only a DevicePageBase contributes parameters. Any other page adds none for the
                // wizard to write.
                this.Parameters.AddParameters(devicePage.Parameters.Parameters.Values);
            }

            this.CurrentPageInternal = page;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the page shown as the wizard step.
        /// </summary>
        public IPage Page { get; }

        /// <summary>
        /// Gets or sets the function that tells whether the wizard may move on from the step; null: the page's
        /// values must be valid.
        /// </summary>
        public Func<bool> CanMoveToNextPageFunction { get; set; }

        /// <summary>
        /// Gets internal name of the page: the name of the page shown.
        /// </summary>
        public override string Name
        {
            get
            {
                return this.Page.Name;
            }
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// Whether the wizard may move on: no operation running and the step allows it.
        /// </summary>
        /// <returns>'True' if it may.</returns>
        public override bool CanMoveToNextPage()
        {
            if (this.CanMoveToNextPageFunction == null)
            {
                return base.CanMoveToNextPage();
            }

            // The base rule is bypassed here, so the busy check is repeated.
            return !this.IsCommunicationBusy && this.CanMoveToNextPageFunction();
        }

        /// <summary>
        /// Whether the wizard may move back: no operation running and the step allows it.
        /// </summary>
        /// <returns>'True' if it may.</returns>
        public override bool CanMoveToPreviousPage()
        {
            // Both the base rule and the function must allow it. Null leaves the base rule alone.
            return base.CanMoveToPreviousPage() && (this.canMoveToPreviousPageFunction == null || this.canMoveToPreviousPageFunction());
        }

        /// <summary>
        /// Translates the wrapper and the page shown.
        /// </summary>
        public override void Translate()
        {
            base.Translate();
            // The page is not the wrapper's base content, so it needs its own call.
            this.Page.Translate();
        }

        /// <summary>
        /// Checks that the values of the step may be applied.
        /// </summary>
        /// <returns>'True' if they may.</returns>
        protected override bool CheckValidity()
        {
            // Null falls back to the base check of the shared parameters.
            return this.checkValidityFunction != null ? this.checkValidityFunction() : base.CheckValidity();
        }

        #endregion
    }
}
