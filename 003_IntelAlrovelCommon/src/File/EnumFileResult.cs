namespace Intel.Alrovel.Common.File
{
    /// <summary>
    /// defines the success or failure code type. 
    /// </summary>
    public enum EnumFileResult
    {
        // Each alias is placed so that ToString still gives its member's own name.
        Successful = Success,
        /// <summary>
        /// Success
        /// </summary>
        Success = 0,
        /// <summary>
        /// Invalid FileHandleId
        /// </summary>
        InvalidFileHandleId,
        InvalidFile = InvalidFileHandleId,
        /// <summary>
        /// Invalid base64String
        /// </summary>
        InvalidBase64String,
        Corrupted = InvalidBase64String,
        /// <summary>
        /// Returned when the caller has no right to the file operation.
        /// </summary>
        Unauthorized,
        PermissionDenied = Unauthorized,
        NODiskSpace = OutOfDiskSpace,
        /// <summary>
        /// Hard disk is out of space, can not complete the transfer. 
        /// </summary>
        OutOfDiskSpace = 4,
        UnknownError = InternalError,
        /// <summary>
        /// Something not expected happened and internal error has occurred
        /// </summary>
        InternalError = 5,
        /// <summary>
        /// This file was transferred but the file extension is blocked/not allowed on this machine, so user will not be able to open the file.
        /// </summary>
        BlockedFileExtension,
        UnsupportedFileType = BlockedFileExtension,
        /// <summary>
        /// Folder Does not Exist
        /// </summary>
        FolderDoesNotExist,
        /// <summary>
        /// File Does not Exist
        /// </summary>
        FileDoesNotExist,
        FileNotFoundOnPath = FileDoesNotExist,
        /// <summary>
        /// Exceeded Max File Size
        /// </summary>
        ExceededMaxFileSize,
        /// <summary>
        /// The user declined to save the file.
        /// </summary>
        Cancelled,
        /// <summary>
        /// NOT IMPLEMENTED
        /// </summary>
        NotImplemented = 255
    }
}
