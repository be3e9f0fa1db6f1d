/*
 * Factory that builds RangerHelper instances. Every helper shares the logging manager and the two
 * wrapper providers injected here, so each call needs only a URL and an organization id.
 */
using System;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Wrappers;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    public class RangerHelperProvider : IRangerHelperProvider
    {
        private readonly ILoggingManager _loggingManager;
        private readonly IStreamReaderWrapperProvider _streamReaderWrapperProvider;
        private readonly IHttpWebRequestWrapperProvider _httpWebRequestWrapperProvider;

        /// <summary>
        /// Every dependency is required; a null one fails here at construction rather than later
        /// inside a helper.
        /// </summary>
        public RangerHelperProvider(ILoggingManager loggingManager, IStreamReaderWrapperProvider streamReaderWrapperProvider, IHttpWebRequestWrapperProvider httpWebRequestWrapperProvider)
        {
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            _httpWebRequestWrapperProvider = httpWebRequestWrapperProvider ?? throw new ArgumentNullException(nameof(httpWebRequestWrapperProvider));
            _streamReaderWrapperProvider = streamReaderWrapperProvider ?? throw new ArgumentNullException(nameof(streamReaderWrapperProvider));
        }

        /// <summary>
        /// Throws ArgumentNullException for a null URL; an empty string or Guid.Empty passes
        /// through unchecked. Each call returns a new helper.
        /// </summary>
        public IRangerHelper CreateRangerHelper(string rangerUrl, Guid organizationId)
        {
            if (rangerUrl == null)
            {
                throw new ArgumentNullException(nameof(rangerUrl));
            }

            var rangerHelper = new RangerHelper(_loggingManager, _streamReaderWrapperProvider, _httpWebRequestWrapperProvider, rangerUrl, organizationId);
            return rangerHelper;
        }
    }
}
