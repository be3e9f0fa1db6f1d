namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Web request http helper interface factory
    /// </summary>
    public interface IHttpWebRequestFactory
    {
        /// <summary>
        /// Creates the specified end point.
        /// </summary>
        /// <param name="endPoint">The end point.</param>
        /// <returns></returns>
        IHttpWebRequestHelper Create(string endPoint);
    }
}
