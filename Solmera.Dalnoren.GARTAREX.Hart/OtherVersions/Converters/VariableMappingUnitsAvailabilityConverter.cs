/*
 * Turns a unit-availability value, received as a numeric string from a binding, into a bool that
 * says whether the matching menu item is available. Convert sends null, unset, non-string, empty
 * and negative input to false. It then maps the parsed number through a switch over
 * eVarMConfAvailabilityOfUnit members. The converter is one-way, and because it derives from
 * MarkupExtension and returns itself from ProvideValue, XAML can use it inline without a resource
 * entry.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Solmera.Dalnoren.GARTAREX.Hart.Converters
{
    /// <summary>
    /// Converter to indicate whether a menu item is available for a given
    /// DvX-AvailabilityOfUnit property value.
    /// </summary>
    [ValueConversion(typeof(string), typeof(bool))]
    public class VariableMappingUnitsAvailabilityConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Convert a value.
        /// </summary>
        /// <param name="value">
        /// The value produced by the binding source.
        /// </param>
        /// <param name="targetType">
        /// The type of the binding target property.
        /// </param>
        /// <param name="parameter">
        /// The converter parameter to use.
        /// </param>
        /// <param name="culture">
        /// The culture to use in the converter.
        /// </param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // DependencyProperty.UnsetValue arrives while a binding has no value yet; both it and
            // null skip to the final return false.
            if (value != null && value != DependencyProperty.UnsetValue)
            {
                string strAvailability = value as string;

                // Non-string values, such as a boxed int, fail the as-cast and also fall through
                // to false.
                if (strAvailability != null)
                {
                    if (string.IsNullOrEmpty(strAvailability))
                    {
                        return false;
                    }

                    int availability = -1;
                    int.TryParse(strAvailability, out availability);
                    // Negative numbers are rejected here, before the switch, so they return false.
                    if (availability < 0)
                    {
                        return false;
                    }

                    bool available = false;

                    // Only BBL, BBL_60F, M3, M3_15C, GALLON and L_15C yield true. CF_60F,
                    // GALLON_60F, USER_DEFINE and any number with no case yield false. For
                    // example, a string holding the M3 member's number returns true, while one
                    // holding USER_DEFINE's number returns false.
                    switch (availability)
                    {
                        case (int)eVarMConfAvailabilityOfUnit.VARMCONF_AVAIL_UNIT_INDEX_BBL:
                            available = true;
                            break;
                        case (int)eVarMConfAvailabilityOfUnit.VARMCONF_AVAIL_UNIT_INDEX_BBL_60F:
                            available = true;
                            break;
                        case (int)eVarMConfAvailabilityOfUnit.VARMCONF_AVAIL_UNIT_INDEX_M3:
                            available = true;
                            break;
                        case (int)eVarMConfAvailabilityOfUnit.VARMCONF_AVAIL_UNIT_INDEX_M3_15C:
                            available = true;
                            break;
                        case (int)eVarMConfAvailabilityOfUnit.VARMCONF_AVAIL_UNIT_INDEX_CF_60F:
                            available = false;
                            break;
                        case (int)eVarMConfAvailabilityOfUnit.VARMCONF_AVAIL_UNIT_INDEX_GALLON:
                            available = true;
                            break;
                        case (int)eVarMConfAvailabilityOfUnit.VARMCONF_AVAIL_UNIT_INDEX_GALLON_60F:
                            available = false;
                            break;
                        case (int)eVarMConfAvailabilityOfUnit.VARMCONF_AVAIL_UNIT_INDEX_L_15C:
                            available = true;
                            break;
                        case (int)eVarMConfAvailabilityOfUnit.VARMCONF_AVAIL_UNIT_INDEX_USER_DEFINE:
                            available = false;
                            break;
                        default:
                            available = false;
                            break;
                    }

                    return available;
                }
            }

            return false;
        }

        /// <summary>
        /// Only one-way conversion is supported; a binding that writes back through this converter
        /// throws NotSupportedException.
        /// </summary>
        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returning the instance itself lets XAML markup-extension syntax supply this object
        /// directly as the converter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
