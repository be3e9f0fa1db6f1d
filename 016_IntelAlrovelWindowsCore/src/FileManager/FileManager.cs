using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Intel.Alrovel.Windows.Core.Context;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.UiControls.Client.Connection;
using Intel.Alrovel.Windows.Core.Utils;
using Intel.Alrovel.Common.File;
using Intel.Alrovel.Common.File.CustomExceptions;
using Syroot.Windows.IO;

namespace Intel.Alrovel.Windows.Core.FileManager
{
    /// <summary>
    /// Tracks files created for plugins by handle id; each file is written as a ".part" file in
    /// the download folder and renamed on close.
    /// </summary>
    public class FileManager : IFileManager
    {
        private readonly ICoreRuntimeContext _runtimeContext;
        private readonly string _source = "File Manager";
        /// <summary>
        /// A plain dictionary with no locking, so adding and looking up handles is not guarded
        /// against concurrent callers.
        /// </summary>
        private readonly Dictionary<Guid, FileInfoModel> _dictionary;


        public FileManager(ICoreRuntimeContext runtimeContext)
        {
            _runtimeContext = runtimeContext;
            _dictionary = new Dictionary<Guid, FileInfoModel>();
        }

        /// <summary>
        /// This method closes the file at the given path.
        /// </summary>
        /// <param name="fileHandleId"></param>
        public FileResult CloseFile(Guid fileHandleId)
        {
            FileResult fileResult = new FileResult
            {
                FileHandleId = fileHandleId
            };
            try
            {
                if (AllowPluginsToCreateFiles())
                {
                    FileInfoModel infoModel = GetFileFromQueue(fileHandleId);
                    // Locks on the stream so a concurrent write cannot interleave with flushing
                    // and closing it.
                    lock (infoModel.FileStream)
                    {
                        infoModel.FileStream.Flush();
                        infoModel.FileStream.Close();
                        infoModel.FileStream = null;
                        // Only the trailing ".part" suffix is removed.
                        string targetFilePath = infoModel.FullPath.EndsWith(".part") ? infoModel.FullPath.Substring(0, infoModel.FullPath.Length - ".part".Length) : infoModel.FullPath;
                        File.Move(infoModel.FullPath, targetFilePath);
                        infoModel.FullPath = targetFilePath;
                    }
                    fileResult.Result = EnumFileResult.Successful;
                }
                else
                {
                    fileResult.Result = EnumFileResult.PermissionDenied;
                }
            }
            catch (Exception exception)
            {
                fileResult.Result = HandleException(fileHandleId, nameof(CloseFile), exception);
            }
            return fileResult;
        }


