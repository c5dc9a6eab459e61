/*
 * Formats a DateTime as a date part, two spaces and the long time. When the value falls on the
 * current local day, a localized resource string replaces the date. Non-DateTime, null or unset
 * input yields an empty string.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Solmera.Dalnoren.UI.Pages.Converters
{
   [ValueConversion(typeof(DateTime), typeof(string))]
   public class DateTimeToTodayStringConverter : MarkupExtension, IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         string result = string.Empty;

         if (value != null && value != DependencyProperty.UnsetValue && value is DateTime)
         {
            var timePart = ((DateTime)value).ToLongTimeString();
            // Only the date portion is compared, so any time of day today matches. The short date
            // and long time formats follow the current thread culture, not the culture argument.
            string dateLocalized = ((DateTime)value).Date == DateTime.Today
               ? ResourceManager.FindString("STR_Today")
               : ((DateTime)value).ToShortDateString();
            result = dateLocalized + "  " + timePart;
         }

         return result;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         throw new NotImplementedException();
      }

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return this;
      }
   }
}
