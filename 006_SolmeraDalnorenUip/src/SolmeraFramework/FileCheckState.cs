namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The result of checking or using a file or folder.
    /// </summary>
    public enum FileCheckState
    {
        Ok,
        NoAccess,
        PathTooLong,
        InvalidPath,
        FolderNotFound,
        FileNotFound
    }
}
