using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The file access of the UIP with the parts that need the user interface: the file dialogs, and the
    /// data folder the UIP keeps its settings and device files under.
    /// </summary>
    public interface IUiFileAccessService : IFileAccessService
    {
        /// <summary>
        /// Gets the data folder of the UIP (settings, device data), ending with a directory separator.
        /// </summary>
        string RootDataFolderPath { get; }

        /// <summary>
        /// Sets the data folder of the UIP.
        /// </summary>
        /// <param name="rootDataFolderPath">The data folder.</param>
        void Init(string rootDataFolderPath);

        /// <summary>
        /// Lets the user choose a file to save, and checks that it may be written.
        /// </summary>
        /// <param name="initialFolder">The folder the dialog opens in.</param>
        /// <param name="filter">The filter of the dialog ("Description | *.ext").</param>
        /// <param name="defaultExtension">The extension added to a file name without one.</param>
        /// <param name="title">The title of the dialog, or null for the standard one.</param>
        /// <param name="fileName">The file name proposed.</param>
        /// <returns>The outcome of the dialog.</returns>
        FileDialogResult OpenFileSaveDialog(string initialFolder, string filter, string defaultExtension, string title, string fileName);

        /// <summary>
        /// Lets the user choose an existing file to open.
        /// </summary>
        /// <param name="initialFolder">The folder the dialog opens in.</param>
        /// <param name="filter">The filter of the dialog ("Description|*.ext").</param>
        /// <param name="defaultExtension">The extension (or mask) of the files to open.</param>
        /// <returns>The outcome of the dialog.</returns>
        FileDialogResult OpenFileOpenDialog(string initialFolder, string filter, string defaultExtension);
    }
}
