using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// Interaction logic for GsAuxiliaryRangeView.xaml
   /// </summary>
   public partial class GsAuxiliaryRangeView : LocalizableView
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public GsAuxiliaryRangeView()
      {
         InitializeComponent();
         // Runs after InitializeComponent so the resources loaded from the XAML are present when
         // checked.
         ResourceManager.CheckResources(this);
      }
   }
}
