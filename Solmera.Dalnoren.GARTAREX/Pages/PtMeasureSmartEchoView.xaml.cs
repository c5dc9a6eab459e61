/*
 * Code-behind for the Smart Echo measurement view: builds the XAML-defined tree, then has the UI
 * resource manager check the view's resources.
 */
using Solmera.Dalnoren.UI.Pages;
using System.Diagnostics.CodeAnalysis;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Interaction logic for PtMeasureSmartEchoView.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Style", "CA1515:InternalTypesCanBeMadeStatic", Justification = "WPF Designer Support")]
    public partial class PtMeasureSmartEchoView
    {
        public PtMeasureSmartEchoView()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so the resources it checks already exist.
            UI.ResourceManager.CheckResources(this);
        }
    }
}
