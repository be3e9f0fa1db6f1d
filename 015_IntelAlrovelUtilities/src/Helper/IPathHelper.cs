namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// Wrapper around the <see cref="System.IO.Path"/> type where
    /// essential for testing.
    /// </summary>
    public interface IPathHelper
    {
        /// <summary>
        /// Returns the directory information for the specified file path.
        /// </summary>
        /// <param name="path">The path of a file or directory.</param>
        /// <returns>Directory information for path</returns>
        string GetDirectoryName(string path);

        /// <summary>
        /// Returns the file name of the specified path string without the extension.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <returns>File name</returns>
        string GetFileNameWithoutExtension(string path);

        /// <summary>
        /// Combines two strings into a path.
        /// </summary>
        /// <param name="paths">The paths to concatenate.</param>
        /// <returns>The combined path.</returns>
        string Combine(params string[] paths);
    }
}
