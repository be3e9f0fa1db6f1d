using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Common.Sensor
{
    /// <summary>
    /// Desktop Component that manages all sensor events.
    /// </summary>
    public interface ISensorManager
    {
        /// <summary>
        /// Also exposed through Full Access SensorManagerService with DAProxy.
        /// </summary>
        event EventHandler<SensorArgs> SensorRemoved;
        /// <summary>
        /// Also exposed through Full Access SensorManagerService with DAProxy.
        /// </summary>
        event EventHandler<SensorArgs> SensorAdded;
        /// <summary>
        /// Also exposed through Full Access SensorManagerService with DAProxy.
        /// </summary>
        void Set(Sensor sensor);
        /// <summary>
        /// Also exposed through IProxyLessAccess SensorManagerService.
        /// </summary>
        List<Sensor> Get();
        /// <summary>
        /// Also exposed through IProxyLessAccess SensorManagerService.
        /// </summary>
        List<Sensor> Get(byte type);
        /// <summary>
        /// Also exposed through Full Access SensorManagerService with DAProxy.
        /// </summary>
        bool RemoveSensor(string sensorUniqueName, Guid sensorId, Guid moduleId, byte type);
    }
}
