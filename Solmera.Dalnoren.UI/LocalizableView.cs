using System.Windows;
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The base of the UIP views: a user control whose "STR_..." texts set in XAML show in the current UI
    /// language (<see cref="ResourceManager.CheckResources"/>), also those of content created after the
    /// view's constructor, when the view is loaded.
    /// </summary>
    public class LocalizableView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizableView"/> class.
        /// </summary>
        public LocalizableView()
        {
            // Checking on Loaded covers content created after the constructor; Loaded can fire
            // again when the view is reattached, and each time the check runs.
            this.Loaded += this.OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ResourceManager.CheckResources(this);
        }
    }
}
