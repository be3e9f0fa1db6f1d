using System;
using Intel.Alrovel.Windows.Core.Context;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    public class WindowsRangerServiceProvider : IRangerServiceProvider
    {
        private readonly ICoreRuntimeContext _coreRuntimeContext;
        private readonly IRangerHelperProvider _rangerHelperProvider;

        /// <summary>
        /// Constructor for the <see cref="WindowsRangerServiceProvider"/> class.
        /// </summary>
        /// <param name="coreRuntimeContext">Core (Windows) runtime context.</param>
        /// <param name="rangerHelperProvider">Ranger helper provider</param>
        public WindowsRangerServiceProvider(ICoreRuntimeContext coreRuntimeContext, IRangerHelperProvider rangerHelperProvider)
        {
            _coreRuntimeContext = coreRuntimeContext ?? throw new ArgumentNullException(nameof(coreRuntimeContext));
            _rangerHelperProvider = rangerHelperProvider ?? throw new ArgumentNullException(nameof(rangerHelperProvider));
        }

        /// <summary>
        /// Create an instance of the <see cref="IRangerService"/>.
        /// </summary>
        /// <param name="organizationId">The id of the organization.</param>
        /// <param name="rangerUrl">The Url of the Ranger server.</param>
        /// <returns>An implementation of the <see cref="IRangerService"/> interface.</returns>
        public IRangerService CreateRangerService(Guid organizationId, string rangerUrl)
        {
            if (rangerUrl == null)
            {
                throw new ArgumentNullException(nameof(rangerUrl));
            }

            IRangerHelper rangerHelper = _rangerHelperProvider.CreateRangerHelper(rangerUrl, organizationId);
            WindowsRangerService service = new WindowsRangerService(_coreRuntimeContext, rangerHelper);
            return service;
        }

    }
}
