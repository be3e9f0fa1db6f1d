/*
 * File transfer contract: a file is named at creation, then addressed by a Guid handle for every
 * later call.
 */
using System;

namespace Intel.Alrovel.Common.File
{
    public interface IFileManager
    {
        FileResult CreateFile(string fileName);
        FileResult WriteToFile(Guid fileHandleId, string base64Chunk64);
        FileResult CloseFile(Guid fileHandleId);
        FileResult OpenFolder(Guid fileHandleId);
        FileResult DeleteFile(Guid fileHandleId);
        ConfigurationFileResult GetFileTransferConfiguration();
        long GetMaxFileSize();
    }
}
