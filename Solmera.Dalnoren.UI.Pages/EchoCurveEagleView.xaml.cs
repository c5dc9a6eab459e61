/*
 * Code-behind for the echo curve view that relays edits between the chart control's ATP distance
 * and amplitude popups and the view model's AtpDistance and AtpAmplitude parameters, writing
 * validated values to the device parameters. Pressing Return or showing a popup pushes a value
 * toward the parameter and device, while collapsing a popup pushes the parameter's validated value
 * back to the chart. Peak and false-echo buttons hide their popup and pass a distance from the
 * popup's Tag list to a view-model command.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using Solmera.Dalnoren.UI.Controls;
using Solmera.Dalnoren.UI.Controls.Chart.EchoCurve;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using Convert = System.Convert;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Interaction logic for EchoCurveEagleView.xaml
    /// </summary>
    public partial class EchoCurveEagleView : LocalizableView
    {
        public EchoCurveEagleView()
        {
            InitializeComponent();
            ResourceManager.CheckResources(this);
            this.TimelineInstance.Focus();
        }

        private void OnAmplitudeTextboxLostFocusHandler(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// On Return, the chart adjusts the ATP from the amplitude parameter's converted validated
        /// value, and the value the chart returns is written straight to the device parameter.
        /// </summary>
        private void OnAmplitudeTextboxKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var currentAmplitude = (float)((EchoCurveEagleViewModel)DataContext).Parameters["AtpAmplitude"].ValidatedDisplayValueConverted;
                ((EchoCurveEagleViewModel)DataContext).Parameters["AtpAmplitude"].DeviceParameter.Value.SetDeviceValue(RootEchoCurveControl.SetAtpFromAmplitudePopup(currentAmplitude));
            }
        }

        private void OnDistanceTextboxLostFocusHandler(object sender, RoutedEventArgs e)
        {
        }

        private void OnDistanceTextboxKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var param = ((EchoCurveEagleViewModel) DataContext).Parameters["AtpDistance"];
                // Distance is read in display units, and the chart's returned distance is
                // formatted with the display mask back into the text, so the device receives the
                // converted value of that formatted text rather than the raw float.
                var currentDistance = (float) param.ValidatedDisplayValue;
                param.DisplayValue =
                    RootEchoCurveControl.SetAtpFromDistancePopup(currentDistance).ToString(param.DisplayMask);
                param.DeviceParameter.Value.SetDeviceValue(param.ValidatedDisplayValueConverted);
            }
        }

        private void OnAtpDistancePopupVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            // When the popup opens, the distance stored as the fourth Tag element becomes the
            // parameter's display value, and its converted form is sent to the device.
            if (RootEchoCurveControl.AtpDistancePopup.Visibility == Visibility.Visible)
            {
                var atpDistance = (double)((List<object>)RootEchoCurveControl.AtpDistancePopup.Tag)[3];
                var  param      = ((EchoCurveEagleViewModel)DataContext).Parameters["AtpDistance"];
                param.DisplayValue = atpDistance.ToString(param.DisplayMask);
                param.DeviceParameter.Value.SetDeviceValue(param.ValidatedDisplayValueConverted);
            }
            else if (RootEchoCurveControl.AtpDistancePopup.Visibility == Visibility.Collapsed)
            {
                // On collapse, the chart is updated from the parameter only when no validation
                // error is set, so invalid text is not pushed into the curve.
                if (!((EchoCurveEagleViewModel)DataContext).Parameters["AtpDistance"].ErrorStatus.Validation
                        .IsSet)
                {
                    RootEchoCurveControl.SetAtpFromDistancePopup((float)((EchoCurveEagleViewModel)DataContext).Parameters["AtpDistance"].ValidatedDisplayValue);
                }
            }
        }

        private void OnAtpAmplitudePopupVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            if (RootEchoCurveControl.AtpAmplitudePopup.Visibility == Visibility.Visible)
            {
                // The amplitude comes from the EchoCurvePoint at index 1 of the popup's Tag list
                // and goes to the device without passing through the display value.
                var atpAmplitude = ((EchoCurvePoint)((List<object>)RootEchoCurveControl.AtpAmplitudePopup.Tag)[1]).Amplitude;
                ((EchoCurveEagleViewModel)DataContext).Parameters["AtpAmplitude"].DeviceParameter.Value.SetDeviceValue(atpAmplitude);
            }
            else if (RootEchoCurveControl.AtpAmplitudePopup.Visibility == Visibility.Collapsed)
            {
                if (!((EchoCurveEagleViewModel)DataContext).Parameters["AtpAmplitude"].ErrorStatus.Validation
                        .IsSet)
                {
                    RootEchoCurveControl.SetAtpFromAmplitudePopup((float)((EchoCurveEagleViewModel)DataContext).Parameters["AtpAmplitude"].ValidatedDisplayValueConverted);
                }
            }
        }

        private void OnSaveAtc(object sender, EventArgs e)
        {
            // Hidden is neither Visible nor Collapsed, so hiding the popups here runs neither
            // branch of the visibility handlers.
            RootEchoCurveControl.AtpDistancePopup.Visibility  = Visibility.Hidden;
            RootEchoCurveControl.AtpAmplitudePopup.Visibility = Visibility.Hidden;
            if (DataContext != null)
            {
                var atcData = new List<Point>();
                var points  = RootEchoCurveControl.GetCurrentAtcPoints();
                // When the chart returns no points, nothing is saved; otherwise each point becomes
                // a distance/amplitude pair, and ResetAtc is handed to the view model as a
                // callback.
                if (points != null)
                {
                    foreach (var point in points)
                    {
                        atcData.Add(new Point(point.Distance, point.Amplitude));
                    }

                    ((EchoCurveEagleViewModel)DataContext).SaveAtc(atcData, RootEchoCurveControl.ResetAtc);
                }
            }
        }

        private void OnCancelAtc(object sender, EventArgs e)
        {
            RootEchoCurveControl.ResetAtc();
        }

        private void SetAsSurfaceButtonClick(object sender, RoutedEventArgs e)
        {
            RootEchoCurveControl.PeakPopup.Visibility = Visibility.Hidden;
            // Set-as-surface and suppress read different Tag indices, 4 and 5, from the same peak
            // popup list.
            var distance = (double) ((List<object>) RootEchoCurveControl.PeakPopup.Tag)[4];
            ((EchoCurveEagleViewModel) DataContext).SetAsSurfaceCommandExecute(distance);
        }

        private void SuppressButtonClick(object sender, RoutedEventArgs e)
        {
            RootEchoCurveControl.PeakPopup.Visibility = Visibility.Hidden;
            var distance = (double) ((List<object>) RootEchoCurveControl.PeakPopup.Tag)[5];
            ((EchoCurveEagleViewModel) DataContext).SuppressCommandExecute(distance);
        }

        private void DeleteFalseEchoButtonClick(object sender, RoutedEventArgs e)
        {
            RootEchoCurveControl.FalseEchoPopup.Visibility = Visibility.Hidden;
            var distance = (double) ((List<object>) RootEchoCurveControl.FalseEchoPopup.Tag)[3];
            ((EchoCurveEagleViewModel) DataContext).DeleteFalseEchoCommandExecute(distance);
        }

        private void OnVmSelectedTimeUpdated(object sender, DataTransferEventArgs args)
        {
            // Writes the current target value of the binding on the event's source element and
            // property back to the view model.
            BindingOperations.GetBindingExpression((DependencyObject) args.Source, args.Property).UpdateSource();
        }
    }
}
