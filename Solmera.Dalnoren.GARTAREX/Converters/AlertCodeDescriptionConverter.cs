/*
 * Four one-way WPF converters that turn device alert data into display values. Two of them map one
 * alert code, which must arrive as a boxed Int32, to localized text through
 * ResourceManager.FindString: one gives the long description and the other the short header, and
 * the header one also accepts -2 and -1 for summary states. The other two take the alert summary
 * as a decimal string and parse it as a 32-bit unsigned mask. One reduces it to a count of
 * selected set bits and the other to a single level from -1 to 4. Each class is also a
 * MarkupExtension that returns itself, so XAML can create it inline without a resource entry, and
 * none of them supports ConvertBack.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Solmera.Dalnoren.UI;
using System.Windows;

namespace Solmera.Dalnoren.GARTAREX.Converters
{
    /// <summary>
    /// Maps one alert code to its long description text. The switch lists the same codes as
    /// AlertCodeHeaderConverter below, so both switches need the same change when a code is added.
    /// </summary>
    [ValueConversion(typeof(UInt32), typeof(string))]
    public class AlertCodeDescriptionConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// A public parameterless constructor lets XAML create the extension inline.
        /// </summary>
        public AlertCodeDescriptionConverter()
        {

        }

        /// <summary>
        /// The lookup is a fixed switch, so codes it does not list fall to the default branch.
        /// These are 3, 5, 8, 10, 11, 13, 19 to 24, 27, any negative value and anything above 31.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The empty string is returned for null, UnsetValue or any value that is not Int32, so
            // the bound text stays blank.
            string s = string.Empty;
            // UnsetValue arrives while the binding source cannot supply a value yet. Because of
            // the Int32 type test, a boxed UInt32 or long is not converted.
            if (value != null && value != DependencyProperty.UnsetValue && value is Int32)
            {
                Int32 i = (Int32)value;
                switch (i)
                {
                    case 0:
                        s = ResourceManager.FindString("STR_ElectronicsFailureTransmitterDescription");
                        break;
                    case 1:
                        s = ResourceManager.FindString("STR_ElectronicsFailureSensorModuleDescription");
                        break;
                    case 2:
                        s = ResourceManager.FindString("STR_DeviceMemoryFailureDescription");
                        break;
                    case 4:
                        s = ResourceManager.FindString("STR_RadarSignalFailureDescription");
                        break;
                    case 6:
                        s = ResourceManager.FindString("STR_StartupFailureDescription");
                        break;
                    case 7:
                        s = ResourceManager.FindString("STR_SoftwareErrorDescription");
                        break;
                    case 9:
                        s = ResourceManager.FindString("STR_ConfigurationErrorDescription");
                        break;
                    case 12:
                        s = ResourceManager.FindString("STR_LevelMeasurementLostDescription");
                        break;
                    case 14:
                        s = ResourceManager.FindString("STR_ElectronicsTemperatureOutofLimitsDescription");
                        break;
                    case 15:
                        s = ResourceManager.FindString("STR_SupplyVoltageLowDescription");
                        break;
                    case 16:
                        s = ResourceManager.FindString("STR_LowSignalQualityDescription");
                        break;
                    case 17:
                        s = ResourceManager.FindString("STR_HighUserDefinedAlertDescription");
                        break;
                    case 18:
                        s = ResourceManager.FindString("STR_LowUserDefinedAlertDescription");
                        break;
                    case 25:
                        s = ResourceManager.FindString("STR_LinearizedVariableOutOfRangeDescription");
                        break;
                    case 26:
                        s = ResourceManager.FindString("STR_DielectricConstantEstimationDegradedDescription");
                        break;
                    case 28:
                        s = ResourceManager.FindString("STR_SafetyModeNotActivatedDescription");
                        break;
                    case 29:
                        s = ResourceManager.FindString("STR_SimulationTestActiveDescription");
                        break;
                    case 30:
                        s = ResourceManager.FindString("STR_OtherNonCriticalAlertDescription");
                        break;
                    case 31:
                        s = ResourceManager.FindString("STR_DeviceNotInServiceAlertDescription");
                        break;
                    default:
                        // Unknown codes still show text. For example, code 3 gives the
                        // unknown-alert string followed by ": 3", built from the original boxed
                        // value.
                        s = ResourceManager.FindString("STR_UnknownAlert") + ": " + value;
                        break;
                }
            }
            return s;
        }
        /// <summary>
        /// Only one-way bindings work; a two-way binding would throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returning this same instance lets the class be written directly as the Converter of a
        /// binding.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    /// <summary>
    /// Uses the same code table as the description converter but returns the short header strings.
    /// </summary>
    [ValueConversion(typeof(UInt32), typeof(string))]
    public class AlertCodeHeaderConverter : MarkupExtension, IValueConverter
    {
        public AlertCodeHeaderConverter()
        {

        }

        /// <summary>
        /// Besides device codes, it accepts -2 and -1, which label the summary line itself rather
        /// than a device alert.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string s = string.Empty;
            if (value != null && value != DependencyProperty.UnsetValue && value is Int32)
            {
                Int32 i = (Int32)value;
                switch (i)
                {
                    case -2:    // Special case for summary -- no active alerts
                        s = ResourceManager.FindString("STR_NoActiveAlerts");
                        break;
                    case -1:    // Special case for summary -- downloading
                        s = ResourceManager.FindString("STR_Downloading");
                        break;
                    case 0:
                        s = ResourceManager.FindString("STR_ElectronicsFailureTransmitter");
                        break;
                    case 1:
                        s = ResourceManager.FindString("STR_ElectronicsFailureSensorModule");
                        break;
                    case 2:
                        s = ResourceManager.FindString("STR_DeviceMemoryFailure");
                        break;
                    case 4:
                        s = ResourceManager.FindString("STR_RadarSignalFailure");
                        break;
                    case 6:
                        s = ResourceManager.FindString("STR_StartupFailure");
                        break;
                    case 7:
                        s = ResourceManager.FindString("STR_SoftwareError");
                        break;
                    case 9:
                        s = ResourceManager.FindString("STR_ConfigurationError");
                        break;
                    case 12:
                        s = ResourceManager.FindString("STR_LevelMeasurementLost");
                        break;
                    case 14:
                        s = ResourceManager.FindString("STR_ElectronicsTemperatureOutofLimits");
                        break;
                    case 15:
                        s = ResourceManager.FindString("STR_SupplyVoltageLow");
                        break;
                    case 16:
                        s = ResourceManager.FindString("STR_LowSignalQuality");
                        break;
                    case 17:
                        s = ResourceManager.FindString("STR_HighUserDefinedAlert");
                        break;
                    case 18:
                        s = ResourceManager.FindString("STR_LowUserDefinedAlert");
                        break;
                    case 25:
                        s = ResourceManager.FindString("STR_LinearizedVariableOutOfRange");
                        break;
                    case 26:
                        s = ResourceManager.FindString("STR_DielectricConstantEstimationDegraded");
                        break;
                    case 28:
                        s = ResourceManager.FindString("STR_SafetyModeNotActivated");
                        break;
                    case 29:
                        s = ResourceManager.FindString("STR_SimulationTestActive");
                        break;
                    case 30:
                        s = ResourceManager.FindString("STR_OtherNonCriticalAlert");
                        break;
                    case 31:
                        s = ResourceManager.FindString("STR_DeviceNotInServiceAlert");
                        break;
                    default:
                        // Unknown codes, including negatives other than -2 and -1, show the
                        // unknown-alert text with the number appended.
                        s = ResourceManager.FindString("STR_UnknownAlert") + ": " + value;
                        break;
                }
            }
            return s;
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

    /// <summary>
    /// Counts how many bits of the alert summary, from a fixed subset, are set.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Int32))]
    public class AlertSummaryCountConverter : MarkupExtension, IValueConverter
    {
        public AlertSummaryCountConverter()
        {

        }

        /// <summary>
        /// Returns 0 unless the value is a string holding a decimal number in UInt32 range.
        /// TryParse rejects hex text, negatives and values above 4294967295, so all of these count
        /// as zero.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int rv = 0;
            if (value != null && value != DependencyProperty.UnsetValue)
            {
                string s = value as string;
                UInt32 n;
                if (s != null && UInt32.TryParse(s, out n))
                {
                    // Only bits kept by this mask are counted; other bits of the summary never add
                    // to the count.
                    n &= 0xF607D2D7u;
                    rv = 0;
                    // Each n &= n - 1 clears the lowest set bit, so the loop runs once per set
                    // bit. For input "3", bits 0 and 1 both survive the mask and the result is 2.
                    while (n != 0)
                    {
                        n &= n - 1;
                        rv++;
                    }
                }
            }
            return rv;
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

    /// <summary>
    /// Reduces the summary mask to one level: -1 when the value cannot be parsed, otherwise 4, 3,
    /// 2, 1 or 0 from the first mask group with any bit set.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Int32))]
    public class AlertSummaryValueConverter : MarkupExtension, IValueConverter
    {
        public AlertSummaryValueConverter()
        {

        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int rv = -1;
            if (value != null && value != DependencyProperty.UnsetValue)
            {
                string s = value as string;
                UInt32 n;
                if (s != null && UInt32.TryParse(s, out n))
                {
                    // Groups are tested in a fixed order and the first match wins, so a summary
                    // with bits in several groups reports the highest level. For example, 16385
                    // (0x4001) matches this mask through bit 0 and gives 4, while 16384 (0x4000)
                    // alone gives 2.
                    if ((n & 0x000012D7u) != 0)
                    {
                        rv = 4;
                    }
                    else if ((n & 0xB0000000u) != 0)
                    {
                        rv = 3;
                    }
                    else if ((n & 0x00004000u) != 0)
                    {
                        rv = 2;
                    }
                    else if ((n & 0x46078000u) != 0)
                    {
                        rv = 1;
                    }
                    else
                    {
                        // The value parsed but has no bit in any group, so the result is 0, which
                        // callers can tell apart from -1 for a missing or invalid value.
                        rv = 0;
                    }
                }
            }
            return rv;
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
