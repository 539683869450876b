namespace RemoteDesktopManager.GoogleDrive
{
    #region Enums

    /// <summary>
    /// Type of operations
    /// </summary>
    public enum GoogleDriveActionType
    {
        /// <summary>
        /// Do a file transfer, upload or download
        /// </summary>
        Transfer,

        /// <summary>
        /// List all files in a directory
        /// </summary>
        List,

        /// <summary>
        /// Delete a file
        /// </summary>
        Delete,

        /// <summary>
        /// Move a file (Rename with path modification
        /// </summary>
        Move,

        /// <summary>
        /// Create a new directory
        /// </summary>
        NewDir,

        /// <summary>
        /// Rename a file
        /// </summary>
        Rename,

        /// <summary>
        /// Copy a file server side
        /// </summary>
        Copy,
    }

    /// <summary>
    /// Type of file operation
    /// </summary>
    public enum GoogleDriveFileOperation
    {
        /// <summary>
        /// Move a file
        /// </summary>
        Move,

        /// <summary>
        /// Copy a file
        /// </summary>
        Copy,
    }

    /// <summary>
    /// Result of operation
    /// </summary>
    public enum GoogleDriveResultType
    {
        /// <summary>
        /// Successful operation
        /// </summary>
        Success,

        /// <summary>
        /// Error during the operation
        /// </summary>
        Error,
    }

    /// <summary>
    /// Type of transfer
    /// </summary>
    public enum GoogleDriveTransferType
    {
        /// <summary>
        /// Download a file from gDrive
        /// </summary>
        Download,

        /// <summary>
        /// Upload a file to gDrive
        /// </summary>
        Upload,
    }

    #endregion

}
