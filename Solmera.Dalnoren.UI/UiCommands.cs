using System.Windows.Input;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The UI commands of a UIP; each UIP derives its own set (R5408HartUipUiCommands, ...) and passes
    /// the tools on to its commands in <see cref="Init"/>.
    /// </summary>
    public class UiCommands : IUiCommands
    {
        /// <summary>
        /// Gets or sets the command that updates the presentation units (null if the UIP has none).
        /// </summary>
        public ICommand UpdatePresentationUnitsCommand { get; protected set; }

        /// <summary>
        /// Gets the UIP tools (set by <see cref="Init"/>).
        /// </summary>
        protected UipUiTools UipTools { get; private set; }

        /// <summary>
        /// Gives the commands the UIP tools.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        public virtual void Init(UipUiTools uipTools)
        {
            // The setter is private, so a UIP's command set that overrides Init must call this
            // base method for UipTools to be set before it passes the tools on to its commands.
            this.UipTools = uipTools;
        }
    }
}
