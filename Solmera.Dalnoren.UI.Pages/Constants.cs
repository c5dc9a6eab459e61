namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Constants of the pages assembly.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Constants of the navigation paths.
        /// </summary>
        public static class Navigation
        {
            /// <summary>
            /// Separates the name of a page in a navigation path from what follows it for the page itself
            /// (a sub page, a variable, a file path).
            /// </summary>
            public const string PostPathSeparator = "\\";
        }
    }
}
