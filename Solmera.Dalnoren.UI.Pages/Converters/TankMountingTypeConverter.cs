/*
 * Parses a numeric string into a TankMountingTypeType. Depending on the converter parameter, it
 * returns that enum value, a localized label for the inner-diameter field, or the Visibility of
 * that field. A null, non-string or non-integer value leaves the default FreeSpace.
 */
using System;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.UI.Controls.Common;
using System.Windows.Markup;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages.Converters
{
   [ValueConversion(typeof(string), typeof(TankMountingTypeType))]
   public class TankMountingTypeConverter : MarkupExtension, IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         TankMountingTypeType result = TankMountingTypeType.FreeSpace;
         try
         {
            if (value != null && value != DependencyProperty.UnsetValue)
            {
               string stringValue = value  as string;
               int tempResult;
               // TryParse returns false for null and non-numeric text. The integer is cast without
               // a range check, so an unknown number becomes an enum value that matches none of
               // the cases below.
               if (int.TryParse(stringValue, out tempResult))
               {
                  result = (TankMountingTypeType)tempResult;
               }
            }
         }
         catch
         { }

         // If there is no parameter, or the parameter is not recognized, the enum value itself is
         // returned.
         if (parameter != null && parameter is string)
         {
            string parameterStringValue = parameter as string;
            switch (parameterStringValue)
            {
               // Chamber and Pipe each get their own label, and every other mounting type gets an
               // empty string.
               case "PipeLabel":
                  if (result == TankMountingTypeType.Chamber)
                  {
                     return ResourceManager.FindString("STR_ChamberInnerDiameter");
                  }

                  if (result == TankMountingTypeType.Pipe)
                  {
                     return ResourceManager.FindString("STR_PipeInnerDiameter");
                  }

                  return string.Empty;
               case "PipeVisibility":
                  // The diameter field is visible for exactly the two types that have a label.
                  return result == TankMountingTypeType.Pipe || result == TankMountingTypeType.Chamber ? Visibility.Visible : Visibility.Collapsed;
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
