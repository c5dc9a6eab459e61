/*
 * Converts a bound number to double for display and converts it back to float, using the supplied
 * culture for string input. Null, unset or unconvertible input yields NaN in both directions
 * because conversion exceptions are swallowed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
namespace Solmera.Dalnoren.UI.Pages.Converters
{
   [ValueConversion(typeof(float), typeof(double))]
   public class SingleToDoubleConverter : MarkupExtension, IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         double result = double.NaN;
         try
         {
            if (value != null && value != DependencyProperty.UnsetValue)
            {
               // Culture matters for text input: "1,5" becomes 1.5 under a culture whose decimal
               // separator is a comma.
               result = System.Convert.ToDouble(value, culture);
            }
         }
         catch
         { }
         return result;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         float result = float.NaN;
         try
         {
            if (value != null && value != DependencyProperty.UnsetValue)
            {
               result = System.Convert.ToSingle(value, culture);
            }
         }
         catch
         { }
         return result;
      }

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return this;
      }
   }
}
