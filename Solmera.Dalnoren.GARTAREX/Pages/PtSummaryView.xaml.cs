/*
 * Code-behind for the proof-test summary view: builds the XAML tree, then has the UI resource
 * manager check the view's resources.
 */
using Solmera.Dalnoren.UI.Pages;
using System.Diagnostics.CodeAnalysis;

namespace Solmera.Dalnoren.GARTAREX.Pages
{
    /// <summary>
    /// Interaction logic for PtSummaryView.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Style", "CA1515:InternalTypesCanBeMadeStatic", Justification = "WPF Designer Support")]
    public partial class PtSummaryView
    {
        public PtSummaryView()
        {
            InitializeComponent();
            UI.ResourceManager.CheckResources(this);
           
        }
    }
}
