/*
 * A multi-value WPF converter that decides whether a check box shows the primary status. It
 * returns a bool built from four bound values in a fixed order: a quality state, an operating-mode
 * error flag, a comms-mode error flag and an operating-mode flag.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX.Converters
{
    [ValueConversion(typeof(Boolean), typeof(Boolean))]
    public class CheckBoxPrimaryStatusShownConverter : MarkupExtension, IMultiValueConverter
    {
        public CheckBoxPrimaryStatusShownConverter()
        {
        }

        /// <summary>
        /// Returns false for any other number of values, or for any slot that is unset or of the
        /// wrong type. The nested checks confirm each slot before reading the next one.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool rv = false;
            if (values != null && values.Length == 4 && values[0] != DependencyProperty.UnsetValue)
            {
                ErrorDetailsQualityState qualityState;
                bool operatingModeErrorPresent;
                bool commsModeErrorPresent;
                bool operatingMode;

                object o = values[0];
                if (o is ErrorDetailsQualityState)
                {
                    qualityState = (ErrorDetailsQualityState)o;
                    if (values[1] != DependencyProperty.UnsetValue)
                    {
                        o = values[1];
                        if (o is Boolean)
                        {
                            operatingModeErrorPresent = (bool)o;
                            if (values[2] != DependencyProperty.UnsetValue)
                            {
                                o = values[2];
                                if (o is Boolean)
                                {
                                    commsModeErrorPresent = (Boolean)o;
                                    if (values[3] != DependencyProperty.UnsetValue)
                                    {
                                        o = values[3];
                                        if (o is Boolean)
                                        {
                                            operatingMode = (bool)o;
                                            // True when quality is not Ok. Otherwise it is true
                                            // only when operating mode is on and either an
                                            // operating-mode error is present or no comms error
                                            // is. Example: Ok, false, true, true gives false,
                                            // because the comms error is present without an
                                            // operating-mode error.
                                            rv = (qualityState != ErrorDetailsQualityState.Ok || (operatingMode && (operatingModeErrorPresent || !commsModeErrorPresent)));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return rv;
        }

        /// <summary>
        /// Binding back is not supported and throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Returns itself so XAML can use the class inline as the converter of a MultiBinding.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
