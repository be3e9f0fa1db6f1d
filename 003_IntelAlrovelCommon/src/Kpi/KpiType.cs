namespace Intel.Alrovel.Common.Kpi
{
    /// <summary>
    /// Enumeration defines the type of event reported to the Device Management system; either an start event or an end event
    /// </summary>
    public enum KpiType
    {
        /// <summary>
        /// Used to define a start event type for the event with further sub classification of events.
        /// </summary>
        Start=0,
        /// <summary>
        /// Used to define an end event type for the event with further sub classification of events.
        /// </summary>
        End=1,
        /// <summary>
        /// Used to define a generic event without further sub classification of events.
        /// </summary>
        Generic=2,
        Heartbeat = Generic,
        Session = Generic,
    }
}
