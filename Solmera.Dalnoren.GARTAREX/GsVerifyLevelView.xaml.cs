/*
 * Code-behind for the Verify Level view. Clicking an echo button opens EchoPopup beside it and
 * copies that echo's value and signal strength into the view model. The popup's set-as-surface
 * action then writes the chosen value to the actual level parameter. While the popup is open the
 * view holds mouse capture, and OnMouseDown hides the popup and releases that capture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.GARTAREX
{
    /// <summary>
    /// Interaction logic for GsVerifyLevelView.xaml.
    /// </summary>
    public partial class GsVerifyLevelView : LocalizableView
    {
        /// <summary>
        /// Initializes a new instance of the GsVerifyLevelView class.
        /// </summary>
        public GsVerifyLevelView()
            : base()
        {
            this.InitializeComponent();

            ResourceManager.CheckResources(this);
        }

        protected void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            EchoPopup.Visibility = Visibility.Hidden;
            if (this.IsMouseCaptured)
            {
                this.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// The RightToLeft match picks the last run of digits in the button name, which is treated
        /// as one-based. A button named Echo12 yields 12 and index 11. A name with no digits gives
        /// an empty match, which Int32.Parse rejects with an exception.
        /// </summary>
        private void OnEchoButtonClick(object sender, RoutedEventArgs e)
        {
            // the index of the echo is taken from the last number in the button name
            int index = Int32.Parse(
                            System.Text.RegularExpressions.Regex.Match(((Button)sender).Name,
                                                                       "\\d+",
                                                                       System.Text.RegularExpressions.RegexOptions.RightToLeft
                                                                       ).Value)
                        - 1;

            EchoPopup.Visibility = Visibility.Visible;
            if (!this.IsMouseCaptured)
            {
                // SubTree capture routes mouse input within this view and its elements to the
                // view, and capture is only taken when it is not already held. When TankEchoes is
                // null or has no entry at index, the copy is skipped and the previous surface
                // values stay shown.
                Mouse.Capture(this, CaptureMode.SubTree);
            }

            // copy echo value to textbox
            if (((GsVerifyLevelViewModel)DataContext).TankEchoes != null && ((GsVerifyLevelViewModel)DataContext).TankEchoes.Count > index)
            {
                ((GsVerifyLevelViewModel)DataContext).SurfaceValue = ((GsVerifyLevelViewModel)DataContext).TankEchoes[index][0];
                ((GsVerifyLevelViewModel)DataContext).SurfaceSignalStrength = (uint)((GsVerifyLevelViewModel)DataContext).TankEchoes[index][1];
            }

            // position it relative to the echo button
            Canvas.SetLeft(EchoPopup, Canvas.GetLeft((Button)sender) + ((Button)sender).ActualWidth + 2);
            // The popup's left edge sits 2 pixels right of the button's right edge, and its top is
            // aligned with the button's top.
            Canvas.SetTop(EchoPopup, Canvas.GetTop((Button)sender));
        }

        private void SetAsSurfaceClick(object sender, RoutedEventArgs e)
        {
            // SurfaceValue is formatted with double.ToString, which uses the current culture,
            // before it replaces the actual level's display value.
            EchoPopup.Visibility = Visibility.Hidden;

            // replace actual surface
            double sv = ((GsVerifyLevelViewModel)DataContext).SurfaceValue;
            ((GsVerifyLevelViewModel)DataContext).ActualLevelParameter.DisplayValue = sv.ToString();
        }
    }
}
