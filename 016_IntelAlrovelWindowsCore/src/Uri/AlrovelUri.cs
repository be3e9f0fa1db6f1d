using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using System.Web;

namespace Intel.Alrovel.Windows.Core.Uri
{
    /// <summary>
    ///     Represents the parsed URI (Scheme, Host, Port, etc)
    /// </summary>
    public class AlrovelUri
    {
        /// <summary>
        ///     Gets scheme such as intelunite, https, etc from URI
        /// </summary>
        public string Scheme { get; }

        /// <summary>
        ///     Gets host from URI (ip, hostname, fqdn, etc)
        /// </summary>
        public string Host { get; }

        /// <summary>
        ///     Gets port from URI if provided, otherwise it's 0 when not provided
        /// </summary>
        public int Port { get; }

        /// <summary>
        ///     Gets whether port is default (80, 443, etc) or is custom port (5060, 7681, etc)
        /// </summary>
        public bool IsDefaultPort { get; }

        /// <summary>
        ///     Gets command such as connect, show, authenticate.
        /// </summary>
        public string Command { get; }

        /// <summary>
        ///     Gets parameters if any (?=supersecret&certificate=1111&port=8888)
        /// </summary>
        public NameValueCollection Parameters { get; }

        /// <summary>
        ///     Full URI
        /// </summary>
        public string AbsoluteUri { get; }

        public Collection<string> SupportedAlrovelSchemes
            => new Collection<string>
            {
                "intelunite",
                "intelunite4"
            };

        /// <summary>
        ///     Initializes an instance of AlrovelUri class with required URI
        /// </summary>
        public AlrovelUri(System.Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri), "Value cannot be null.");

            if (SupportedAlrovelSchemes.Any(x => x == uri.Scheme))
                Scheme = uri.Scheme;
            else
                throw new UnsupportedAlrovelSchemeException("Unsupported Alrovel URI scheme.");

            Host = uri.Host;
            Port = uri.Port;
            IsDefaultPort = uri.IsDefaultPort;
            Command = uri.LocalPath.StartsWith("/") ? uri.LocalPath.Substring(1) : uri.LocalPath;
            Parameters = HttpUtility.ParseQueryString(uri.Query); 
            AbsoluteUri = uri.AbsoluteUri;
        }

        /// <summary>
        ///     Checks if parameter specific exists
        /// </summary>
        /// <param name="parameterKey">Parameter to find</param>
        /// <returns>True if parameter key is found</returns>
        public bool HasParameter(string parameterKey)
        {
            lock(Parameters)
            {
                return Parameters != null &&
                       Parameters.AllKeys.Any(p => string.Equals(p, parameterKey, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Checks if parameter specific exists and gets parameter's value
        /// </summary>
        /// <param name="parameterKey">Parameter to find</param>
        /// <param name="defaultValue">Returns default value if parameter is not found</param>
        /// <returns>Returns value of parameter if found, otherwise returns default value</returns>
        public string GetParameterValue(string parameterKey, string defaultValue = null)
        {
            lock (Parameters)
            {
                return Parameters.AllKeys.Any(p => p == parameterKey) ? Parameters[parameterKey] : defaultValue;
            }
        }

        public override string ToString()
        {
            var uri = "AlrovelUri: " + AbsoluteUri;
            return uri;
        }
    }
}
