using System;
using System.Windows;
using System.Windows.Controls;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// Shows a page (the content of a content control) in its view, found by <see cref="PageViews.FindViewType"/>;
    /// the view's DataContext is the page. A page without a view shows nothing.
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
        /// <returns>The template of the page's view; an empty one for a page without a view.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
            {
                return null;
            }

            PageBase page = item as PageBase;
            Type viewType = PageViews.FindViewType(item.GetType(), page?.UipTools?.DeviceAssembly);
            return new DataTemplate { VisualTree = new FrameworkElementFactory(viewType ?? typeof(Grid)) };
        }
    }
}
