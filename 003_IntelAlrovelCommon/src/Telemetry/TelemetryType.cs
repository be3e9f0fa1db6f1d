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
        // Each alias is placed so that ToString still gives its member's own name.
        Regular = General,
        General = 0,
        Single = General,
        Start,
        Initial = Start,
        Stop,
        Final = Stop
    }
}
