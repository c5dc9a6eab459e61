/*
 * Code-behind for a WPF view that builds its XAML-declared layout and then passes itself to a
 * shared resource check.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Automation;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using Solmera.Dalnoren.UI;
    
    
    /// <summary>
    /// EchoCurveExportView
    /// </summary>
    public partial class EchoCurveExportView : Solmera.Dalnoren.UI.LocalizableView
    {
        
        /// <summary>
        /// EchoCurveExportView Constructor
        /// </summary>
        /// <UseCasesReference>
        /// <UseCaseReference AppliesToUseCase="DALNOREN-UC-5278">Display echo curve</UseCaseReference>
        /// </UseCasesReference>
        public EchoCurveExportView()
        {
            // Runs before the resource check, so that check receives the view with its XAML
            // content already built.
            this.InitializeComponent();
            Solmera.Dalnoren.UI.ResourceManager.CheckResources(this);
        }
    }
}
