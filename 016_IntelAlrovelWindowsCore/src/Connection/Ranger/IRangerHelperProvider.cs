/*
 * Creates a ranger helper for a given url and organization id.
 */
using System;
namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    public interface IRangerHelperProvider
    {
        IRangerHelper CreateRangerHelper(string rangerUrl, Guid organizationId);
    }
}
