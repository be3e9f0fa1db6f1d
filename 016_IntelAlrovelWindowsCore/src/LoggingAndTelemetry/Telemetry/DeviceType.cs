/*
 * Device kinds numbered from one; a default zero matches none.
 */
namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry
{
    public enum DeviceType
    {
        Client = 1,
        Hub = 2,
        Server = 3
    }
}
