/*
 * Code-behind that builds the view from its XAML and then has ResourceManager check the view's
 * resources.
 */
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for SmartMeterVerificationChangesView.xaml
    /// </summary>
    public partial class SmartMeterVerificationChangesView : LocalizableView
    {
        public SmartMeterVerificationChangesView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
