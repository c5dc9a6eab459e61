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
        /// Gets the folder of the device data (the history databases of the devices), ending with a directory separator.
        /// </summary>
        string DeviceDataFolderPath { get; }

        /// <summary>
        /// Checks that the path exists and may be written.
        /// </summary>
        /// <param name="path">The file or folder path.</param>
        /// <param name="isFolder">'True' if the path names a folder, 'False' for a file.</param>
        FileCheckState CheckPathForAccessByACL(string path, bool isFolder);

        /// <summary>
        /// Checks that the path may be written: a folder must exist and take a new file, a file must be writable if it
        /// exists, else its folder must be (a new file to save is <see cref="FileCheckState.Ok"/>).
        /// </summary>
        /// <param name="path">The file or folder path.</param>
        /// <param name="isFolder">'True' if the path names a folder, 'False' for a file.</param>
        /// <param name="createIfMissing">'True' to create a missing folder first (a missing file is never created).</param>
        FileCheckState CheckPathForAccess(string path, bool isFolder, bool createIfMissing);

        /// <summary>
        /// Creates the folder if it does not exist, then checks it.
        /// </summary>
        /// <param name="path">The folder path.</param>
        /// <param name="checkWriteAccess">'True' to check that the folder may be written, 'False' only that it exists.</param>
        FileCheckState CreateAndCheckDirectory(string path, bool checkWriteAccess);
    }
}
