using System;

namespace Intel.Alrovel.Common.Sensor
{
    /// <summary>
    /// Thrown when a sensor handed to ISensorManager.Set lacks a required value.
    /// </summary>
    public class InvalidSensorException : Exception
    {
        public InvalidSensorException(string message) : base(message) { }
    }
}
