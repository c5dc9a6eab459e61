namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// A space between menu entries.
    /// </summary>
    public class SeparatorMenuEntry : MenuEntryBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SeparatorMenuEntry"/> class.
        /// </summary>
        /// <param name="height">The height of the space.</param>
        /// <param name="isOptional">'True' if the space is shown only while the optional items are shown.</param>
        public SeparatorMenuEntry(double height, bool isOptional)
            : base(string.Empty, string.Empty, string.Empty, isOptional)
        {
            // A separator has no text, so the base gets empty strings; it carries only its height
            // and whether it is optional.
            this.Height = height;
        }

        /// <summary>
        /// Gets the height of the space.
        /// </summary>
        public double Height { get; }
    }
}
