using System.Net;

namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
    /// <summary>
    /// Back off checker interface.
    /// </summary>
    public interface IBackOffChecker
    {
        /// <summary>
        /// Checks if source is OK.
        /// </summary>
        /// <param name="endPoint">End point.</param>
        /// <returns>True if the source is OK; otherwise, false.</returns>
        bool IsSourceOk(EndPoint endPoint);

        /// <summary>
        /// Adds a count to the value associated with the source.
        /// </summary>
        /// <param name="endPoint">End point.</param>
        void AddCountToSource(EndPoint endPoint);

        /// <summary>
        /// Prints status.
        /// </summary>
        void PrintStatus();
    }
}
