/*
 * Shows an element only when an error-details state is NoChange, a lock flag is false and a
 * quality flag is true, and collapses it otherwise. It reads exactly three bound values in order:
 * an ErrorDetailsQualityState, then two bools. A wrong count, an unset binding or a value of
 * another type gives Collapsed. ProvideValue returns the instance itself so it can be used inline
 * in XAML.
 */
using System;
using Solmera.Dalnoren.UI.Controls.Common;
using System.Windows.Markup;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Solmera.Dalnoren.UI.Pages.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class CheckBoxSecondaryStatusVisibilityConverter : MarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            // Collapsed is the default, so the element stays hidden until every binding has
            // produced a value.
            if (values != null && values.Length == 3 &&           
                values[0] != DependencyProperty.UnsetValue &&
                values[1] != DependencyProperty.UnsetValue &&
                values[2] != DependencyProperty.UnsetValue)
            {
                object currentValue = values[0];
                if (currentValue is ErrorDetailsQualityState)
                {
                    ErrorDetailsQualityState currentErrorDetailsState = (ErrorDetailsQualityState)currentValue;
                
                    currentValue = values[1];
                    if (currentValue is bool)
                    {
                        bool currentAccessLockedBitState = (bool)currentValue;

                        currentValue = values[2];
                        if (currentValue is bool)
                        {
                            bool currentQuality = (bool)currentValue;
                            // Example: NoChange, lock false and quality true gives Visible;
                            // changing any one of the three gives Collapsed.
                            result = (currentErrorDetailsState == ErrorDetailsQualityState.NoChange) && (!currentAccessLockedBitState) && currentQuality
                                        ? Visibility.Visible : Visibility.Collapsed;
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
