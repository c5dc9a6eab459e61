using System.Windows.Controls;

using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// User interface for an alert setup for a tank measurement variable which supports
	/// one of Level, Ullage, Volume or Weight.
	/// </summary>
	public partial class AlertSetupHighUserDefinedView : LocalizableView
	{
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public AlertSetupHighUserDefinedView()
		{
			InitializeComponent();

			// Called after InitializeComponent so the elements declared in the XAML already exist
			// when this view is passed in.
			ResourceManager.CheckResources(this);
		}
		#endregion
	}
}
