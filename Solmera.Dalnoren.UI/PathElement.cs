namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// One element of a navigation path: a page and the label its breadcrumb shows.
    /// </summary>
    public class PathElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PathElement"/> class for a page.
        /// </summary>
        /// <param name="page">The page of the element.</param>
        /// <param name="labelReference">The resource key of the breadcrumb label.</param>
        /// <param name="isBackAvailable">'True' if the user may navigate back from the page.</param>
        public PathElement(IPage page, string labelReference, bool isBackAvailable)
        {
            // Null when the label-only constructor is used; code that reads Page must allow for
            // that.
            this.Page = page;
            // The label is built once from the key, so the key cannot change later. Translation
            // happens on this same object, which is how RootPageBase.Translate re-translates the
            // breadcrumbs.
            this.Label = new LocalizedString(labelReference);
            this.IsBackAvailable = isBackAvailable;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PathElement"/> class that only labels a breadcrumb.
        /// </summary>
        /// <param name="labelReference">The resource key of the breadcrumb label.</param>
        /// <param name="isBackAvailable">'True' if the user may navigate back.</param>
        public PathElement(string labelReference, bool isBackAvailable)
            : this(null, labelReference, isBackAvailable)
        {
        }

        /// <summary>
        /// Gets the page of the element (null for a label only element).
        /// </summary>
        public IPage Page { get; }

        /// <summary>
        /// Gets the breadcrumb label.
        /// </summary>
        public LocalizedString Label { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the user may navigate back from the page.
        /// </summary>
        public bool IsBackAvailable { get; set; }

        /// <summary>
        /// Gets or sets the path that showed the element.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the position of the element in the breadcrumbs.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is the last (current) element of the breadcrumbs.
        /// </summary>
        public bool IsLast { get; set; }

        /// <summary>
        /// Returns the label text.
        /// </summary>
        public override string ToString()
        {
            // A control that shows the element without a template displays the label text, not the
            // type name.
            return this.Label.Value;
        }
    }
}
