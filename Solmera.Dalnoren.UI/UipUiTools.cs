using System.Globalization;
using System.Reflection;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The tools of a UIP with user interface: the framework tools (connection, device, files, settings,
    /// custom tools) plus navigation, dialogs, UI commands, presentation units and localization.
    /// </summary>
    public class UipUiTools : UipTools
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UipUiTools"/> class and gives the commands the tools.
        /// </summary>
        /// <param name="connection">The connection to the device.</param>
        /// <param name="device">The Solmera field device (HART or Fieldbus).</param>
        /// <param name="deviceAssembly">The UIP assembly (holds the device files).</param>
        /// <param name="fileAccess">The file access service.</param>
        /// <param name="settings">The UIP settings.</param>
        /// <param name="currentCulture">The culture the host asked for.</param>
        /// <param name="closeUip">Asks the host to close the UIP.</param>
        /// <param name="navigation">The UIP's navigation (its page map).</param>
        /// <param name="dialog">The dialog service.</param>
        /// <param name="commands">The UIP's UI commands, or null.</param>
        public UipUiTools(
            IConnection connection,
            FieldDeviceBase device,
            Assembly deviceAssembly,
            IFileAccessService fileAccess,
            GeneralUipSettings settings,
            CultureInfo currentCulture,
            CloseUipHandler closeUip,
            NavigationBase navigation,
            IUiDialogService dialog,
            UiCommands commands)
            : base(connection, device, deviceAssembly, fileAccess, settings, currentCulture, closeUip)
        {
            // Device and Settings hide the base members with their more specific types; they are
            // set here from the same arguments the base gets.
            this.Device = device;
            this.Settings = settings;
            this.Navigation = navigation;
            this.Dialog = dialog;
            this.Commands = commands;
            // Both keep a reference to this instance and read Commands, Navigation and Settings
            // from it when they are used.
            this.PresentationUnits = new UiPresentationUnits(this);
            this.Localization = new UiLocalization(this, currentCulture);

            // The commands get the tools last, when every property is set, so a command's Init
            // sees a complete instance. A null set of commands is allowed.
            commands?.Init(this);
        }

        /// <summary>
        /// Gets the field device being configured.
        /// </summary>
        public new FieldDeviceBase Device { get; }

        /// <summary>
        /// Gets the UIP settings.
        /// </summary>
        public new GeneralUipSettings Settings { get; }

        /// <summary>
        /// Gets the navigation of the UIP.
        /// </summary>
        public NavigationBase Navigation { get; }

        /// <summary>
        /// Gets the dialog service (messages, progress, modal pages).
        /// </summary>
        public IUiDialogService Dialog { get; }

        /// <summary>
        /// Gets the UI commands of the UIP.
        /// </summary>
        public UiCommands Commands { get; }

        /// <summary>
        /// Gets the presentation units.
        /// </summary>
        public UiPresentationUnits PresentationUnits { get; }

        /// <summary>
        /// Gets the localization.
        /// </summary>
        public UiLocalization Localization { get; }
    }
}
