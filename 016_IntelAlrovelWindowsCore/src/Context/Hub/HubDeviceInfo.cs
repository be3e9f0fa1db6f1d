/*
 * Ties the shared device-info base to the hub's registry location and logs the organization
 * connection that the base exposes. The two short constructors take the logger and the registry,
 * DPAPI and DNS helpers from the runtime context and forward to the full constructors. The orgId
 * variant also passes that id on to the base. Both full constructors pass the same registry path,
 * so hub and organization data come from one place.
 */
namespace Intel.Alrovel.Windows.Core.Context.Hub
{
    using Intel.Alrovel.Utilities.Helper;
    using Intel.Alrovel.Windows.Core.Utils;
    using System;
    using Intel.Alrovel.Common.Context.Hub;
    using Intel.Alrovel.Common.Logging;

    /// <summary>
    /// Device info for the hub. All device state is read through the base class from the hub's
    /// registry key under HKLM-relative path "SOFTWARE\Intel\Intel Alrovel\Hub".
    /// </summary>
    public class HubDeviceInfo : DeviceInfoBase, IHubDeviceInfo
    {
        /// <summary>
        /// Uses the context's logger and its registry, DPAPI and DNS helpers.
        /// </summary>
        public HubDeviceInfo(ICoreRuntimeContext context)
            : this(context, context.LogManager, context.RegistryKeyHelper, context.DpapiHelper, context.DnsRecordHelper)
        {
        }

        /// <summary>
        /// Same as the context-only constructor, but it also forwards orgId to the base together
        /// with the context's helpers.
        /// </summary>
        public HubDeviceInfo(ICoreRuntimeContext context, Guid orgId)
            : this(context, orgId, context.LogManager, context.RegistryKeyHelper, context.DpapiHelper, context.DnsRecordHelper)
        {
        }

        public HubDeviceInfo(
            ICoreRuntimeContext context,
            ILoggingManager loggingManager,
            IRegistryKeyHelper registryHelper,
            IDpapiHelper dpapiHelper,
            IDnsRecordHelper dnsRecordHelper)
            : base(
                context,
                "SOFTWARE\\Intel\\Intel Alrovel\\Hub",
                loggingManager,
                registryHelper,
                dpapiHelper,
                dnsRecordHelper)
        {
            // Runs after the base constructor, so OrgConnectionInfo holds whatever the base set
            // up. When it is null nothing is logged, and the name and server URL are each logged
            // only if present.
            if (OrgConnectionInfo != null)
            {
                LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, $"{nameof(OrgConnectionInfo.OrgId)}: {OrgConnectionInfo.OrgId}");
                if (OrgConnectionInfo.OrgName != null)
                    LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, $"OrgName: {OrgConnectionInfo.OrgName}");
                if (OrgConnectionInfo.ServerUrl != null)
                    LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, $"ServerUrl: {OrgConnectionInfo.ServerUrl}");
            }
        }

        public HubDeviceInfo(
            ICoreRuntimeContext context,
            Guid orgId,
            ILoggingManager loggingManager,
            IRegistryKeyHelper registryHelper,
            IDpapiHelper dpapiHelper,
            IDnsRecordHelper dnsRecordHelper)
            : base(
                context,
                "SOFTWARE\\Intel\\Intel Alrovel\\Hub",
                orgId,
                loggingManager,
                registryHelper,
                dpapiHelper,
                dnsRecordHelper)
        {
            // Same debug logging as the constructor without orgId, here after the base has
            // received the given orgId.
            if (OrgConnectionInfo != null)
            {
                LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, $"{nameof(OrgConnectionInfo.OrgId)}: {OrgConnectionInfo.OrgId}");
                if (OrgConnectionInfo.OrgName != null)
                    LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, $"OrgName: {OrgConnectionInfo.OrgName}");
                if (OrgConnectionInfo.ServerUrl != null)
                    LoggingManager.LogMessage(LogLevel.Debug, GetType().Name, $"ServerUrl: {OrgConnectionInfo.ServerUrl}");
            }
        }
    }
}
