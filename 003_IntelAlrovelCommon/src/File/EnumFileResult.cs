namespace Intel.Alrovel.Common.File
{
    /// <summary>
    /// defines the success or failure code type. 
    /// </summary>
    public enum EnumFileResult
    {
        /// <summary>
        /// Success
        /// </summary>
        Success,
        /// <summary>
        /// Invalid FileHandleId
        /// </summary>
        InvalidFileHandleId,
        /// <summary>
        /// Invalid base64String
        /// </summary>
        InvalidBase64String,
        /// <summary>
        /// Returned when the caller has no right to the file operation.
        /// </summary>
        Unauthorized,
        /// <summary>
        /// Hard disk is out of space, can not complete the transfer. 
        /// </summary>
        OutOfDiskSpace,
        /// <summary>
        /// Something not expected happened and internal error has occurred
        /// </summary>
        InternalError,
        /// <summary>
        /// This file was transferred but the file extension is blocked/not allowed on this machine, so user will not be able to open the file.
        /// </summary>
        BlockedFileExtension,
        /// <summary>
        /// Folder Does not Exist
        /// </summary>
        FolderDoesNotExist,
        /// <summary>
        /// File Does not Exist
        /// </summary>
        FileDoesNotExist,
        /// <summary>
        /// Exceeded Max File Size
        /// </summary>
        ExceededMaxFileSize,
        /// <summary>
        /// NOT IMPLEMENTED
        /// </summary>
        NotImplemented = 255
    }
}
