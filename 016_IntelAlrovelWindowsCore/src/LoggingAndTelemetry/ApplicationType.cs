/*
 * Identifies the running application as Hub, Client or Unknown. Hub is 0, so it is the default
 * value.
 */
namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry
{
    public enum ApplicationType
    {
        Hub,
        Client,
        Unknown
    }
}
