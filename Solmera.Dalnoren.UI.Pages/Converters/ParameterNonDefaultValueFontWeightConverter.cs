/*
 * Returns bold for a read-write register whose device value differs from its validation default,
 * and normal weight otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages.Converters
{
  [ValueConversion(typeof(IParameter), typeof(FontWeight))]
  public class ParameterNonDefaultValueFontWeightConverter : MarkupExtension, IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      FontWeight result = FontWeights.Normal;

      if (value != null && value != DependencyProperty.UnsetValue)
      {
        var register = value as IRegister;
        // Anything that is not an IRegister, or a register of another type, keeps the normal
        // weight.
        if (register != null && register.RegisterInfo.RegisterType == RegisterType.Rw)
        {
          // Values are compared by their string forms, so a numeric 1 and the text "1" count as
          // equal. A null device value or a null default goes to the else branch and is shown
          // bold.
          if (register.Value.DeviceValue != null && register.Validation.GetDefaultValue() != null &&
              register.Value.DeviceValue.ToString() ==
              register.Validation.GetDefaultValue().ToString())
          {
            result = FontWeights.Normal;
          }
          else
          {
            result = FontWeights.Bold;
          }
        }          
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
