using System;
using System.Windows.Input;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The presentation units of the UIP (<see cref="UipUiTools.PresentationUnits"/>): the units values are shown in.
    /// </summary>
    public class UiPresentationUnits
    {
        private readonly UipUiTools uipTools;

        /// <summary>
        /// Initializes a new instance of the <see cref="UiPresentationUnits"/> class.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        public UiPresentationUnits(UipUiTools uipTools)
        {
            this.uipTools = uipTools;
        }

        /// <summary>
        /// Raised after the presentation units were updated.
        /// </summary>
        public event EventHandler<PresentationUnitsType> Updated;

        /// <summary>
        /// Writes the presentation units (from the settings or the device) to the presentation unit parameters
        /// and shows the page again in the new units.
        /// </summary>
        /// <param name="type">Which units changed.</param>
        public void Update(PresentationUnitsType type = PresentationUnitsType.AllChanged)
        {
            // The command is optional; a UIP without one only refreshes the page shown.
            ICommand command = this.uipTools.Commands?.UpdatePresentationUnitsCommand;
            if (command != null && command.CanExecute(string.Empty))
            {
                command.Execute(string.Empty);
            }

            // Only the page shown is translated and refreshed, after the units were written, so it
            // shows its values in the new units.
            IRootPage root = this.uipTools.Navigation?.RootPage as IRootPage;
            if (root?.CurrentPage != null)
            {
                root.CurrentPage.Translate();
                root.CurrentPage.RefreshValues(null);
            }

            // Handlers run last, after the parameters and the page were updated.
            this.Updated?.Invoke(this, type);
        }
    }
}
