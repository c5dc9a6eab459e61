/*
 * Builds the write protection disable view from its markup, then passes it to
 * ResourceManager.CheckResources.
 */
using Solmera.Dalnoren.UI;
using System.Windows;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public partial class WriteProtectionDisableView : LocalizableView
    {
        public WriteProtectionDisableView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
