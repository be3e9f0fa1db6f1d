/*
 * Declares path, file and directory operations in one interface. Each member is named as the
 * System.IO class followed by the method, such as PathGetTempPath or FileDelete. FileAppendText
 * returns an IStreamWriterWrapper, while FileReadAllLines and DirectoryEnumerateFileSystemEntries
 * return IEnumerable<string>.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public interface ISystemIoWrapper
    {
        string PathGetFileName(string path);
        string PathGetTempPath();
        string PathGetDirectoryName(string path);
        Stream FileOpenWrite(string path);
        void FileAppendAllText(string path, string contents);
        bool FileExists(string path);
        IStreamWriterWrapper FileAppendText(string path);
        void FileWriteAllText(string path, string contents);
        string FileReadAllText(string path);
        void FileDelete(string path);
        void FileMove(string sourceFileName, string destFileName);
        DateTime FileGetLastWriteTime(string path);
        void DirectoryCreateDirectory(string path);
        void DirectoryDeleteDirectory(string path);
        IEnumerable<string> DirectoryEnumerateFileSystemEntries(string path, string searchPattern);
        IEnumerable<string> FileReadAllLines(string pathToFile);
    }
}
