/*
 * Two multi-value WPF converters that turn a pair of bound Int32 values, an alert code and its
 * sub-alert code, into localized text through ResourceManager.FindString. One returns the long
 * description and the other the short header. Both use the same two-level switch: the outer switch
 * picks the alert code, and only codes 9 and 30 have sub-code tables, so every other alert code
 * gets unknown-sub-alert text. Input that is not exactly two values, or that holds an unset or
 * non-Int32 value, gives an empty string. Each class returns itself from ProvideValue for inline
 * XAML use and throws from ConvertBack.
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
    /// Description variant. Its sub-code tables list the same codes as SubAlertCodeHeaderConverter
    /// below, so a code added to one switch needs adding to the other.
    /// </summary>
    [ValueConversion(typeof(UInt32), typeof(string))]
    public class SubAlertCodeDescriptionConverter : MarkupExtension, IMultiValueConverter
    {
        public SubAlertCodeDescriptionConverter()
        {

        }

        /// <summary>
        /// values[0] is the alert code and values[1] is the sub-alert code, so the bindings must be
        /// declared in that order.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string s = string.Empty;
            // A binding list of any other length returns the empty string rather than throwing.
            if (values != null && values.Length == 2)
            {
                if (values[0] != DependencyProperty.UnsetValue)
                {
                    Int32 ParameterCode;
                    Object o = values[0];
                    // Only a boxed Int32 is accepted; any other type in either slot leaves the
                    // result empty.
                    if (o is Int32)
                    {
                        ParameterCode = (Int32)o;

                        // The sub-code slot is checked only after the alert code has been read. An
                        // unset sub-code with a valid alert code therefore still gives an empty
                        // string, not the unknown text.
                        if (values[1] != DependencyProperty.UnsetValue)
                        {
                            Int32 SubAlertCode;

                            o = values[1];
                            if (o is Int32)
                            {
                                SubAlertCode = (Int32)o;

                                // The outer switch selects which sub-code table applies; only
                                // alert codes 9 and 30 have one.
                                switch (ParameterCode)
                                {
                                    // Alert code 9 has the largest table. Sub-codes it does not
                                    // list, such as 3, 12 to 16 or 21 to 27, get the unknown text.
                                    case 9:     // Configuration Error
                                        switch (SubAlertCode)
                                        {
                                            case 1:
                                                s = ResourceManager.FindString("STR_VolumeConfigurationErrorDescription");
                                                break;
                                            case 2:
                                                s = ResourceManager.FindString("STR_ScaledVariableConfigurationErrorDescription");
                                                break;
                                            case 4:
                                                s = ResourceManager.FindString("STR_GeometryConfigurationErrorDescription");
                                                break;
                                            case 5:
                                                s = ResourceManager.FindString("STR_PrimaryVariableConfigurationErrorDescription");
                                                break;
                                            case 6:
                                                s = ResourceManager.FindString("STR_MeasurementCorrectionConfigurationErrorDescription");
                                                break;
                                            case 7:
                                                s = ResourceManager.FindString("STR_ThresholdConfigurationErrorDescription");
                                                break;
                                            case 8:
                                                s = ResourceManager.FindString("STR_FactoryApprovalSensorErrorDescription");
                                                break;
                                            case 9:
                                                s = ResourceManager.FindString("STR_SisConfigurationErrorDescription");
                                                break;
                                            case 10:
                                                s = ResourceManager.FindString("STR_FunctionNotSupportedDescription");
                                                break;
                                            case 11:
                                                s = ResourceManager.FindString("STR_AntennaTypeConfigurationErrorDescription");
                                                break;
                                            case 17:
                                                s = ResourceManager.FindString("STR_FactoryCalibrationErrorDescription");
                                                break;
                                            case 18:
                                                s = ResourceManager.FindString("STR_AnalogOutSpanConfigurationErrorDescription");
                                                break;
                                            case 19:
                                                s = ResourceManager.FindString("STR_AnalogOutCalibrationErrorDescription");
                                                break;
                                            case 20:
                                                s = ResourceManager.FindString("STR_SisMultidropErrorDescription");
                                                break;
                                            case 28:
                                                s = ResourceManager.FindString("STR_FactoryApprovalDeviceErrorDescription");
                                                break;
                                            case 29:
                                                s = ResourceManager.FindString("STR_EngineeringUnitConfigurationErrorDescription");
                                                break;
                                            case 30:
                                                s = ResourceManager.FindString("STR_BurstModeConfigurationErrorDescription");
                                                break;
                                            case 31:
                                                s = ResourceManager.FindString("STR_StartCodeConfigurationErrorDescription");
                                                break;
                                            default:
                                                // The fallback carries both numbers. For example,
                                                // alert 9 with sub-code 3 appends ": 9:3" to the
                                                // unknown-sub-alert string.
                                                s = ResourceManager.FindString("STR_UnknownSubAlert") + ": " + ParameterCode + ":" + SubAlertCode;
                                                break;
                                        }
                                        break;
                                    // Alert code 30 has one known sub-code, 31; every other
                                    // sub-code is unknown.
                                    case 30:    // Other Non Criticial Alert
                                        switch (SubAlertCode)
                                        {
                                            case 31:
                                                s = ResourceManager.FindString("STR_DeviceStartupOtherNonCriticalAlertDescription");
                                                break;
                                            default:
                                                s = ResourceManager.FindString("STR_UnknownSubAlert") + ": " + ParameterCode + ":" + SubAlertCode;
                                                break;
                                        }
                                        break;
                                    default:
                                        // Every alert code other than 9 and 30 counts as unknown
                                        // here, even codes that the single-code converters name.
                                        s = ResourceManager.FindString("STR_UnknownSubAlert") + ": " + ParameterCode + ":" + SubAlertCode;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            return s;
        }
        /// <summary>
        /// One-way only; converting back throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returning this same instance lets XAML write the class directly as a MultiBinding
        /// converter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    /// <summary>
    /// Header variant: it takes the same inputs and uses the same switch layout, but returns the
    /// short title strings.
    /// </summary>
    [ValueConversion(typeof(UInt32), typeof(string))]
    public class SubAlertCodeHeaderConverter : MarkupExtension, IMultiValueConverter
    {
        public SubAlertCodeHeaderConverter()
        {

        }

        /// <summary>
        /// Uses the same checks as the description converter: exactly two values, both boxed Int32,
        /// otherwise an empty string.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string s = string.Empty;
            if (values != null && values.Length == 2)
            {
                if (values[0] != DependencyProperty.UnsetValue)
                {
                    Int32 ParameterCode;
                    Object o = values[0];
                    if (o is Int32)
                    {
                        ParameterCode = (Int32)o;

                        if (values[1] != DependencyProperty.UnsetValue)
                        {
                            Int32 SubAlertCode;

                            o = values[1];
                            if (o is Int32)
                            {
                                SubAlertCode = (Int32)o;

                                // Same outer dispatch as the description variant: only codes 9 and
                                // 30 have sub-code tables.
                                switch (ParameterCode)
                                {
                                    case 9:     // Configuration Error
                                        switch (SubAlertCode)
                                        {
                                            case 1:
                                                s = ResourceManager.FindString("STR_VolumeConfigurationError");
                                                break;
                                            case 2:
                                                s = ResourceManager.FindString("STR_ScaledVariableConfigurationError");
                                                break;
                                            case 4:
                                                s = ResourceManager.FindString("STR_GeometryConfigurationError");
                                                break;
                                            case 5:
                                                s = ResourceManager.FindString("STR_PrimaryVariableConfigurationError");
                                                break;
                                            case 6:
                                                s = ResourceManager.FindString("STR_MeasurementCorrectionConfigurationError");
                                                break;
                                            case 7:
                                                s = ResourceManager.FindString("STR_ThresholdConfigurationError");
                                                break;
                                            // Sub-codes 8 and 28 share this header string, while
                                            // the description converter gives them different
                                            // texts. Only the description tells the two apart.
                                            case 8:
                                                s = ResourceManager.FindString("STR_FactoryApprovalError");
                                                break;
                                            case 9:
                                                s = ResourceManager.FindString("STR_SisConfigurationError");
                                                break;
                                            case 10:
                                                s = ResourceManager.FindString("STR_FunctionNotSupported");
                                                break;
                                            case 11:
                                                s = ResourceManager.FindString("STR_AntennaTypeConfigurationError");
                                                break;
                                            case 17:
                                                s = ResourceManager.FindString("STR_FactoryCalibrationError");
                                                break;
                                            case 18:
                                                s = ResourceManager.FindString("STR_AnalogOutSpanConfigurationError");
                                                break;
                                            case 19:
                                                s = ResourceManager.FindString("STR_AnalogOutCalibrationError");
                                                break;
                                            case 20:
                                                s = ResourceManager.FindString("STR_SisMultidropError");
                                                break;
                                            case 28:
                                                s = ResourceManager.FindString("STR_FactoryApprovalError");
                                                break;
                                            case 29:
                                                s = ResourceManager.FindString("STR_EngineeringUnitConfigurationError");
                                                break;
                                            case 30:
                                                s = ResourceManager.FindString("STR_BurstModeConfigurationError");
                                                break;
                                            case 31:
                                                s = ResourceManager.FindString("STR_StartCodeConfigurationError");
                                                break;
                                            default:
                                                // Unknown sub-codes under alert 9 show both numbers,
                                                // for example ": 9:12".
                                                s = ResourceManager.FindString("STR_UnknownSubAlert") + ": " + ParameterCode + ":" + SubAlertCode;
                                                break;
                                        }
                                        break;
                                    case 30:    // Other Non Criticial Alert
                                        switch (SubAlertCode)
                                        {
                                            case 31:
                                                s = ResourceManager.FindString("STR_DeviceStartupOtherNonCriticalAlert");
                                                break;
                                            default:
                                                // Under alert 30, any sub-code except 31 shows the
                                                // unknown text with both numbers.
                                                s = ResourceManager.FindString("STR_UnknownSubAlert") + ": " + ParameterCode + ":" + SubAlertCode;
                                                break;
                                        }
                                        break;
                                    default:
                                        // Any alert code other than 9 and 30 gives the unknown
                                        // text, built the same way as in the description variant.
                                        s = ResourceManager.FindString("STR_UnknownSubAlert") + ": " + ParameterCode + ":" + SubAlertCode;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            return s;
        }
        /// <summary>
        /// Converting back is not supported and throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
