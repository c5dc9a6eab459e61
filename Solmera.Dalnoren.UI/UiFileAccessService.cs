using System;
using System.IO;
using Microsoft.Win32;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The file access of a UIP: its folders, the check whether a file or folder can be written, and the
    /// open and save dialogs.
    /// </summary>
    public class UiFileAccessService : IUiFileAccessService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UiFileAccessService"/> class.
        /// </summary>
        /// <param name="rootDataFolderPath">The folder of the UIP's data (settings, history databases).</param>
        /// <param name="deviceFolderPath">The folder of the device's files (reports, backups).</param>
        public UiFileAccessService(string rootDataFolderPath, string deviceFolderPath)
        {
            this.Init(rootDataFolderPath);
            this.DeviceFolderPath = deviceFolderPath;
        }

        /// <summary>
        /// Gets the folder of the device's files.
        /// </summary>
        public string DeviceFolderPath { get; }

        /// <summary>
        /// Gets the folder of the UIP's data, ending with a directory separator.
        /// </summary>
        public string RootDataFolderPath { get; private set; }

        /// <summary>
        /// Gets the folder of the device data (the history databases of the devices): the folder of the UIP's data.
        /// </summary>
        public string DeviceDataFolderPath
        {
            get { return this.RootDataFolderPath; }
        }

        /// <summary>
        /// Sets the folder of the UIP's data.
        /// </summary>
        /// <param name="rootDataFolderPath">The folder.</param>
        public void Init(string rootDataFolderPath)
        {
            string folder = rootDataFolderPath ?? string.Empty;
            if (folder.Length > 0 && !folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folder += Path.DirectorySeparatorChar;
            }

            this.RootDataFolderPath = folder;
        }

        /// <summary>
        /// Checks whether a folder or file can be written: a folder must exist and take a new file, a file must be
        /// writable if it exists, else its folder must be.
        /// </summary>
        /// <param name="path">The folder or file.</param>
        /// <param name="isFolder">True if <paramref name="path"/> is a folder.</param>
        /// <returns>The result of the check.</returns>
        public FileCheckState CheckPathForAccessByACL(string path, bool isFolder)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                {
                    return FileCheckState.InvalidPath;
                }

                string fullPath = Path.GetFullPath(path);
                if (isFolder)
                {
                    if (!Directory.Exists(fullPath))
                    {
                        return FileCheckState.FolderNotFound;
                    }

                    string probe = Path.Combine(fullPath, Guid.NewGuid().ToString("N") + ".tmp");
                    File.WriteAllBytes(probe, new byte[0]);
                    File.Delete(probe);
                    return FileCheckState.Ok;
                }

                if (!File.Exists(fullPath))
                {
                    return this.CheckPathForAccessByACL(Path.GetDirectoryName(fullPath), true);
                }

                if ((File.GetAttributes(fullPath) & FileAttributes.ReadOnly) != 0)
                {
                    return FileCheckState.FileNoAccess;
                }

                using (new FileStream(fullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }

                return FileCheckState.Ok;
            }
            catch (PathTooLongException)
            {
                return FileCheckState.PathTooLong;
            }
            catch (UnauthorizedAccessException)
            {
                return isFolder ? FileCheckState.NoAccess : FileCheckState.FileNoAccess;
            }
            catch (ArgumentException)
            {
                return FileCheckState.InvalidPath;
            }
            catch (NotSupportedException)
            {
                return FileCheckState.InvalidPath;
            }
            catch (IOException)
            {
                return FileCheckState.Locked;
            }
        }

        /// <summary>
        /// Checks whether a folder or file can be written (as <see cref="CheckPathForAccessByACL"/>), creating a
        /// missing folder first if asked to.
        /// </summary>
        /// <param name="path">The folder or file.</param>
        /// <param name="isFolder">True if <paramref name="path"/> is a folder.</param>
        /// <param name="createIfMissing">True to create a missing folder (a missing file is never created).</param>
        /// <returns>The result of the check.</returns>
        public FileCheckState CheckPathForAccess(string path, bool isFolder, bool createIfMissing)
        {
            return isFolder && createIfMissing
                ? this.CreateAndCheckDirectory(path, true)
                : this.CheckPathForAccessByACL(path, isFolder);
        }

        /// <summary>
        /// Creates the folder if it does not exist, then checks it.
        /// </summary>
        /// <param name="path">The folder.</param>
        /// <param name="checkWriteAccess">True to check that the folder can be written, false only that it exists.</param>
        /// <returns>The result of the check.</returns>
        public FileCheckState CreateAndCheckDirectory(string path, bool checkWriteAccess)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                {
                    return FileCheckState.InvalidPath;
                }

                Directory.CreateDirectory(path);
            }
            catch (PathTooLongException)
            {
                return FileCheckState.PathTooLong;
            }
            catch (UnauthorizedAccessException)
            {
                return FileCheckState.NoAccess;
            }
            catch (ArgumentException)
            {
                return FileCheckState.InvalidPath;
            }
            catch (NotSupportedException)
            {
                return FileCheckState.InvalidPath;
            }
            catch (IOException)
            {
                return FileCheckState.NoAccess;
            }

            if (checkWriteAccess)
            {
                return this.CheckPathForAccessByACL(path, true);
            }

            return Directory.Exists(path) ? FileCheckState.Ok : FileCheckState.FolderNotFound;
        }

        /// <summary>
        /// Shows the save dialog.
        /// </summary>
        /// <param name="initialFolder">The folder shown first.</param>
        /// <param name="filter">The file type filter.</param>
        /// <param name="defaultExtension">The extension added to a name without one.</param>
        /// <param name="title">The dialog title.</param>
        /// <param name="fileName">The file name proposed.</param>
        /// <returns>The file chosen and whether it can be written.</returns>
        public FileDialogResult OpenFileSaveDialog(string initialFolder, string filter, string defaultExtension, string title, string fileName)
        {
            var dialog = new SaveFileDialog
            {
                InitialDirectory = initialFolder,
                Filter = filter,
                DefaultExt = defaultExtension,
                Title = title,
                FileName = fileName
            };

            return this.ShowDialog(dialog, path => this.CheckPathForAccessByACL(path, false));
        }

        /// <summary>
        /// Shows the open dialog.
        /// </summary>
        /// <param name="initialFolder">The folder shown first.</param>
        /// <param name="filter">The file type filter.</param>
        /// <param name="defaultExtension">The extension added to a name without one.</param>
        /// <returns>The file chosen and whether it can be accessed.</returns>
        public FileDialogResult OpenFileOpenDialog(string initialFolder, string filter, string defaultExtension)
        {
            var dialog = new OpenFileDialog
            {
                InitialDirectory = initialFolder,
                Filter = filter,
                DefaultExt = defaultExtension,
                CheckFileExists = true
            };

            return this.ShowDialog(dialog, this.CheckFileForReading);
        }

        private FileDialogResult ShowDialog(FileDialog dialog, Func<string, FileCheckState> checkFile)
        {
            if (dialog.ShowDialog() != true)
            {
                return new FileDialogResult(FileDialogState.Canceled, string.Empty, FileCheckState.Ok);
            }

            return new FileDialogResult(FileDialogState.Ok, dialog.FileName, checkFile(dialog.FileName));
        }

        /// <summary>
        /// Checks whether a file to open can be read: a read-only file can, one that the user may not read or that
        /// another program holds without sharing cannot.
        /// </summary>
        /// <param name="path">The file.</param>
        /// <returns>The result of the check.</returns>
        private FileCheckState CheckFileForReading(string path)
        {
            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                }

                return FileCheckState.Ok;
            }
            catch (UnauthorizedAccessException)
            {
                return FileCheckState.FileNoAccess;
            }
            catch (IOException)
            {
                return FileCheckState.Locked;
            }
        }
    }
}
