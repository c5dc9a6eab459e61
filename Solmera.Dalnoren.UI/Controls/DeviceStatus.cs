using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// The device status button of a page: shows the device status (its content) and, when clicked, lets the page
    /// open the status details (<see cref="StatusDetailsControl" />).
    /// </summary>
    public class DeviceStatus : Button
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStatus" /> class.
        /// </summary>
        public DeviceStatus()
        {
            // Clicking it never takes keyboard focus, and keyboard navigation skips it.
            this.Focusable = false;
        }
    }
}
