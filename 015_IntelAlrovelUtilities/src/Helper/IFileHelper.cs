namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// Wrapper around the <see cref="System.IO.File"/> class.
    /// </summary>
    public interface IFileHelper
    {
        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        bool Exists(string path);

        /// <summary>
        /// Creates a new file, writes the specified byte array to the file, and then closes the file.
        /// If the target file already exists, it is overwritten.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <param name="bytes">The bytes to write to the file.</param>
        void WriteAllBytes(string path, byte[] bytes);
    }
}
