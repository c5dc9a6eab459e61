using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using Solmera.Dalnoren.UI;
using System.Windows.Markup;

namespace Solmera.Dalnoren.GARTAREX
{
    public class DiagActiveAlertsView : LocalizableView, IComponentConnector
    {
        private bool _contentLoaded;

        public DiagActiveAlertsView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources((System.Windows.FrameworkElement)this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(
                (object)this, new System.Uri(
                    "/Solmera.Dalnoren.GARTAREX;component/pages/diagnostics/alerts/diagactivealertsview.xaml",
                    System.UriKind.Relative));
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            _contentLoaded = true;
        }
    }
}
