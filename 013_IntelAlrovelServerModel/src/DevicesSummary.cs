/*
 * Counts devices in total plus those offline and those unassigned.
 */
namespace Intel.Alrovel.Server.Model
{
    public class DevicesSummary
    {
        public int NumberOfDevices { get; set; }

        public int OfflineDevices { get; set; }

        public int UnassignedDevices { get; set; }
    }
}
