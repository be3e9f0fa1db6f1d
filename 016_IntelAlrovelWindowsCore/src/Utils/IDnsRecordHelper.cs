/*
 * Searches DNS records and returns organization connection info from them.
 */
using Intel.Alrovel.Windows.Core.Context;

namespace Intel.Alrovel.Windows.Core.Utils
{
    public interface IDnsRecordHelper
    {
        OrgConnectionInfo SearchDnsRecordsStr();
    }
}
