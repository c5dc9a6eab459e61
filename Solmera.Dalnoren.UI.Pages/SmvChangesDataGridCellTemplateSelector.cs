using System.Windows;
using System.Windows.Controls;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// A template selector for choosing the template for different types of SMV configuration changes.
    /// </summary>
    public class SmvChangesDataGridCellTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets default data template.
        /// </summary>
        public DataTemplate DefaultTemplate { get; set; }

        /// <summary>
        /// Gets or sets bitfield parameter data template.
        /// </summary>
        public DataTemplate BitfieldTemplate { get; set; }

        /// <summary>
        /// Determines which template should be used for given SMV config change.
        /// </summary>
        /// <param name="item">SMV configuration change object.</param>
        /// <param name="container">Container object for selection.</param>
        /// <returns>Chosen template.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate template = null;
            SmartMeterVerificationConfigurationChange change = item as SmartMeterVerificationConfigurationChange;

            // Only changes whose Parameter is a BitfieldParameterViewModel get the bitfield
            // template. Any other item, including null, falls through.
            if (change != null && change.Parameter is BitfieldParameterViewModel)
            {
                template = this.BitfieldTemplate;
            }

            // This also covers a bitfield change when BitfieldTemplate was never assigned. The
            // method returns null if both templates are unset.
            if (template == null)
            {
                template = this.DefaultTemplate;
            }

            return template;
        }
    }
}
