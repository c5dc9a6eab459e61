using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// The popup with the device status details, opened by the page (<see cref="Popup.IsOpen" />) under the mouse and closed
    /// when the user clicks elsewhere; it shows its data context.
    /// </summary>
    public class StatusDetailsControl : Popup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusDetailsControl" /> class.
        /// </summary>
        public StatusDetailsControl()
        {
            // With StaysOpen false, a click outside the popup closes it.
            this.StaysOpen = false;
            // The popup is placed at the mouse position when it opens and does not follow the
            // mouse afterwards.
            this.Placement = PlacementMode.MousePoint;
            // PopupAnimation only takes effect when AllowsTransparency is true, so the fade needs
            // this line.
            this.AllowsTransparency = true;
            this.PopupAnimation = PopupAnimation.Fade;
            // The details shown are the popup's data context (set by the page, or inherited from it).
            var presenter = new ContentPresenter();
            // A Binding with no path binds to the data context itself.
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding());
            this.Child = new Border
            {
                Background = Brushes.White,
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(8),
                Child = presenter,
            };
        }
    }
}
