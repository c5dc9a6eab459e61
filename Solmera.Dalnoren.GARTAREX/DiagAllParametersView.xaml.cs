using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using Solmera.Dalnoren.UI;
using System.Windows.Markup;

namespace Solmera.Dalnoren.GARTAREX
{
    public class DiagAllParametersView : LocalizableView, IComponentConnector
    {
        private bool _contentLoaded;

        public DiagAllParametersView()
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
                (object)this, new Uri(
                    "/Solmera.Dalnoren.GARTAREX;component/pages/diagnostics/allparameters/diagallparametersview.xaml",
                    UriKind.Relative));
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate _CreateDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, (object)this, handler);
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
