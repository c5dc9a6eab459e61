namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// The result of checking or using a file or folder.
    /// </summary>
    public enum FileCheckState
    {
        /// <summary>
        /// Ok to FileNotFound take the values 0 to 5. Every alias compares equal to its target. A
        /// switch may list only one name per value, and ToString may return any alias name.
        /// </summary>
        Ok,
        /// <summary>
        /// NoAccess is about the folder; the file itself not being writable is FileNoAccess (6).
        /// </summary>
        NoAccess,
        PathTooLong,
        InvalidPath,
        FolderNotFound,
        /// <summary>
        /// The last member, Unavailable, equals FileNotFound (5). A new member appended without an
        /// explicit value would therefore get 6 and collide with FileNoAccess.
        /// </summary>
        FileNotFound,

        /// <summary>
        /// The file exists but may not be written (it is read-only, or the user lacks the rights).
        /// </summary>
        FileNoAccess = 6,

        /// <summary>
        /// The file is in use by another program and may not be written now.
        /// </summary>
        Locked = 7,

        /// <summary>
        /// The path exists and may be written (same as <see cref="Ok"/>).
        /// </summary>
        OK = Ok,

        /// <summary>
        /// The path exists and may be written (same as <see cref="Ok"/>).
        /// </summary>
        Accessible = Ok,

        /// <summary>
        /// The path exists and may be written (same as <see cref="Ok"/>).
        /// </summary>
        Exists = Ok,

        /// <summary>
        /// The folder may not be written (same as <see cref="NoAccess"/>).
        /// </summary>
        PathNoAccess = NoAccess,

        /// <summary>
        /// The folder may not be written (same as <see cref="NoAccess"/>).
        /// </summary>
        AccessViolation = NoAccess,

        /// <summary>
        /// The folder may not be written (same as <see cref="NoAccess"/>).
        /// </summary>
        NoAccessRights = NoAccess,

        /// <summary>
        /// The file is read-only (same as <see cref="FileNoAccess"/>).
        /// </summary>
        Readonly = FileNoAccess,

        /// <summary>
        /// Same as <see cref="FolderNotFound"/>.
        /// </summary>
        PathNotFound = FolderNotFound,

        /// <summary>
        /// Same as <see cref="PathTooLong"/>.
        /// </summary>
        TooLongPath = PathTooLong,

        // Names used by the GARTAREX pages.

        /// <summary>
        /// Same as <see cref="FileNotFound"/>.
        /// </summary>
        NotFound = FileNotFound,

        /// <summary>
        /// The file cannot be written: same as <see cref="FileNoAccess"/>.
        /// </summary>
        LackPermissions = FileNoAccess,

        /// <summary>
        /// Same as <see cref="PathTooLong"/>.
        /// </summary>
        TooManyCharacters = PathTooLong,

        /// <summary>
        /// No file name given: same as <see cref="InvalidPath"/>.
        /// </summary>
        TargetFileNameEmpty = InvalidPath,

        // Names used by the FENVANOR HART UIP.

        /// <summary>
        /// The folder checked does not exist (same as <see cref="FolderNotFound"/>).
        /// </summary>
        NotExist = FolderNotFound,

        /// <summary>
        /// The folder may not be written (same as <see cref="NoAccess"/>).
        /// </summary>
        AccessDenied = NoAccess,

        // Names used by the GARTAREX Fieldbus UIP.

        /// <summary>
        /// The path exists and may be written (same as <see cref="Ok"/>).
        /// </summary>
        Avaliable = Ok,

        /// <summary>
        /// The path does not exist yet; its folder may be written, so it may be created (same as <see cref="FileNotFound"/>).
        /// </summary>
        AvaliableForCreate = FileNotFound,

        /// <summary>
        /// Same as <see cref="Ok"/>.
        /// </summary>
        Success = Ok,

        /// <summary>
        /// Same as <see cref="FileNotFound"/>.
        /// </summary>
        FileDoesNotExist = FileNotFound,

        /// <summary>
        /// The file or folder may be read but not written (same as <see cref="FileNoAccess"/>).
        /// </summary>
        FileReadOnly = FileNoAccess,

        // Names used by the GARTAREX HART UIP.

        /// <summary>
        /// The file or its folder was not found (same as <see cref="FileNotFound"/>).
        /// </summary>
        ItemNotFound = FileNotFound,
        /// <summary>
        /// The file is used by another program (same as <see cref="Locked"/>).
        /// </summary>
        FileBusy = Locked,
        /// <summary>
        /// Same as <see cref="PathTooLong"/>.
        /// </summary>
        TooLong = PathTooLong,
        /// <summary>
        /// The path may be written (same as <see cref="Ok"/>).
        /// </summary>
        Writable = Ok,
        /// <summary>
        /// The path may be read and written (same as <see cref="Ok"/>).
        /// </summary>
        ReadWriteAllowed = Ok,
        /// <summary>
        /// The path may be read but not written (same as <see cref="FileNoAccess"/>).
        /// </summary>
        ReadOnlyAccessAllowed = FileNoAccess,
        /// <summary>
        /// The data file or folder may be read and written (same as <see cref="Ok"/>).
        /// </summary>
        ReadWriteData = Ok,
        /// <summary>
        /// The data file or folder may be read but not written (same as <see cref="FileNoAccess"/>).
        /// </summary>
        ReadOnlyData = FileNoAccess,
        /// <summary>
        /// The file does not exist yet (same as <see cref="FileNotFound"/>).
        /// </summary>
        Unavailable = FileNotFound
    }
}
