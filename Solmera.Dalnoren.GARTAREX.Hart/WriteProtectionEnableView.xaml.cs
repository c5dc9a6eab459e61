/*
 * Builds the write protection enable view from its markup, then passes it to
 * ResourceManager.CheckResources.
 */
using Solmera.Dalnoren.UI;
using System.Windows;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
    public partial class WriteProtectionEnableView : LocalizableView
    {
        public WriteProtectionEnableView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
