using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace Solmera.Dalnoren.UI.Pages.Converters
{
    /// <summary>
    /// Gives the label of a device variable (PV, SV, TV, QV) as the pages and reports show it: the scaled variable and
    /// the user defined variable are shown by the names the user gave them ("CM_Display-ScaledVarName",
    /// "CM_Display-UserVarName"), the other variables by their labels.
    /// Values: the variable's label, the scaled variable name, the user defined variable name.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class ParameterLabelConverter : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// The labels of the scaled variable: its string table key and the name of its value parameter.
        /// </summary>
        private static readonly string[] ScaledVariableKeys = { "STR_ScaledVariable", "CM_DvValues-ScaledVariable_Value" };

        /// <summary>
        /// The labels of the user defined variable: its string table key and the name of its value parameter.
        /// </summary>
        private static readonly string[] UserDefinedVariableKeys = { "STR_UserDefinedVariable", "CM_DvValues-UserDefVariable_Value" };

        /// <summary>
        /// Gives the label to show.
        /// </summary>
        /// <param name="values">The variable's label, the scaled variable name, the user defined variable name.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The name the user gave the variable if it has one, otherwise the variable's label.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A binding can pass no values at all; an empty label is shown then.
            if (values == null || values.Length == 0)
            {
                return string.Empty;
            }

            // A label that is not a string counts as empty, which matches no key, so no user given
            // name is looked up for it.
            string label = values[0] as string ?? string.Empty;
            string name = null;
            // Each index is checked against the length first, so a binding with fewer values falls
            // back to the label instead of reading past the array.
            if (values.Length > 1 && IsLabelOf(label, ScaledVariableKeys))
            {
                name = values[1] as string;
            }
            else if (values.Length > 2 && IsLabelOf(label, UserDefinedVariableKeys))
            {
                name = values[2] as string;
            }

            // A name that is only white space counts as no name. A given name is shown trimmed.
            return string.IsNullOrWhiteSpace(name) ? label : name.Trim();
        }

        /// <summary>
        /// The label is only shown: nothing is converted back.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetTypes">The types of the bound values.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns><see cref="Binding.DoNothing"/> for each bound value.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Gives one Binding.DoNothing per bound value, so no source is written. With no target
            // types it gives an empty array.
            return (targetTypes ?? new Type[0]).Select(type => Binding.DoNothing).ToArray();
        }

        /// <summary>
        /// Gives this converter to the XAML that names it.
        /// </summary>
        /// <param name="serviceProvider">Not used.</param>
        /// <returns>This converter.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// The label matches a key when it is either the key itself or the text
        /// ResourceManager.FindString gives for that key.
        /// </summary>
        private static bool IsLabelOf(string label, string[] keys)
        {
            return keys.Any(key => label == key || label == ResourceManager.FindString(key));
        }
    }
}
