using System.Windows.Input;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The UI commands of a UIP (<see cref="UipUiTools.Commands"/>).
    /// </summary>
    public interface IUiCommands
    {
        /// <summary>
        /// Gets the command that writes the presentation units of the settings (or of the device) to the presentation unit parameters.
        /// </summary>
        ICommand UpdatePresentationUnitsCommand { get; }

        /// <summary>
        /// Gives the commands the UIP tools.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        void Init(UipUiTools uipTools);
    }
}
