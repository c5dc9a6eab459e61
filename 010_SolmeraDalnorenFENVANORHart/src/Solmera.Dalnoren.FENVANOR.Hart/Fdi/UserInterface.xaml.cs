using Fdi.Dtm.Ui;
using Solmera.Dalnoren.Fdi.UI;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Pages;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.FENVANOR.Hart
{
    /// <summary>
    /// Interaction logic for UserInterface.xaml
    /// </summary>
    [UIPActivationClass]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public partial class UserInterface
    {
        private static readonly DummyClass DummyItem = new DummyClass();

        public UserInterface()
        {
            InitializeComponent();

            ResourceManager.CheckResources(this);
        }
    }
}
