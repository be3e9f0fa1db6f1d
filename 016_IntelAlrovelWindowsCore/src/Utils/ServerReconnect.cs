using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Intel.Alrovel.Windows.Core.Connection.Ranger;

namespace Intel.Alrovel.Windows.Core.Utils
{
    /// <summary>
    /// Tries the server again until it answers: a try asks for the server configuration, and an exception or no
    /// configuration is a failed try.
    /// </summary>
    public class ServerReconnect : IServerReconnect
    {
        private readonly IRangerService _rangerService;

        /// <param name="rangerService">The server that RetryConnectToServerWithAttemptsAsync tries.</param>
        public ServerReconnect(IRangerService rangerService = null)
        {
            _rangerService = rangerService;
        }

        public async Task<bool> RetryConnectToServerWithAttemptsAsync(int totalAttempts = 3, int intervalBetweenTries = 10000)
        {
            for (var attempt = 1; attempt <= totalAttempts; attempt++)
            {
                if (await Task.Run(() => TryConnect(_rangerService)))
                {
                    return true;
                }

                if (attempt < totalAttempts)
                {
                    await Task.Delay(intervalBetweenTries);
                }
            }

            return false;
        }

        public bool RetryConnectToServerWithTimeout(IRangerService rangerService, int totalTimeout = 30 * 60 * 1000, int intervalBetweenTries = 10000)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!TryConnect(rangerService))
            {
                if (stopwatch.ElapsedMilliseconds + intervalBetweenTries > totalTimeout)
                {
                    return false;
                }

                Thread.Sleep(intervalBetweenTries);
            }

            return true;
        }

        private static bool TryConnect(IRangerService rangerService)
        {
            try
            {
                return rangerService.GetServerConfiguration() != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
