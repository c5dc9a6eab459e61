namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The root page of a UIP: holds the page currently shown and the status bar.
    /// </summary>
    public interface IRootPage : IPage
    {
        /// <summary>
        /// Gets or sets the page currently shown.
        /// </summary>
        IPage CurrentPage { get; set; }

        /// <summary>
        /// Gets or sets the status bar page shown below the current page.
        /// </summary>
        PageBase StatusBar { get; set; }
    }
}
