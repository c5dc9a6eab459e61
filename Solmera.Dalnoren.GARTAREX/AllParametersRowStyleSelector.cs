/*
 * Chooses a row style for the all-parameters grid. Items of type UndefinedParameterViewModel get
 * HeaderRowStyle, and every other item, including null, gets ToolTipRowStyle.
 */
using System.Windows;
using System.Windows.Controls;
using Solmera.Dalnoren.UI;

namespace Solmera.Dalnoren.GARTAREX
{
    public class AllParametersRowStyleSelector : StyleSelector
    {
        public Style HeaderRowStyle { get; set; }

        public Style ToolTipRowStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is UndefinedParameterViewModel)
                return HeaderRowStyle;
            else
                return ToolTipRowStyle;
        }
    }
}
