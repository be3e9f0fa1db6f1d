/*
 * Reconnect retries: async by attempt count (default 3, 10000 ms apart), or blocking by total
 * timeout (default 1,800,000 ms, which is 30 minutes).
 */
using System.Threading.Tasks;
using Intel.Alrovel.Windows.Core.Connection.Ranger;

namespace Intel.Alrovel.Windows.Core.Utils
{
    public interface IServerReconnect
    {
        Task<bool> RetryConnectToServerWithAttemptsAsync(int totalAttempts = 3, int intervalBetweenTries = 10000);
        bool RetryConnectToServerWithTimeout(IRangerService rangerService, int totalTimeout = 30 * 60 * 1000, int intervalBetweenTries = 10000);

    }
}
