namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Http web request helper interface
    /// </summary>
    public interface IHttpWebRequestHelper
    {
        /// <summary>
        /// Gets the response.
        /// </summary>
        /// <returns></returns>
        IHttpWebResponseHelper GetResponse();

        /// <summary>
        /// Gets or sets the method.
        /// </summary>
        /// <value>
        /// The method.
        /// </value>
        string Method { get; set; }

        /// <summary>
        /// Gets or sets the timeout.
        /// </summary>
        /// <value>
        /// The timeout.
        /// </value>
        int Timeout { get; set; }
    }
}
