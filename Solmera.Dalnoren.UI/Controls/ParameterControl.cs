using System.Windows;

namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// Base class of the controls that show a parameter on a chart or tank picture (e.g. <see cref="CloudParameter" />),
    /// as the variable controls of a tank picture hold them.
    /// </summary>
    public abstract class ParameterControl : FrameworkElement
    {
    }
}
