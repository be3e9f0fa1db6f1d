/*
 * Keeps a locked in-memory list of sensors that modules add, replace and remove, and hands readers
 * copies of it. Set checks a sensor and caps its expiration at 24 hours ahead. It then replaces
 * the entry with the same UniqueName, Id and ModuleId, or appends the sensor, and raises
 * SensorAdded without waiting for handlers. Both Get overloads first purge expired entries through
 * RemoveSensor, which raises SensorRemoved for each one. They then return deep clones with the
 * owner fields blanked, and every access to the list locks on the list object itself.
 */
using System;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Common.Sensor;
using Intel.Alrovel.Windows.Core.Context.Hub;
using System.Collections.Generic;
using System.Linq;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Common.Extensions;

namespace Intel.Alrovel.Windows.Core.Sensor.Hub
{
    /// <summary>
    /// Represents the hub sensor manager.
    /// </summary>
    public class HubCoreSensorManager : MarshalByRefObjectBase, ISensorManager
    {
        /// <summary>
        /// Raised after RemoveSensor takes an entry out of the list, including when Get purges an
        /// expired sensor; the args carry only the sensor id.
        /// </summary>
        public event EventHandler<SensorArgs> SensorRemoved;

        /// <summary>
        /// Raised by Set both when a sensor is appended and when it replaces a matching entry, so
        /// handlers cannot tell the two cases apart.
        /// </summary>
        public event EventHandler<SensorArgs> SensorAdded;

        #region PROPERTIES

        /// <summary>
        /// Read from the runtime singleton on each access rather than cached, so logging follows
        /// whatever manager the context holds at that moment.
        /// </summary>
        private ILoggingManager LogManager
        {
            get { return HubCoreRuntimeContext.Instance.LogManager; }
        }

        /// <summary>
        /// Shared by every public method; the list instance doubles as the lock object, so it must
        /// never be reassigned.
        /// </summary>
        private List<Common.Sensor.Sensor> Sensors { get; } = new List<Common.Sensor.Sensor>();

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// Sets a sensor.
        /// </summary>
        /// <param name="sensor">The sensor.</param>
        /// <exception cref="System.ArgumentNullException">The sensor</exception>
        public void Set(Common.Sensor.Sensor sensor)
        {
            // The checks run in a fixed order and stop at the first failure, so a sensor with both
            // an empty UniqueName and an empty Id reports only the UniqueName problem; nothing is
            // stored or raised when any check throws.
            if (sensor == null)
                throw new ArgumentNullException("sensor");

            if (string.IsNullOrWhiteSpace(sensor.UniqueName))
                throw new InvalidSensorException("UniqueName cannot be empty.");

            if (string.IsNullOrWhiteSpace(sensor.FriendlyName))
                throw new InvalidSensorException("FriendlyName cannot be empty.");

            if (sensor.KeyValueProperties == null)
                throw new InvalidSensorException("KeyValueProperties cannot be null.");

            if (sensor.Id == Guid.Empty)
                throw new InvalidSensorException("Id cannot be Empty Guid.");

            if (sensor.ModuleId == Guid.Empty)
                throw new InvalidSensorException("ModuleId cannot be Empty Guid.");

            // The cap is measured from the current UTC time of this call: an expiration two days
            // out, set at 10:00 UTC, becomes 10:00 UTC the next day.
            DateTime maximumTime = DateTime.UtcNow.AddHours(24);
            if (sensor.Expiration > maximumTime)
            {
                LogManager.LogMessage(
                    LogLevel.Warn,
                    GetType().Name,
                    $"At Set, sensor {nameof(sensor.Expiration)} is greater than 24 hours from UtcNow ({maximumTime})."
                    + $" Changing {nameof(sensor.Expiration)} from {sensor.Expiration} to {maximumTime}.");

                // This writes to the caller's own sensor object, so the caller sees the shortened
                // Expiration after Set returns.
                sensor.Expiration = maximumTime;
            }
            Common.Sensor.Sensor equalSensor;

            lock (Sensors)
            {
                // Type is not part of this match, although RemoveSensor also requires it, so a Set
                // with a new Type replaces the old entry instead of adding a second one.
                equalSensor = Sensors.FirstOrDefault(x => x.UniqueName == sensor.UniqueName && x.Id == sensor.Id && x.ModuleId == sensor.ModuleId);

                if (equalSensor != null)
                {
                    // Replacing in place keeps the sensor's position in the list, so Get returns
                    // sensors in the order they were first added.
                    int i = Sensors.IndexOf(equalSensor);
                    if (i != -1)
                        Sensors[i] = sensor;
                }
                else
                {
                    Sensors.Add(sensor);
                }
            }

            // Raised outside the lock, so handlers that call back into this manager do not run
            // while the list is held; handler exceptions are passed to the callback and logged
            // instead of reaching Set's caller.
            SensorAdded?.SafeInvokeAsync(this, new SensorArgs(sensor), exception =>
            {
                LogManager.LogException(GetType().Name, "At SafeInvokeAsync the SensorAdded event, for the senor " + sensor.FriendlyName + ".", exception);
            });
        }

