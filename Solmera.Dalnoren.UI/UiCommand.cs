using System.Windows.Input;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// Base of the UI commands: the derived command sets <see cref="Command"/> in its constructor and uses
    /// <see cref="UipTools"/> when executed.
    /// </summary>
    public abstract class UiCommand : IUiCommand
    {
        /// <summary>
        /// Gets or sets the command to bind or execute.
        /// </summary>
        public ICommand Command { get; protected set; }

        /// <summary>
        /// Gets the UIP tools (set by <see cref="Init"/>).
        /// </summary>
        protected UipUiTools UipTools { get; private set; }

        /// <summary>
        /// Gives the command the UIP tools.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        public virtual void Init(UipUiTools uipTools)
        {
            // UipTools is null until Init runs, and its setter is private, so an override of Init
            // must call this base method for the tools to be set.
            this.UipTools = uipTools;
        }
    }
}
