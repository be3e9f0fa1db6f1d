namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// Helper interface for environment-related operations
    /// </summary>
    public interface IEnvironmentHelper
    {
        /// <summary>
        /// Exit the current application/process with the specified exit code
        /// </summary>
        /// <param name="codeError">Exit code to return to the operating system</param>
        void Exit(int codeError);
    }
}
