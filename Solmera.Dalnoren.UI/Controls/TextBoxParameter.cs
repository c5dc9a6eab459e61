using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// A text box that edits the display value of a parameter: the one in <see cref="Value" />, or else the data context
    /// when it is a parameter. The text goes to the parameter when the box loses focus or on Enter.
    /// </summary>
    public class TextBoxParameter : TextBox
    {
        /// <summary>
        /// Identifies the <see cref="Value" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(IParameterViewModel),
            typeof(TextBoxParameter),
            new FrameworkPropertyMetadata(null, OnValueChanged));

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxParameter" /> class.
        /// </summary>
        public TextBoxParameter()
        {
            // Until Value is set, the binding has no Source and resolves against the data context.
            // FallbackValue shows an empty box when that context has no DisplayValue.
            this.BindText(null);
        }

        /// <summary>
        /// Gets or sets the parameter edited; null to edit the data context.
        /// </summary>
        public IParameterViewModel Value
        {
            get { return (IParameterViewModel)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Sends the text to the parameter on Enter, before the handlers of the key see it.
        /// </summary>
        /// <param name="e">The key event.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Key.Return and Key.Enter are the same Key value, so the main Enter key and the
            // keypad Enter key both land here.
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                var expression = this.GetBindingExpression(TextProperty);
                if (expression != null)
                {
                    // The text is pushed in the preview phase so that the parameter is updated
                    // before a default button or another Enter handler acts. The LostFocus trigger
                    // would not fire when Enter leaves the focus in the box.
                    expression.UpdateSource();
                }
            }

            // The event is not marked handled, so Enter still reaches the other handlers.
            base.OnPreviewKeyDown(e);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TextBoxParameter)d).BindText((IParameterViewModel)e.NewValue);
        }

        private void BindText(IParameterViewModel parameter)
        {
            // With the LostFocus trigger the parameter receives only finished text, not every
            // keystroke.
            var binding = new Binding(nameof(IParameterViewModel.DisplayValue))
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                FallbackValue = string.Empty,
            };
            if (parameter != null)
            {
                // Source is set only for an explicit parameter; left unset, the binding follows
                // the data context.
                binding.Source = parameter;
            }

            this.SetBinding(TextProperty, binding);

            var unitBinding = new Binding(nameof(IParameterViewModel.DisplayUnit)) { Mode = BindingMode.OneWay };
            if (parameter != null)
            {
                unitBinding.Source = parameter;
            }

            // The tooltip shows the parameter's unit.
            this.SetBinding(ToolTipProperty, unitBinding);
        }
    }
}
