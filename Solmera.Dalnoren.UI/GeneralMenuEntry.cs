namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A menu entry that opens a page.
    /// </summary>
    public class GeneralMenuEntry : MenuEntryBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralMenuEntry"/> class.
        /// </summary>
        /// <param name="name">The name of the entry.</param>
        /// <param name="labelReference">The resource key of the entry's text.</param>
        /// <param name="path">The navigation path the entry opens.</param>
        /// <param name="isOptional">'True' if the entry is shown only while the optional items are shown.</param>
        public GeneralMenuEntry(string name, string labelReference, string path, bool isOptional = false)
            : base(name, labelReference, path, isOptional)
        {
        }
    }
}
