/*
 * Kinds of value a sensor reports; Unknown is the zero default.
 */
using System;

namespace Intel.Alrovel.Common.Sensor
{
    [Serializable]
    public enum SensorValueType
    {
        Unknown,
        Bool,
        Int,
        Double,
        String,
    }
}
