/*
 * Code-behind for the write-protection view: builds the XAML content, then has ResourceManager
 * check its resources.
 */
using System.Diagnostics.CodeAnalysis;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for GsWriteProtectionHartView.xaml
    /// </summary>
    public partial class GsWriteProtectionHartView : LocalizableView
    {
        public GsWriteProtectionHartView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
