/*
 * Passes file, path and directory operations from System.IO through overridable members, so file
 * system access goes through one ISystemIoWrapper object. Each member makes one static call to
 * File, Path or Directory, except FileAppendText, which wraps the StreamWriter it opens.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class SystemIoWrapper : ISystemIoWrapper
    {
        public virtual string PathGetFileName(string path) => Path.GetFileName(path);

        public virtual string PathGetTempPath() => Path.GetTempPath();

        public virtual string PathGetDirectoryName(string path) => Path.GetDirectoryName(path);

        public virtual bool FileExists(string path) => File.Exists(path);

        /// <summary>
        /// File.OpenWrite doesn't truncate an existing file, so writing fewer bytes than it holds
        /// leaves the old bytes at the end.
        /// </summary>
        public virtual Stream FileOpenWrite(string path) => File.OpenWrite(path);

        public virtual void FileWriteAllText(string path, string contents) => File.WriteAllText(path, contents);

        public virtual string FileReadAllText(string path) => File.ReadAllText(path);

        public virtual void FileDelete(string path) => File.Delete(path);

        /// <summary>
        /// File.Move throws if the destination already exists.
        /// </summary>
        public virtual void FileMove(string sourceFileName, string destFileName) => File.Move(sourceFileName, destFileName);

        public virtual IStreamWriterWrapper FileAppendText(string path) => new StreamWriterWrapper(File.AppendText(path));

        public virtual void FileAppendAllText(string path, string contents) => File.AppendAllText(path, contents);

        /// <summary>
        /// Reads the whole file at once; the array is exposed only as a sequence.
        /// </summary>
        public virtual IEnumerable<string> FileReadAllLines(string pathToFile) => File.ReadAllLines(pathToFile);

        public virtual DateTime FileGetLastWriteTime(string path) => File.GetLastWriteTime(path);

        public virtual void DirectoryCreateDirectory(string path) => Directory.CreateDirectory(path);

        /// <summary>
        /// Recursive deletion also removes all files and subdirectories beneath the path.
        /// </summary>
        public virtual void DirectoryDeleteDirectory(string path) => Directory.Delete(path, recursive: true);

        /// <summary>
        /// Entries are produced as the caller enumerates, matching both files and directories
        /// against a pattern such as *.log.
        /// </summary>
        public virtual IEnumerable<string> DirectoryEnumerateFileSystemEntries(string path, string searchPattern) =>
            Directory.EnumerateFileSystemEntries(path, searchPattern);
    }
}
