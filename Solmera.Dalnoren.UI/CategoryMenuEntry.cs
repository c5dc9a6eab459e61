namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A menu entry that heads a group of entries (Overview, Configure, Service Tools); its name may lead a path.
    /// </summary>
    public class CategoryMenuEntry : MenuEntryBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryMenuEntry"/> class.
        /// </summary>
        /// <param name="name">The name of the category (the first element of its pages' paths).</param>
        /// <param name="labelReference">The resource key of the entry's text.</param>
        /// <param name="path">The navigation path the entry opens (its first page).</param>
        /// <param name="isOptional">'True' if the entry is shown only while the optional items are shown.</param>
        /// <param name="image">The image (resource) of the entry, or null.</param>
        public CategoryMenuEntry(string name, string labelReference, string path, bool isOptional = false, string image = null)
            : base(name, labelReference, path, isOptional)
        {
            this.Image = image;
        }

        /// <summary>
        /// Gets the image of the entry.
        /// </summary>
        public string Image { get; }
    }
}
