namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Checks files and folders the UIP reads and writes.
    /// </summary>
    public interface IFileAccessService
    {
        /// <summary>
        /// Gets the folder of the external device files.
        /// </summary>
        string DeviceFolderPath { get; }

        /// <summary>
        /// Checks that the path exists and may be written.
        /// </summary>
        /// <param name="path">The file or folder path.</param>
        /// <param name="isFolder">'True' if the path names a folder, 'False' for a file.</param>
        FileCheckState CheckPathForAccessByACL(string path, bool isFolder);
    }
}
