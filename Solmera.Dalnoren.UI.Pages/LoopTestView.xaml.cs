using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Dialog;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LoopTestView"/> class.
    /// </summary>
    public partial class LoopTestView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoopTestView"/> class.
        /// </summary>
        public LoopTestView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so the elements declared in XAML exist when their
            // resources are checked.
            ResourceManager.CheckResources(this);
        }
    }
}
