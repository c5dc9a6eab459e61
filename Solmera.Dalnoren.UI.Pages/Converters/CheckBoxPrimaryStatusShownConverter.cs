/*
 * Returns true unless an error-details state of NoChange occurs together with a false quality flag
 * or with the second flag false and the third true. It reads exactly four bound values in a fixed
 * order: an ErrorDetailsQualityState, then three bools. A wrong count, an unresolved binding or a
 * value of another type yields false. ProvideValue returns the instance itself, so the converter
 * can be written inline in XAML without a resource entry.
 */
using System;
using Solmera.Dalnoren.UI.Controls.Common;
using System.Windows.Markup;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Solmera.Dalnoren.UI.Pages.Converters
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class CheckBoxPrimaryStatusShownConverter : MarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            // A binding that has not resolved yet passes DependencyProperty.UnsetValue, and that
            // case falls through to the default of false.
            if (values != null && values.Length == 4 &&             
                values[0] != DependencyProperty.UnsetValue &&
                values[1] != DependencyProperty.UnsetValue &&
                values[2] != DependencyProperty.UnsetValue &&
                values[3] != DependencyProperty.UnsetValue)
            {
                object currentValue = values[0];
                if (currentValue is ErrorDetailsQualityState)
                {
                    ErrorDetailsQualityState currentErrorDetailsBitState = (ErrorDetailsQualityState)currentValue;
                
                    currentValue = values[1];
                    if (currentValue is bool)
                    {
                        bool currentCurrentProtect = (bool)currentValue;
                        currentValue = values[2];
                        if (currentValue is bool)
                        {
                            bool currentIoProtect = (bool)currentValue;
                            currentValue = values[3];
                            if (currentValue is bool)
                            {
                                bool currentQuality = (bool)currentValue;
                                // Example: state NoChange, quality true, values[1] false and
                                // values[2] true gives !(true && (false || true)) = false. Any
                                // state other than NoChange gives true whatever the flags hold.
                                result = !((currentErrorDetailsBitState == ErrorDetailsQualityState.NoChange) && ((currentQuality == false) || (currentCurrentProtect == false && currentIoProtect == true)));
                            }
                        }
                    }
                }
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
   }
}
