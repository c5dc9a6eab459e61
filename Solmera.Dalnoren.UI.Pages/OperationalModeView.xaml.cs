using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Initializes a new instance of the <see cref="OperationalModeView"/> class.
    /// </summary>
    public partial class OperationalModeView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OperationalModeView"/> class.
        /// </summary>
        public OperationalModeView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so the elements declared in XAML exist when they are
            // checked.
            ResourceManager.CheckResources(this);
        }
    }
}
