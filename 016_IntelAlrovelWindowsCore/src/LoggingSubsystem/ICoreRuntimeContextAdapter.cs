using System;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    // The idea is to be able to get information from the CoreRuntimeContext,
    // but, without being strongly coupled with it.
    //
    // But, the Telemetry should be able to access each of these information layers.
    public interface ICoreRuntimeContextAdapter
    {
        /// <summary>
        /// Telemetry is gated on this consent check, so callers should test it before recording or
        /// uploading anything.
        /// </summary>
        bool DoesUserAcceptPrivacyStatement();
        DeviceType GetDeviceType();
        /// <summary>
        /// The session, user, organisation and module identifiers are the Guids used to tag
        /// telemetry rows.
        /// </summary>
        Guid GetCurrentSessionId();
        Guid GetUserId();
        String GetDeviceName();
        Guid GetCoreModuleId();
        Guid GetOrganizationId();
        Version GetAlrovelVersion();
    }
}