        /// <summary>
        /// Gets all the sensors.
        /// </summary>
        /// <returns>The sensors.</returns>
        public List<Common.Sensor.Sensor> Get()
        {
            // Purging before cloning means a sensor whose Expiration is at or before now is never
            // returned, even if no other call has removed it yet.
            RemoveExpiredSensors();

            // We're cloning to prevent modifications that can impact negatively to the sharedmemory.
            List<Common.Sensor.Sensor> result = DeepCloneAndClearSensorsWithLock(Sensors);

            return result;
        }

        /// <summary>
        /// Gets a sensor.
        /// </summary>
        /// <param name="type">The device type.</param>
        /// <returns>The sensors.</returns>
        public List<Common.Sensor.Sensor> Get(byte type)
        {
            // Filtering happens after cloning, which works because ClearOwnerProperties leaves
            // Type untouched; an unknown type yields an empty list, not null.
            RemoveExpiredSensors();

            // We're cloning to prevent modifications that can impact negatively to the sharedmemory.
            List<Common.Sensor.Sensor> filteredSensors = DeepCloneAndClearSensorsWithLock(Sensors)
                .Where(x => x.Type == type)
                .ToList();

            return filteredSensors;
        }

        /// <summary>
        /// Removes a sensor.
        /// </summary>
        /// <param name="sensorUniqueName">The sensor unique name.</param>
        /// <param name="sensorId">The sensor id.</param>
        /// <param name="moduleId">The owner module id.</param>
        /// <param name="type">The device type.</param>
        /// <returns>True if the sensor was removed, false otherwise.</returns>
        public bool RemoveSensor(string sensorUniqueName, Guid sensorId, Guid moduleId, byte type)
        {
            // All four keys must match, so a caller holding the blanked copies from Get cannot
            // remove anything with them.
            Common.Sensor.Sensor sensor;

            lock (Sensors)
            {
                sensor = Sensors.FirstOrDefault(x => x.UniqueName == sensorUniqueName && x.Id == sensorId && x.ModuleId == moduleId && x.Type == type);
                if (sensor == null)
                {
                    LogManager.LogMessage(
                        LogLevel.Error,
                        GetType().Name,
                        $"At RemoveSensor, unable to find sensor with the provided information ({nameof(type)} {type}).");
                    // Returning false here also happens when RemoveExpiredSensors races another
                    // removal of the same sensor; each such miss is logged as an error.
                    return false;
                }

                // The entry was just found under the same lock, so this branch only matters if
                // Remove compares differently from the lambda above.
                if (!Sensors.Remove(sensor))
                {
                    LogManager.LogMessage(
                        LogLevel.Error,
                        GetType().Name,
                        "At RemoveSensor, failed to remove FriendlyName. Try again.");
                    return false;
                }
            }

            LogManager.LogMessage(
                LogLevel.Info,
                GetType().Name,
                $"At RemoveSensor, successfully removed the senor ({nameof(type)} {type}).");

            // Raised outside the lock, as in Set; failures inside handlers are logged and do not
            // change the true result.
            SensorRemoved?.SafeInvokeAsync(this, new SensorArgs(sensorId), exception =>
            {
                LogManager.LogException(GetType().Name, $"At SafeInvokeAsync the {nameof(SensorRemoved)} event, for senor {sensorId}.", exception);
            });

            return true;
        }

        #region PRIVATE METHODS

        /// <summary>
        /// Called at the start of each Get, so removal of expired sensors, and the SensorRemoved
        /// events it raises, happens only when someone reads.
        /// </summary>
        private void RemoveExpiredSensors()
        {
            DateTime now = DateTime.UtcNow;

            // Walks the list returned by CloneListWithLock rather than Sensors itself, because
            // RemoveSensor removes from Sensors during the loop.
            var clonedSensors = Sensors.CloneListWithLock();
            foreach (var sensor in clonedSensors)
            {
                // Expiration equal to now counts as expired: only entries strictly later than now
                // are kept.
                if (sensor.Expiration > now)
                    continue;

                RemoveSensor(sensor.UniqueName, sensor.Id, sensor.ModuleId, sensor.Type);
            }
        }

        // We're cloning to prevent modifications that can impact negatively to the sharedmemory.
        private static List<Common.Sensor.Sensor> DeepCloneAndClearSensorsWithLock(List<Common.Sensor.Sensor> sensors)
        {
            // Returns null for a null list instead of throwing; an empty list gives an empty
            // result.
            if (sensors == null)
                return null;

            var result = new List<Common.Sensor.Sensor>();
            // Holding the list's own lock while cloning gives readers a consistent snapshot that
            // no concurrent Set or RemoveSensor can change halfway.
            lock (sensors)
            {
                foreach (var s in sensors)
                {
                    var deepCopy = s.DeepClone();

                    Common.Sensor.Sensor cleanCopy = ClearOwnerProperties(deepCopy);

                    result.Add(cleanCopy);
                }
            }
            return result;
        }

        // Clear sensor owner properties since they shouldn't be available to clients
        private static Common.Sensor.Sensor ClearOwnerProperties(Common.Sensor.Sensor sensor)
        {
            // Only the deep copy is changed, so stored sensors keep their owner fields; clients
            // get empty identity values and a default Expiration.
            sensor.UniqueName = string.Empty;
            sensor.Id = Guid.Empty;
            sensor.ModuleId = Guid.Empty;
            sensor.Expiration = default(DateTime);

            return sensor;
        }
        #endregion

        #endregion METHODS
    }
}
