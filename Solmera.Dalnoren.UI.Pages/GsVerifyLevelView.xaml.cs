/*
 * Code-behind that lets the user pick a detected echo and make it the surface level. Clicking an
 * echo button shows a popup beside that button, captures the mouse and copies the echo's value and
 * signal strength into the view model. The mouse-down handler hides the popup and releases the
 * capture. The popup's set-as-surface action writes the chosen value into the actual level
 * parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Globalization;
using Solmera.Dalnoren.UI.Controls;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for GsVerifyLevelView.xaml
    /// </summary>
    public partial class GsVerifyLevelView : LocalizableView
    {
        public GsVerifyLevelView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            EchoPopup.Visibility = Visibility.Hidden;

            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
        }

        private void OnEchoButtonClick(object sender, RoutedEventArgs e)
        {
            // Takes the last run of digits in the button's name and makes it zero-based, so a
            // button named EchoButton3 maps to echo index 2.
            int index = int.Parse(Regex.Match(((Button)sender).Name, @"\d+", RegexOptions.RightToLeft).Value) - 1;

            EchoPopup.Visibility = Visibility.Visible;
            if (!IsMouseCaptured)
            {
                Mouse.Capture(this, CaptureMode.SubTree);
            }

            var tankEchoes = ((GsVerifyLevelViewModel)DataContext).TankEchoes;

            if (tankEchoes != null && tankEchoes.Count > index)
            {
                ((GsVerifyLevelViewModel)DataContext).SurfaceValue = tankEchoes[index][0];
                ((GsVerifyLevelViewModel)DataContext).SurfaceSignalStrength = (uint)tankEchoes[index][1];
            }

            Canvas.SetLeft(EchoPopup, Canvas.GetLeft((Button)sender) + ((Button)sender).ActualWidth + 2);
            Canvas.SetTop(EchoPopup, Canvas.GetTop((Button)sender));
        }

        private void SetAsSurfaceClick(object sender, RoutedEventArgs e)
        {
            EchoPopup.Visibility = Visibility.Hidden;
            double surfaceValue = ((GsVerifyLevelViewModel)DataContext).SurfaceValue;

            var actualLevelParameter = ((GsVerifyLevelViewModel)DataContext).ActualLevelParameter;

            actualLevelParameter.DisplayValue = surfaceValue.ToString(CultureInfo.CurrentCulture);
        }
    }
}
