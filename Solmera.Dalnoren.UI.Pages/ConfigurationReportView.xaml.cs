/*
 * Code-behind for the configuration report view: the constructor loads its markup, then passes the
 * view to ResourceManager.CheckResources.
 */
namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    ///     Interaction logic for ConfigurationReportView.xaml
    /// </summary>
    public partial class ConfigurationReportView : LocalizableView
    {
        public ConfigurationReportView()
        {
            this.InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
