using System;

namespace Intel.Alrovel.Common.Sensor
{
    /// <summary>
    /// Byte-backed, matching the byte type parameter used by ISensorManager.
    /// </summary>
    [Serializable]
    public enum AlrovelSensorType : byte
    {
        Occupancy = 0,            // true / false
        Temperature = 1,          // Value in deg celcius
    }
}
