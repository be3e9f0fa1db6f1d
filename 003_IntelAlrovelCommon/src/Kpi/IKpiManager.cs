using System;

namespace Intel.Alrovel.Common.Kpi
{
    /// <summary>
    /// The Kpi Manager class is in charge of logging the start and end of a presentation to the
    /// Device Management system. It also collects the type of display extension and underlying
    /// monitor details for every presentation start. The system intances the class, and
    /// once it finally gets into connected state, it takes care of notifying the
    /// Device Management system
    /// </summary>
    public interface IKpiManager
    {
        /// <summary>
        /// Sets up the KPI for sending information regarding events
        /// </summary>
        /// <param name="kpiEvent">The KPI event that should be logged</param>
        /// <param name="kpiType">the kind of event that is being logged</param>
        /// <param name="data">The data associated with the event being logged</param>
        void LogEvent(KpiEvent kpiEvent, KpiType kpiType, string data = "");

        /// <summary>
        /// Sets up the KPI for sending information regarding events that are session based. This is used to keep track of the events which have a start event and an end event and all the other events occuring between the Start and the End.
        /// </summary>
        /// <param name="kpiEvent">The KPI event that should be logged</param>
        /// <param name="kpiType">the kind of event that is being logged</param>
        /// <param name="userId">UserId of the user.</param>
        /// <param name="pGuid">Physical display guid.</param>
        /// <param name="data">The data associated with the event being logged</param>
        void LogEventWithUserId(KpiEvent kpiEvent, KpiType kpiType, string userId, Guid pGuid, string data = "");
               
        /// <summary>
        /// used to convert a Guid to a special GUID if extendedDisplay==true.
        /// it's not used internally but because this function is also
        /// needed at other places
        /// </summary>
        /// <param name="pGuid">GUID to check</param>
        /// <param name="isExtendedDisplay">Indicates if display is extended</param>
        /// <returns>a new Guid with a predefined suffix.</returns>
        Guid GetExtendedDisplayGuid(Guid? pGuid, bool isExtendedDisplay);

        /// <summary>
        /// used to check if a Guid is a special GUID
        /// </summary>
        /// <param name="pGuid">GUID to check</param>
        /// <returns>true if we have a special Guid for an extended display</returns>
        bool IsExtendedDisplayGuid(Guid? pGuid);


        /// <summary>
        /// Records the end event ahead of time; LogEndPresenting then sends it.
        /// </summary>
        void PrepareForEndPresenting(KpiEvent kpiEvent, string userId, Guid guid, string data = "");
        /// <summary>
        /// Call only after PrepareForEndPresenting, because it sends the end event that was stored
        /// there.
        /// </summary>
        void LogEndPresenting();
    }
}
