using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.UI.Pages.Converters
{
   /// <summary>
   /// Converts the value of the product type parameter (the number of its entry as text) to the product type of the tank control, and back.
   /// </summary>
   [ValueConversion(typeof(string), typeof(TankProductTypeType))]
   public class TankProductTypeConverter : MarkupExtension, IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         TankProductTypeType result = TankProductTypeType.Liquid;
         if (value != null && value != DependencyProperty.UnsetValue)
         {
            int tempResult;
            if (int.TryParse(value as string, out tempResult) && Enum.IsDefined(typeof(TankProductTypeType), tempResult))
            {
               result = (TankProductTypeType)tempResult;
            }
         }

         return result;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         if (value is TankProductTypeType)
         {
            return ((int)(TankProductTypeType)value).ToString(CultureInfo.InvariantCulture);
         }

         return DependencyProperty.UnsetValue;
      }

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return this;
      }
   }
}
