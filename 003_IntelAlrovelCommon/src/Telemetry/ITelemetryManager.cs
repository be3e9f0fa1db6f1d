using System;
using System.Collections.Generic;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Context;

namespace Intel.Alrovel.Common.Telemetry
{
    /// <summary>
    /// Host telemetry; unlike IModuleTelemetry, most of these calls carry no module id.
    /// </summary>
    public interface ITelemetryManager
    {
        void LogClientPreviewed(Guid userId);

        void LogClientForcedToStartPresenting(Guid userId);

        void LogClientForcedToStopPresenting(Guid userId);

        /// <summary>
        /// Set the presenting start type.
        /// </summary>
        /// <param name="type">Type of the presentation (presenting screen or presenting an app)</param>
        void SetPresentingStartType(TelemetryEvent type);

        /// <summary>
        /// Set the technology for starting presentation.
        /// </summary>
        /// <param name="technology">The name of the technology.</param>
        void SetPresentingStartTechnology(TelemetryEvent technology);

        /// <summary>
        /// Pairs with LogPresentingStop to mark one presentation.
        /// </summary>
        void LogPresentingStart();

        void LogPresentingStop();

        /// <summary>
        /// Lock start and stop calls should be paired.
        /// </summary>
        void LogLockMeetingStart();

        void LogLockMeetingStop();

        void LogConnectingThroughMeetingId();

        void LogConnectingThroughPin();

        void LogScheduledMeetingLinkClicked();

        void LogModerationMode(ModerationMode mode);

        void LogAnnotation();

        void LogSimultaneousScreenSharing();

        /// <summary>
        /// Verification of telemetry events logged monthly. Events checked are:
        /// DisplaysConnected
        /// Resolution
        /// Amt
        /// HardwareInventory
        /// TouchEnabled
        /// OsInfo
        /// CpuInfo
        /// </summary>
        void CheckMonthlyEvents();

        /// <summary>
        /// Logs a Telemetry Event from the module that delegates it.
        /// </summary>
        /// <param name="moduleId">ID of the module that wants to log a Telemetry event</param>
        /// <param name="parameters">List of parameters to log in the Telemetry. Must have at least one</param>
        void LogTelemetryEvent(Guid moduleId, List<KeyValuePair<string, string>> parameters);

        /// <summary>
        /// The processor values are percentages.
        /// </summary>
        void LogProcessorMaxUsage(double percentage);

        void LogProcessorMinUsage(double percentage);

        void LogProcessorAvgUsage(double percentage);

        /// <summary>
        /// This takes a memory amount, while the Min and Avg methods below take percentages.
        /// </summary>
        void LogMemoryMaxUsage(double memory);

        void LogMemoryMinUsage(double percentage);

        void LogMemoryAvgUsage(double percentage);

        /// <summary>
        /// Data rates are in bytes per second.
        /// </summary>
        void LogMaxDataSent(double bytesPerSecond);

        void LogMinDataSent(double bytesPerSecond);

        void LogAvgDataSent(double bytesPerSecond);

        void LogMaxDataReceived(double bytesPerSecond);

        void LogMinDataReceived(double bytesPerSecond);

        void LogAvgDataReceived(double bytesPerSecond);

        /// <summary>
        /// This is a packet count, not a rate.
        /// </summary>
        void LogPacketDrops(double totalPackets);

        /// <summary>
        /// Method to log a Start event for a session.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments for startup session start.</param>
        void StartSession(object sender, EventArgs e);

        /// <summary>
        /// Method to log a Start event for a session.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments for startup session start.</param>
        void OnStartSession(object sender, UserInfo e);

        /// <summary>
        /// Method to log a Stop event for a session.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments for startup session start.</param>
        void EndSession(object sender, EventArgs e);

        /// <summary>
        /// Method to log a Stop event for a session.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments for startup session start.</param>
        void OnEndSession(object sender, UserInfo e);
                
        /// <summary>
        /// Log plugin support.
        /// </summary>
        /// <param name="pluginName">Plugin name.</param>
        /// <param name="pluginVersion">Plugin version.</param>
        void LogPluginInstalled(string pluginName, Version pluginVersion);
                
        /// <summary>
        /// Adds a plugin name to track.
        /// </summary>
        /// <param name="name">Plugin to track.</param>
        void PluginUsed(string name);
                
        /// <summary>
        /// Logs the plugins used until the moment.
        /// </summary>
        void LogPluginUsed();

        /// <summary>
        /// Logs Client Connection start.
        /// </summary>
        /// <param name="userId">Client ID.</param>
        /// <param name="operativeSystem">Client Operative System.</param>
        void LogClientConnectionStart(Guid userId, Os operativeSystem);

        /// <summary>
        /// Logs Client Connection stop.
        /// </summary>
        /// <param name="userId">Client ID.</param>
        void LogClientConnectionStop(Guid userId);
    }
}
