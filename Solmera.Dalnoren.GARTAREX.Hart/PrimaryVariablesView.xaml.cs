using System.Windows;
using Solmera.Dalnoren.UI;
using System.Runtime.CompilerServices; 

namespace Solmera.Dalnoren.GARTAREX.Hart
{
	/// <summary>
	/// Interaction logic for PrimaryVariablesView.
	/// </summary>
	public partial class PrimaryVariablesView : Solmera.Dalnoren.UI.LocalizableView
	{
		/// <summary>
		/// Initializes a new instance of the PrimaryVariablesView class.
		/// Using parent view model. 
		/// </summary>
		public PrimaryVariablesView()
		{
            // CheckResources runs after InitializeComponent, so the content defined in XAML for
            // this view already exists.
            this.InitializeComponent();

            // Verify resources
            ResourceManager.CheckResources(this);
		}
	}
}
