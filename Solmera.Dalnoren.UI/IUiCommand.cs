using System.Windows.Input;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A UI command of the UIP (restart device, stop simulation, ...): an <see cref="ICommand"/> that needs the UIP tools.
    /// </summary>
    public interface IUiCommand
    {
        /// <summary>
        /// Gets the command to bind or execute.
        /// </summary>
        ICommand Command { get; }

        /// <summary>
        /// Gives the command the UIP tools; called once the tools exist.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        void Init(UipUiTools uipTools);
    }
}
