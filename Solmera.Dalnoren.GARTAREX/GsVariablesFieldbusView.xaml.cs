using System.Windows;
using System.Windows.Controls;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Interaction logic for GsVariablesFieldbusView.xaml
	/// </summary>
	public partial class GsVariablesFieldbusView : LocalizableView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GsVariablesFieldbusView" /> class
		/// </summary>
		public GsVariablesFieldbusView()
		{
			// The resource check runs after InitializeComponent has built the content.
			InitializeComponent();
			ResourceManager.CheckResources(this);
		}

	}
}
