/*
 * Declares moving a file with a retry count, writing text, and a deletion that reports success.
 */
namespace Intel.Alrovel.Utilities.Helper
{
    public interface ISafeFileOperations
    {
        void MoveFile(string sourceFileName, string destFileName, uint timesToTry);
        void WriteAllTextToFile(string path, string contents);
        bool TryDeleteFile(string path);
    }
}
