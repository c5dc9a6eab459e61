using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public partial class SimulateView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimulateView"/> class.
        /// </summary>
        public SimulateView()
        {
            // Components must be created before ResourceManager can check their resources.
            this.InitializeComponent();
            // Check resolved resources
            ResourceManager.CheckResources(this);
        }
    }
}
