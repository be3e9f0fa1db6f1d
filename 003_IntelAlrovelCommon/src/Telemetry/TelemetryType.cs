namespace Intel.Alrovel.Common.Telemetry
{
    /// <summary>
    /// Enumerations containing the available types of telemetry information.
    /// </summary>
    public enum TelemetryType
    {
        /// <summary>
        /// Matches KpiType's Start, End and Generic, but in a different order.
        /// </summary>
        General,
        Start,
        Stop
    }
}
