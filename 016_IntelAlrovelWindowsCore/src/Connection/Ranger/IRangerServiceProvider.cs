/*
 * Creates a ranger service; it takes the id before the url, unlike the helper provider.
 */
using System;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    public interface IRangerServiceProvider
    {
        IRangerService CreateRangerService(Guid organizationId, string rangerUrl);
    }
}
