/*
 * Code-behind for the fieldbus write-protection view: its constructor loads the XAML layout and
 * then passes the view to resource checking.
 */
namespace Solmera.Dalnoren.GARTAREX
{
    using System.Windows.Controls;

    using Solmera.Dalnoren.UI;

    /// <summary>
    /// Interaction logic for GsWriteProtectionFieldbusView.xaml.
    /// </summary>
    public partial class GsWriteProtectionFieldbusView : LocalizableView
    {
        public GsWriteProtectionFieldbusView()
        {
            this.InitializeComponent();

            // Must follow InitializeComponent, which creates the elements.
            ResourceManager.CheckResources(this);
        }
    }
}
