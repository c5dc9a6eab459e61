/*
 * Code-behind that loads the view's XAML components and then runs ResourceManager.CheckResources
 * on the view, in that order.
 */
using System.Windows;
using System.Windows.Controls;
using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
	/// <summary>
	/// Interaction logic for SafetyModeEnableView.xaml
	/// </summary>
	public partial class SafetyModeEnableView : LocalizableView
	{
		public SafetyModeEnableView()
		{
			InitializeComponent();
			ResourceManager.CheckResources(this);
		}
	}
}
