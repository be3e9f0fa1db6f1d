namespace Intel.Alrovel.Utilities.Helper
{
    /// <summary>
    /// Wrapper around <see cref="System.Threading"/> type functions.
    /// To allow testing.
    /// </summary>
    public interface IThreadHelper
    {
        /// <summary>
        /// Suspends the current thread for the specified time.
        /// </summary>
        /// <param name="milliseconds">The amount of time that the thread is
        /// blocked for.</param>
        void Sleep(int milliseconds);
    }
}
