using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The outcome of a file dialog: how the user closed it, the file chosen and whether the UIP may use it.
    /// </summary>
    public class FileDialogResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileDialogResult"/> class.
        /// </summary>
        /// <param name="dialogState">How the user closed the dialog.</param>
        /// <param name="fileFullPath">The full path of the file chosen, or an empty string.</param>
        /// <param name="fileState">The result of checking the file chosen.</param>
        public FileDialogResult(FileDialogState dialogState, string fileFullPath, FileCheckState fileState)
        {
            this.DialogState = dialogState;
            // A null path is stored as empty, so the length check and the Path call below never
            // see null.
            this.FileFullPath = fileFullPath ?? string.Empty;
            this.FileState = fileState;

            // GetDirectoryName gives null for a root such as "C:\" and an empty string for a bare
            // file name; both end as an empty folder.
            string folder = this.FileFullPath.Length == 0 ? string.Empty : System.IO.Path.GetDirectoryName(this.FileFullPath);
            // The separator is added only when it is missing. For example, "C:\data\log.csv" gives
            // "C:\data\", ready for a file name to be appended.
            if (!string.IsNullOrEmpty(folder) && !folder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                folder += System.IO.Path.DirectorySeparatorChar;
            }

            this.FolderPath = folder ?? string.Empty;
        }

        /// <summary>
        /// Gets how the user closed the dialog.
        /// </summary>
        public FileDialogState DialogState { get; }

        /// <summary>
        /// Gets the full path of the file chosen.
        /// </summary>
        public string FileFullPath { get; }

        /// <summary>
        /// Gets the folder of the file chosen, ending with a directory separator.
        /// </summary>
        public string FolderPath { get; }

        /// <summary>
        /// Gets the result of checking the file chosen (for a file to save: whether it may be written).
        /// </summary>
        public FileCheckState FileState { get; }
    }
}
