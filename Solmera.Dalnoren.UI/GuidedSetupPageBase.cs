namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The guided setup wizard: its pages lead through the first configuration of the device.
    /// </summary>
    public abstract class GuidedSetupPageBase : WizardRootPageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GuidedSetupPageBase"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        /// <param name="parentPage">The page that holds the wizard.</param>
        protected GuidedSetupPageBase(UipUiTools uipTools, IPage parentPage)
            : base(uipTools, parentPage)
        {
            // Only the label is localized; Name stays fixed because it is the navigation path
            // element that shows the page.
            this.Label.Reference = "STR_GuidedSetup";
        }

        /// <summary>
        /// Gets the internal name of the guided setup.
        /// </summary>
        public override string Name
        {
            get
            {
                return "GuidedSetup";
            }
        }
    }
}
