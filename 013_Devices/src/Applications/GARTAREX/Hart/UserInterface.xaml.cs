namespace Solmera.Dalnoren.GARTAREX.Hart
{
    using Solmera.Dalnoren.Fdi.UI;
    using Solmera.Dalnoren.UI;
    using Solmera.Dalnoren.UI.Pages;

    /// <summary>
    /// Interaction logic for UserInterface.xaml
    /// </summary>
    [global::Fdi.Dtm.Ui.UIPActivationClass]
    public partial class UserInterface : UserInterfaceBase
    {
        /// <summary>
        /// Dummy class to force compiler to use System.Object instead of dynamic
        /// </summary>
        private static readonly DummyClass DummyItem = new DummyClass();

        /// <summary>
        /// Initializes a new instance of the UserInterface class
        /// </summary>
        public UserInterface()
        {
            this.InitializeComponent();
            ResourceManager.CheckResources(this);
        }
    }
}
