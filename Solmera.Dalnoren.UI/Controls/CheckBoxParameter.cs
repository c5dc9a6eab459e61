using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// A check box that edits an on/off parameter (display value "0" off, any other number on): the one in
    /// <see cref="Value" />, or else the data context when it is a parameter.
    /// </summary>
    public class CheckBoxParameter : CheckBox
    {
        /// <summary>
        /// Identifies the <see cref="Value" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(IParameterViewModel),
            typeof(CheckBoxParameter),
            new FrameworkPropertyMetadata(null, OnValueChanged));

        private static readonly IValueConverter DisplayValueToChecked = new OnOffConverter();

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckBoxParameter" /> class.
        /// </summary>
        public CheckBoxParameter()
        {
            this.BindChecked(null);
        }

        /// <summary>
        /// Gets or sets the parameter edited; null to edit the data context.
        /// </summary>
        public IParameterViewModel Value
        {
            get { return (IParameterViewModel)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CheckBoxParameter)d).BindChecked((IParameterViewModel)e.NewValue);
        }

        private void BindChecked(IParameterViewModel parameter)
        {
            var binding = new Binding(nameof(IParameterViewModel.DisplayValue))
            {
                Mode = BindingMode.TwoWay,
                Converter = DisplayValueToChecked,
                FallbackValue = false,
            };
            if (parameter != null)
            {
                binding.Source = parameter;
            }

            this.SetBinding(IsCheckedProperty, binding);
        }

        /// <summary>
        /// Converts a display value ("0" off, other number on, "true"/"false") to the check state and back ("1"/"0").
        /// </summary>
        private class OnOffConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var text = value as string;
                if (string.IsNullOrWhiteSpace(text))
                {
                    return false;
                }

                bool flag;
                if (bool.TryParse(text.Trim(), out flag))
                {
                    return flag;
                }

                double number;
                if (double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                    || double.TryParse(text.Trim(), NumberStyles.Float, culture ?? CultureInfo.CurrentCulture, out number))
                {
                    return Math.Abs(number) > double.Epsilon;
                }

                return false;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is bool && (bool)value ? "1" : "0";
            }
        }
    }
}
