using System;

namespace Intel.Alrovel.Common.Sensor
{
    /// <summary>
    /// SensorAdded carries the sensor; SensorRemoved carries only its Id.
    /// </summary>
    [Serializable]
    public class SensorArgs : EventArgs
    {
        public Sensor Sensor { get; }
        public Guid SensorId { get; }

        public SensorArgs(Sensor sensor)
        {
            Sensor = sensor;
            SensorId = sensor.Id;
        }

        public SensorArgs(Guid sensorId)
        {
            SensorId = sensorId;
        }
    }
}
