/*
 * Chooses a row style for a WPF items control. Rows whose item is an UndefinedParameterViewModel
 * get HeaderRowStyle, and every other item, null included, gets ToolTipRowStyle.
 */
using System.Windows.Controls;
using System.Windows;


namespace Solmera.Dalnoren.UI.Pages
{
    public class AllParametersRowStyleSelector : StyleSelector
    {
        /// <summary>
        /// Both styles are assigned from outside; if one is left unset, its rows receive null from
        /// SelectStyle.
        /// </summary>
        public Style HeaderRowStyle { get; set; }
        public Style ToolTipRowStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style selectedStyle;
            var paramItem = item as UndefinedParameterViewModel;

            if (paramItem != null)
            {
                selectedStyle = HeaderRowStyle;
            }
            else
            {
                selectedStyle = ToolTipRowStyle;
            }
            return selectedStyle;
        }
    }
}
