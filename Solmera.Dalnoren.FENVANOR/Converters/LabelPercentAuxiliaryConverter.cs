/*
 * Turns a numeric code held as a string into a localized label for a WPF binding. Each text comes
 * from ResourceManager.FindString. Codes 0 to 6 fill a shared format string with a per-variable
 * name, and codes 7, 9 and 10 use a resource directly. Conversion runs one way only. The class is
 * also a markup extension, so XAML can use it inline without declaring it as a resource.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.FENVANOR.Converters
{
    [ValueConversion(typeof(String), typeof(String))]
    public class LabelPercentAuxiliaryConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String retVal = string.Empty;

            // A null value, DependencyProperty.UnsetValue or a non-string value skips the switch
            // and yields an empty string, not the STR_none text.
            if (value != null && value != DependencyProperty.UnsetValue && value is String)
            {
                switch (value as String)
                {
                    // Codes 0 to 6 pass their variable name as the single argument of
                    // STR_AuxiliaryVariableFormat; for example "1" formats it with the
                    // STR_DistancePercent text.
                    case "0":
                        retVal = string.Format(ResourceManager.FindString("STR_AuxiliaryVariableFormat"), ResourceManager.FindString("STR_LevelPercent"));
                        break;
                    case "1":
                        retVal = string.Format(ResourceManager.FindString("STR_AuxiliaryVariableFormat"), ResourceManager.FindString("STR_DistancePercent"));
                        break;
                    case "2":
                        retVal = string.Format(ResourceManager.FindString("STR_AuxiliaryVariableFormat"), ResourceManager.FindString("STR_LevelRatePercent"));
                        break;
                    case "3":
                        retVal = string.Format(ResourceManager.FindString("STR_AuxiliaryVariableFormat"), ResourceManager.FindString("STR_SignalStrengthPercent"));
                        break;
                    case "4":
                        retVal = string.Format(ResourceManager.FindString("STR_AuxiliaryVariableFormat"), ResourceManager.FindString("STR_VolumePercent"));
                        break;
                    case "5":
                        retVal = string.Format(ResourceManager.FindString("STR_AuxiliaryVariableFormat"), ResourceManager.FindString("STR_SignalQualityPercent"));
                        break;
                    case "6":
                        retVal = string.Format(ResourceManager.FindString("STR_AuxiliaryVariableFormat"), ResourceManager.FindString("STR_ScaledVariablePercent"));
                        break;
                    case "7":
                        // Code 7 does not use the shared format; it appends a literal " %" to the
                        // resource text instead.
                        retVal = ResourceManager.FindString("STR_PvPercentOfRange") + " %";
                        break;
                    case "9":
                        retVal = ResourceManager.FindString("STR_UserDefinedVariablePercent");
                        break;
                    case "10":
                        retVal = ResourceManager.FindString("STR_ElectronicsTemperaturePercent");
                        break;
                    // Any other string, such as "8" or "11", gets the STR_none text.
                    default:
                        retVal = ResourceManager.FindString("STR_none");
                        break;
                }
            }
            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings work; a two-way binding throws here when the target value
            // changes.
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning this instance lets XAML write the converter directly as a markup extension
            // in a binding.
            return this;
        }
    }
}