        /// <summary>
        /// This method locks a file and creates it
        /// </summary>
        /// <param name="fileName"></param>
        public FileResult CreateFile(string fileName)
        {
            Guid fileHandleId = Guid.NewGuid();
            FileResult result = new FileResult
            {
                FileHandleId = fileHandleId
            };

            try
            {
                if (AllowPluginsToCreateFiles())
                {
                    // Throws BlockExtensionException for a blocked extension, which
                    // HandleException maps to UnsupportedFileType.
                    IsValidExtension(fileName);

                    CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
                    Assembly assembly = typeof(RangerConnection).Assembly;
                    ResourceManager rm = new ResourceManager("Intel.Alrovel.UiControls.Lang.StringResources", assembly);
                    var messageDialogText = rm.GetString("U4_SDK_Save_File_Description", currentCulture);
                    var messageDialogCaption = rm.GetString("U4_SDK_Download_Complete", currentCulture);
                    // The dialog shows the configured DownloadFolder when set, which is also
                    // where GetFullPath writes; otherwise the Downloads known folder.
                    string path = KnownFolders.Downloads.Path;

                    KeyValuePair downloadsFolder = _runtimeContext.ConfigurationManager.GetCoreProperty("DownloadFolder");
                    if ((downloadsFolder != null))
                    {
                        if (!string.IsNullOrEmpty(downloadsFolder.Value))
                        {
                            path = downloadsFolder.Value;
                        }
                    }

                    // The resource text is a format string taking the file name as {0} and the
                    // folder as {1}.
                    if (!string.IsNullOrEmpty(messageDialogText))
                    {
                        messageDialogText = String.Format(messageDialogText, fileName, path);
                    }

                    // Blocks the calling thread until the user answers; any result other than Yes
                    // or No leaves Result at its default.
                    DialogResult resultSaveFileDialog = MessageBox.Show(messageDialogText, messageDialogCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (resultSaveFileDialog == DialogResult.Yes)
                    {
                        try
                        {
                            FileInfoModel infoModel = new FileInfoModel
                            {
                                Name = fileName,
                                FullPath = GetFullPath(fileName)
                            };
                            // FileMode.Create overwrites; GetFullPath picks a free name for the
                            // final file, but an existing ".part" file of that name is replaced.
                            infoModel.FileStream = new FileStream(infoModel.FullPath, FileMode.Create);
                            // The handle is registered only after the stream opened, so a failed
                            // open leaves no entry behind.
                            _dictionary.Add(fileHandleId, infoModel);
                            result.Result = EnumFileResult.Successful;
                        }
                        catch (Exception createFileException)
                        {
                            result.Result = HandleException(fileHandleId, nameof(CreateFile), createFileException);
                        }
                    }
                    else if (resultSaveFileDialog == DialogResult.No)
                    {
                        result.Result = EnumFileResult.Cancelled;
                    }
                }
                else
                {
                    result.Result = EnumFileResult.PermissionDenied;
                }
            }
            catch (Exception exception)
            {
                result.Result = HandleException(fileHandleId, nameof(CreateFile), exception);
            }
            return result;
        }


        /// <summary>
        /// Deletes a file
        /// </summary>
        /// <param name="fileHandleId"></param>
        /// <returns></returns>
        public FileResult DeleteFile(Guid fileHandleId)
        {
            FileResult fileResult = new FileResult
            {
                FileHandleId = fileHandleId
            };
            try
            {
                FileInfoModel fileInfoModel = GetFileFromQueue(fileHandleId);
                if (File.Exists(fileInfoModel.FullPath))
                {
                    File.Delete(fileInfoModel.FullPath);
                    // The entry is removed only when the file existed and was deleted.
                    RemoveFileFromQue(fileHandleId);
                    fileResult.Result = EnumFileResult.Successful;
                }
                else
                {
                    throw new FileDoesnotExistExcepcion("File Doesn't Exist on Path");
                }
                // Without an exception this repeats the success result set above.
                fileResult.Result = EnumFileResult.Successful;
            }
            catch (Exception exception)
            {
                fileResult.Result = HandleException(fileHandleId, nameof(DeleteFile), exception);
            }

            return fileResult;
        }

        /// <summary>
        /// Gets File Transfer Configuration
        /// </summary>
        /// <returns></returns>
        public ConfigurationFileResult GetFileTransferConfiguration()
        {
            ConfigurationFileResult returnResult = new ConfigurationFileResult
            {
                Result = EnumFileResult.Successful,
                Properties = new List<KeyValuePair>()
            };
            try
            {
                returnResult.Properties.Add(GetNameJsonFormat("allowPluginsToOpenDownloadFolder", CommonProcedures.GetClientCorePropertyInContext("AllowPluginsToOpenDownloadFolder", true)));
                returnResult.Properties.Add(GetNameJsonFormat("allowPluginsToCreateFiles", CommonProcedures.GetClientCorePropertyInContext("AllowPluginsToCreateFiles", true)));
                returnResult.Properties.Add(GetNameJsonFormat("blockedFileExtensions", CommonProcedures.GetClientCorePropertyInContext("BlockedFileExtensions", "")));
                // Unlike the other entries, maxFileSize is computed and added as a plain string
                // value.
                returnResult.Properties.Add(new KeyValuePair("maxFileSize", GetMaxFileSize().ToString()));
                return returnResult;
            }
            catch (Exception exception)
            {
                returnResult.Result = HandleException(Guid.Empty, nameof(GetFileTransferConfiguration), exception);
                return returnResult;
            }
        }

        private KeyValuePair GetNameJsonFormat(string jsonNameFormat, KeyValuePair property)
        {
            property.Key = jsonNameFormat;
            return property;
        }

        /// <summary>
        /// The smallest of free space, the file system's per-file limit and the configured
        /// MaxFileSize (default 2147483648, that is 2 GiB).
        /// </summary>
        public long GetMaxFileSize()
        {
            var driveName = Path.GetPathRoot(KnownFolders.Downloads.Path);
            List<long> sizesList = new List<long>();
            // Returns -1 when the drive is not found or not ready, which then becomes the minimum.
            sizesList.Add(GetTotalFreeSpaceInDisk(driveName));
            // Returns 0 for formats not listed, which also becomes the minimum.
            sizesList.Add(GetMaximumFileSizePerFile(driveName));
            sizesList.Add(CommonProcedures.GetValueFromClientCorePropertyInContext("MaxFileSize", 2147483648L));
            return sizesList.Min(c => c);
        }

        /// <summary>
        /// Open the folder with the file selected
        /// </summary>
        /// <param name="fileHandleId"></param>
        public FileResult OpenFolder(Guid fileHandleId)
        {
            FileResult result = new FileResult
            {
                FileHandleId = fileHandleId
            };
            try
            {
                if (AllowPluginsToOpenFolder())
                {
                    FileInfoModel queue = GetFileFromQueue(fileHandleId);
                    // The check passes for the file path because it names a file, not a directory;
                    // the exception is thrown only if the path is a directory.
                    if (!Directory.Exists(queue.FullPath))
                    {
                        // The path is quoted so spaces survive; "/select" opens Explorer with the
                        // file highlighted.
                        string argument = $"/e, /select, \"{queue.FullPath}\"";
                        ProcessStartInfo info = new ProcessStartInfo
                        {
                            FileName = "explorer",
                            Arguments = argument
                        };
                        Process.Start(info);
                    }
                    else
                    {
                        throw new FolderDoesntExist("Folder Doesn't Exist on Path");
                    }
                }
                else
                {
                    result.Result = EnumFileResult.PermissionDenied;
                }
            }
            catch (Exception exception)
            {
                result.Result = HandleException(fileHandleId, nameof(OpenFolder), exception);
            }
            return result;
        }

        /// <summary>
        /// Writes content in base 64 mode with an unicly given file path
        /// </summary>
        /// <param name="fileHandleId"></param>
        /// <param name="base64Chunk64"></param>
        public FileResult WriteToFile(Guid fileHandleId, string base64Chunk64)
        {
            FileResult result = new FileResult
            {
                FileHandleId = fileHandleId
            };

            try
            {
                FileInfoModel queue = GetFileFromQueue(fileHandleId);
                // An invalid base64 chunk throws FormatException, reported as Corrupted, and
                // nothing is written.
                byte[] content = Convert.FromBase64String(base64Chunk64);
                lock (queue.FileStream)
                {
                    queue.FileStream.Write(content, 0, content.Length);
                }
                result.Result = EnumFileResult.Successful;
            }
            catch (Exception exception)
            {
                result.Result = HandleException(fileHandleId, nameof(WriteToFile), exception);
            }
            return result;
        }

        /// <summary>
        ///Procedure that return if Allow plugins to open download folder
        /// </summary>
        private bool AllowPluginsToOpenFolder()
        {
            return CommonProcedures.GetValueFromClientCorePropertyInContext("AllowPluginsToOpenDownloadFolder", true);
        }

        /// <summary>
        /// Procedure that return if Allow plugins to create files
        /// </summary>
        private bool AllowPluginsToCreateFiles()
        {
            return CommonProcedures.GetValueFromClientCorePropertyInContext("AllowPluginsToCreateFiles", true);
        }

        /// <summary>
        /// Procedure that get an the FileInfoModel from cache dictionary by GUID Handler.
        /// </summary>
        /// <param name="fileHandleId"></param>
        private FileInfoModel GetFileFromQueue(Guid fileHandleId)
        {
            // A missing handle and a handle whose stream was closed both surface here or at the
            // lock; an unknown id throws and maps to InvalidFile.
            _dictionary.TryGetValue(fileHandleId, out FileInfoModel infoModel);
            if (infoModel == null)
            {
                throw new InvalidFileHandleIdExcepcion();
            }

            return infoModel;
        }

        /// <summary>
        ///Procedure that Remove the FileInfoModel from cache dictionary by GUID Handler.
        /// </summary>
        /// <param name="fileHandleId"></param>
        private void RemoveFileFromQue(Guid fileHandleId)
        {
            _dictionary.Remove(fileHandleId);
        }


        /// <summary>
        ///Procedure that Get Full Path By File Name
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string GetFullPath(string fileName)
        {
            string filesDirectory = KnownFolders.Downloads.Path;
            KeyValuePair downloadsFolder = _runtimeContext.ConfigurationManager.GetCoreProperty("DownloadFolder");
            if (downloadsFolder != null && !string.IsNullOrEmpty(downloadsFolder.Value))
            {
                filesDirectory = downloadsFolder.Value;
            }
            string suffix = ".part";
            // GetFileName strips any directories from the plugin-supplied name, so the file always
            // lands directly in the download folder.
            string totalPath = Path.Combine(filesDirectory, Path.GetFileName(fileName));
            if (File.Exists(totalPath))
            {
                string extension = Path.GetExtension(totalPath);
                string partialFileName = Path.GetFileNameWithoutExtension(totalPath);
                int counter = 1;
                // For "a.txt" existing, tries "a(1).txt", "a(2).txt" and so on until a free name
                // is found; ".part" is appended afterwards.
                while (File.Exists(totalPath))
                {
                    totalPath = Path.Combine(filesDirectory, string.Format("{0}({1}){2}", partialFileName, counter++, extension));
                }
            }

            return totalPath + suffix;
        }

        /// <summary>
        ///Procedure that splits the blocked extensions setting into a string[] with all the extensions
        /// </summary>
        /// <returns></returns>
        private string[] GetBlockExtensions()
        {
            var extensions = CommonProcedures.GetValueFromClientCorePropertyInContext("BlockedFileExtensions", "");
            // Entries are not trimmed, so "exe, .bat" yields " .bat" which never matches; each
            // entry must include the leading dot.
            return extensions?.Split(',');
        }

        /// <summary>
        /// Procedure that Validates if incoming file extension is a valid extension.
        /// </summary>
        /// <param name="fileName"></param>
        private void IsValidExtension(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            var blockExtensions = GetBlockExtensions();
            // Matching is case-insensitive against Path.GetExtension, e.g. ".exe" blocks
            // "a.exe" and "a.EXE".
            if (blockExtensions == null || blockExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
            {
                throw new BlockExtensionException("Invalid Extension");
            }
        }

        /// <summary>
        /// Procedure that catch the exceptions.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="method"></param>
        /// <param name="exception"></param>
        private EnumFileResult HandleException(Guid identifier, string method, Exception exception)
        {
            method = $"Exception during file manager proccess at {method} for file {identifier}";
            // Known failures map to a result code without logging; only unmatched exceptions reach
            // the log below.
            if (exception is BlockExtensionException)
            {
                return EnumFileResult.UnsupportedFileType;
            }
            if (exception is InvalidFileHandleIdExcepcion)
            {
                return EnumFileResult.InvalidFile;
            }
            if (exception is FormatException)
            {
                return EnumFileResult.Corrupted;
            }
            if (exception is UnauthorizedAccessException)
            {
                return EnumFileResult.PermissionDenied;
            }
            if (exception is FileNotFoundException)
            {
                return EnumFileResult.FileNotFoundOnPath;
            }
            if (exception is IOException)
            {
                // The low 16 bits of the HResult hold the Win32 error: 39 is
                // ERROR_HANDLE_DISK_FULL and 112 is ERROR_DISK_FULL.
                if ((exception.HResult & 0xFFFF) == 39 || (exception.HResult & 0xFFFF) == 112)
                {
                    return EnumFileResult.NODiskSpace;
                }
            }

            _runtimeContext?.LogManager.LogException(_source, method, exception);
            return EnumFileResult.UnknownError;
        }

        /// <summary>
        /// Returns Total Free Space in Specific Drive in Bytes.
        /// </summary>
        /// <param name="driveName"></param>
        /// <returns></returns>
        private long GetTotalFreeSpaceInDisk(string driveName)
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                // Drive names end with a separator, e.g. "C:\", matching what Path.GetPathRoot
                // returns for a local path.
                if (drive.IsReady && drive.Name == driveName)
                {
                    return drive.TotalFreeSpace;
                }
            }
            return -1;
        }

        /// <summary>
        /// Function that returns the max file size per file in a drive.
        /// </summary>
        /// <param name="driveName"></param>
        private long GetMaximumFileSizePerFile(string driveName)
        {
            var drive = new DriveInfo(driveName);
            switch (drive.DriveFormat)
            {
                case "FAT16":
                    // 4294967296 bytes is 4 GiB.
                    return 4294967296;
                case "FAT32":
                    return 4294967296;
                case "NTFS":
                    // 10737418240 bytes is 10 GiB.
                    return 10737418240;
            }

            return 0;
        }
    }
}
