/*
 * Maps a status word, given as a decimal string, to Error, Warning or NoChange by testing two
 * bits.
 */
using System;
using Solmera.Dalnoren.UI.Controls.Common;
using System.Windows.Markup;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace Solmera.Dalnoren.UI.Pages.Converters
{
   [ValueConversion(typeof(string), typeof(ParameterStatusState))]
   public class VariableStatusValueConverter : MarkupExtension, IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         ParameterStatusState result = ParameterStatusState.NoChange;
         if (value != null && value != DependencyProperty.UnsetValue)
         {
            string stringValue = value as string;
            uint currentValue;
            // A non-string, negative, hexadecimal or non-numeric value leaves NoChange.
            if (stringValue != null && uint.TryParse(stringValue, out currentValue))
            {
               // Error takes precedence: with bit 28 set the result is Error whatever bit 4 holds.
               // Otherwise a clear bit 4 gives Warning. Example: "16" (0x10) gives NoChange, "0"
               // gives Warning and "268435472" (0x10000010) gives Error.
               if ((currentValue & 0x10000000) == 0x10000000)
               {
                  result = ParameterStatusState.Error;  
               }
               else if ((currentValue & 0x10) != 0x10)
               {
                  result = ParameterStatusState.Warning;
               }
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
