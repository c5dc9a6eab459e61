using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.UI.Pages.Converters
{
   /// <summary>
   /// Converts the value of the tank bottom shape parameter (the number of its entry as text) to the tank bottom shape of the tank control, and back.
   /// </summary>
   [ValueConversion(typeof(string), typeof(TankBottomShapeType))]
   public class TankBottomShapeConverter : MarkupExtension, IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         TankBottomShapeType result = TankBottomShapeType.Dome;
         if (value != null && value != DependencyProperty.UnsetValue)
         {
            int tempResult;
            if (int.TryParse(value as string, out tempResult) && Enum.IsDefined(typeof(TankBottomShapeType), tempResult))
            {
               result = (TankBottomShapeType)tempResult;
            }
         }

         return result;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         if (value is TankBottomShapeType)
         {
            return ((int)(TankBottomShapeType)value).ToString(CultureInfo.InvariantCulture);
         }

         return DependencyProperty.UnsetValue;
      }

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return this;
      }
   }
}
