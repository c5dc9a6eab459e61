using System.Windows;
using System.Windows.Controls;
using Solmera.Dalnoren.UI;
using System.Runtime.CompilerServices; 

namespace Solmera.Dalnoren.GARTAREX.Hart
{
	/// <summary>
	/// Interaction logic for ConfigurationReportView.
	/// </summary>
	public partial class ConfigurationReportView : Solmera.Dalnoren.UI.LocalizableView
	{
		/// <summary>
		/// Initializes a new instance of the ConfigurationReportView class.
		/// Using parent view model. 
		/// </summary>
		public ConfigurationReportView()
		{
            // CheckResources runs after InitializeComponent, once the content defined in XAML for
            // this view exists.
            this.InitializeComponent();

            // Verify resources
            ResourceManager.CheckResources(this);
		}
	}
}
