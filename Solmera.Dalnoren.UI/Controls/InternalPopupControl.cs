using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls
{
    /// <summary>
    /// A popup drawn inside the page (not a separate window): a bordered box with shadow around its content, placed by
    /// the page (usually on a canvas) and shown or hidden through its visibility.
    /// </summary>
    public class InternalPopupControl : ContentControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InternalPopupControl" /> class.
        /// </summary>
        public InternalPopupControl()
        {
            // These are local values, so a style setter cannot override them; set the properties
            // on the instance instead.
            this.Background = Brushes.White;
            this.BorderBrush = Brushes.Gray;
            this.BorderThickness = new Thickness(1);
            this.Padding = new Thickness(6);
            this.Focusable = false;
            // The Z index only orders the popup among the children of its own panel, placing it
            // above siblings with a lower index.
            Panel.SetZIndex(this, 1000);

            var border = new FrameworkElementFactory(typeof(Border));
            // Template bindings let Background, BorderBrush, BorderThickness and Padding set on
            // the control reach the border.
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(3));
            // The shadow is applied to the whole border subtree; it reads as a box shadow only
            // because the background is opaque.
            border.SetValue(UIElement.EffectProperty, new System.Windows.Media.Effects.DropShadowEffect { ShadowDepth = 2, Opacity = 0.4, BlurRadius = 6 });
            // A ContentPresenter in a control template shows the templated parent's Content
            // without an explicit binding.
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            this.Template = new ControlTemplate(typeof(InternalPopupControl)) { VisualTree = border };
        }
    }
}
