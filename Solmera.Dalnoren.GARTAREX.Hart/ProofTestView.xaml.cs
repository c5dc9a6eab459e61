using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Markup;

using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
	/// <summary>
	/// Interaction logic for ProofTestView.xaml
	/// </summary>
	public class ProofTestView : LocalizableView, IComponentConnector
	{
		private bool _contentLoaded;

		public ProofTestView()
		{
			this.InitializeComponent();

			ResourceManager.CheckResources(this);
		}

		/// <summary>
		/// InitializeComponent
		/// </summary>
		[DebuggerNonUserCode()]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}

			_contentLoaded = true;
			System.Uri resourceLocater = new System.Uri("/Solmera.Dalnoren.GARTAREX.Hart;component/pages/servicetools/prooftest/prooftestview.xaml", System.UriKind.Relative);

			System.Windows.Application.LoadComponent(this, resourceLocater);
		}

		[DebuggerNonUserCode()]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			_contentLoaded = true;
		}
	}
}
