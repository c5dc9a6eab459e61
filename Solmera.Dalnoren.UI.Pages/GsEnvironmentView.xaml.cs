using System.Windows.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
   /// <summary>
   /// Interaction logic for GsEnvironmentView.xaml
   /// </summary>
   public partial class GsEnvironmentView : LocalizableView
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public GsEnvironmentView()
      {
         InitializeComponent();
         // Runs after InitializeComponent so the resources loaded from the XAML are present when
         // checked.
         ResourceManager.CheckResources(this);
      }
   }
}
