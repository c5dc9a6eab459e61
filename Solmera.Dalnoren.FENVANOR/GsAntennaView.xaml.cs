/*
 * Code-behind for a localizable view that loads its markup, then checks its resources through
 * ResourceManager.
 */
using System.Windows.Controls;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR
{
    public partial class GsAntennaView : LocalizableView
    {
        public GsAntennaView()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
