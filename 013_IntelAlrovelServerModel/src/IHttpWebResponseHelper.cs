using System;
using System.Net;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Http web response helper.
    /// </summary>
    public interface IHttpWebResponseHelper : IDisposable
    {

        /// <summary>
        /// Gets the status code.
        /// </summary>
        /// <value>
        /// The status code.
        /// </value>
        HttpStatusCode StatusCode { get; }
    }
}
