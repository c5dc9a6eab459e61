namespace Solmera.Dalnoren.GARTAREX
{
    using System.Diagnostics.CodeAnalysis;

    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Interaction logic for GsSummaryView.xaml
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Reviewed. Suppression is OK here.")]
    public partial class GsSummaryView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GsSummaryView"/> class.
        /// </summary>
        public GsSummaryView()
        {
            this.InitializeComponent();

            // Resources are checked after InitializeComponent, so the elements declared in XAML
            // exist when they are inspected.
            ResourceManager.CheckResources(this);
        }
    }
}
