using System;
using System.IO;
using System.Threading;

namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// File operations that create the target folder and never throw: a file that stays locked or
    /// cannot be written is left as it is.
    /// </summary>
    public class SafeFileOperations : ISafeFileOperations
    {
        private const int RetryDelayMs = 10;

        public void MoveFile(string sourceFileName, string destFileName, uint timesToTry)
        {
            for (uint attempt = 0; attempt < timesToTry; attempt++)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(destFileName));
                    File.Move(sourceFileName, destFileName);
                    return;
                }
                catch (IOException)
                {
                    Thread.Sleep(RetryDelayMs);
                }
                catch (UnauthorizedAccessException)
                {
                    Thread.Sleep(RetryDelayMs);
                }
            }
        }

        public void WriteAllTextToFile(string path, string contents)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, contents);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        public bool TryDeleteFile(string path)
        {
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
