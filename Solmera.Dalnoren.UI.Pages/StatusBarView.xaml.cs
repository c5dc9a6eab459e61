/*
 * Code-behind that loads the status bar XAML and then checks its resources.
 */
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
	public partial class StatusBarView : LocalizableView
    {
        public StatusBarView()
        {
            InitializeComponent();
			ResourceManager.CheckResources(this);
        }
	}
}
