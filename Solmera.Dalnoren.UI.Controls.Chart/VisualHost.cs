using System;
using System.Windows;
using System.Windows.Media;

namespace Solmera.Dalnoren.UI.Controls.Chart
{
    /// <summary>
    /// Элемент, который размещает в дереве элементов один визуальный объект (например, <see cref="DrawingVisual"/> с готовым рисунком).
    /// </summary>
    public class VisualHost : FrameworkElement
    {
        private readonly Visual visual;

        /// <summary>
        /// Создает элемент с указанным визуальным объектом.
        /// </summary>
        /// <param name="visual">Размещаемый визуальный объект.</param>
        public VisualHost(Visual visual)
        {
            this.visual = visual;
            if (this.visual != null)
            {
                // Without this the visual has no parent here and is not rendered.
                this.AddVisualChild(this.visual);
            }
        }

        protected override int VisualChildrenCount => this.visual == null ? 0 : 1;

        /// <summary>
        /// The count and this method must agree: the tree only asks for indexes below
        /// VisualChildrenCount, so with no visual every index is out of range.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (this.visual == null || index != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            return this.visual;
        }
    }
}
