using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Common.Telemetry
{
    /// <summary>
    /// Telemetry entry points for modules, each carrying the id of the reporting module.
    /// </summary>
    public interface IModuleTelemetry
    {
        void LogAnnotation(Guid moduleId);

        void LogTouchBack(Guid moduleId);

        void LogPresentingStop(Guid moduleId);

        /// <summary>
        /// Set the start technology and type before calling LogPresentingStart.
        /// </summary>
        void SetPresentingStartTechnology(TelemetryEvent telemetryEvent);

        void SetPresentingStartType(TelemetryEvent telemetryEvent);

        void LogPresentingStart(Guid moduleId);

        void LogSimultaneousScreenSharing(Guid moduleId);

        void LogExtendedDisplayStart(Guid moduleId);

        /// <summary>
        /// The EventArgs and UserInfo pairs have event-handler signatures so they can be wired
        /// straight to session events.
        /// </summary>
        void StartSession(object sender, EventArgs e);

        void OnStartSession(object sender, Core.UserInfo userInfo);

        void EndSession(object sender, EventArgs e);

        void OnEndSession(object sender, Core.UserInfo userInfo);

        void LogFileShared(Guid moduleId, string fileName);

        /// <summary>
        /// Logs if remote view feature has launched
        /// </summary>
        /// <param name="moduleId">The module Id for which the remote view is lunched</param>
        /// <param name="client">The clientId</param>
        void LogRemoteView(Guid moduleId, Guid client);

        /// <summary>
        /// Logs a Telemetry Event from the module that delegates it.
        /// </summary>
        /// <param name="moduleId">ID of the module that wants to log a Telemetry event</param>
        /// <param name="parameters">List of parameters to log in the Telemetry. Must have at least one</param>
        void LogTelemetryEvent(Guid moduleId, List<KeyValuePair<string, string>> parameters);
    }
}
