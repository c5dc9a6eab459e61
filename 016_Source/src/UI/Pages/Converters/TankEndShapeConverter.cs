using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.UI.Pages.Converters
{
   /// <summary>
   /// Converts the value of the tank end shape parameter (the number of its entry as text) to the tank end shape of the tank control, and back.
   /// </summary>
   [ValueConversion(typeof(string), typeof(TankEndShapeType))]
   public class TankEndShapeConverter : MarkupExtension, IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         TankEndShapeType result = TankEndShapeType.Dome;
         if (value != null && value != DependencyProperty.UnsetValue)
         {
            int tempResult;
            if (int.TryParse(value as string, out tempResult) && Enum.IsDefined(typeof(TankEndShapeType), tempResult))
            {
               result = (TankEndShapeType)tempResult;
            }
         }

         return result;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         if (value is TankEndShapeType)
         {
            return ((int)(TankEndShapeType)value).ToString(CultureInfo.InvariantCulture);
         }

         return DependencyProperty.UnsetValue;
      }

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return this;
      }
   }
}
