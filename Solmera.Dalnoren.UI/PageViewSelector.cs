using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// Shows a page (the content of a content control) in its view, found by <see cref="PageViews.FindViewType"/>;
    /// the view's DataContext is the page. A page without a view shows its current sub page (a wizard page wrapper
    /// shows the page it wraps), else nothing.
    /// </summary>
    public class PageViewSelector : DataTemplateSelector
    {
        /// <summary>
        /// The selector the views name (<c>ContentTemplateSelector="{x:Static ui:PageViewSelector.Instance}"</c>).
        /// </summary>
        public static readonly PageViewSelector Instance = new PageViewSelector();

        /// <summary>
        /// Gives the template that creates the view of a page.
        /// </summary>
        /// <param name="item">The page.</param>
        /// <param name="container">The element that shows it.</param>
        /// <returns>The template of the page's view, or of its current sub page.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
            {
                return null;
            }

            PageBase page = item as PageBase;
            // Only a PageBase gives the UIP assembly. Other items are looked up in their own
            // types' places only.
            Type viewType = PageViews.FindViewType(item.GetType(), page?.UipTools?.DeviceAssembly);
            if (viewType != null)
            {
                // The view is created by its parameterless constructor. As template content it
                // gets the page as DataContext.
                return new DataTemplate { VisualTree = new FrameworkElementFactory(viewType) };
            }

            // Fallback: a nested ContentControl shows the item's CurrentPage with this same
            // selector, recursing down the sub pages. An item without CurrentPage shows nothing.
            var subPage = new FrameworkElementFactory(typeof(ContentControl));
            subPage.SetBinding(ContentControl.ContentProperty, new Binding("CurrentPage"));
            subPage.SetValue(ContentControl.ContentTemplateSelectorProperty, this);
            return new DataTemplate { VisualTree = subPage };
        }
    }
}
