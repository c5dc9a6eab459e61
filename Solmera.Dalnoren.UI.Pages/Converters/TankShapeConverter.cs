/*
 * Parses a numeric string into a TankShapeType. When the parameter names the top, bottom or end
 * part, it returns whether that part's editor is visible for the shape; otherwise it returns the
 * shape itself. Unparseable input falls back to None, which hides all three parts.
 */
using System;
using Solmera.Dalnoren.UI.Controls.Tank;
using System.Windows.Markup;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages.Converters
{
   [ValueConversion(typeof(string), typeof(TankShapeType))]
   public class TankShapeConverter : MarkupExtension, IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         TankShapeType result = TankShapeType.None;
         try
         {
            if (value != null && value != DependencyProperty.UnsetValue)
            {
               string stringValue = value  as string;
               int tempResult;
               if (int.TryParse(stringValue, out tempResult))
               {
                  // The parsed integer is cast without a range check, so unknown numbers hide
                  // every part.
                  result = (TankShapeType)tempResult;
               }
            }
         }
         catch
         { }

         // An unrecognized parameter string falls out of the switch and returns the enum value.
         if (parameter != null && parameter is string)
         {
            string parameterStringValue = parameter as string;
            switch (parameterStringValue)
            {
               // Constant alone shows the top, Pyramidal and Constant show the bottom, and
               // Horizontal alone shows the end. For example, a Constant tank shows its top and
               // bottom but not its end.
               case "TopShapeVisibility":
                  return result == TankShapeType.Constant ? Visibility.Visible : Visibility.Collapsed;
               case "BottomShapeVisibility":
                  return result == TankShapeType.Pyramidal || result == TankShapeType.Constant ? Visibility.Visible : Visibility.Collapsed;
               case "EndShapeVisibility":
                  return result == TankShapeType.Horizontal ? Visibility.Visible : Visibility.Collapsed;
            }

         }

         return result;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return this;
      }
   }
}
