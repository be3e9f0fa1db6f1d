/*
 * Device information for the client side: both constructors hand the base class a fixed client
 * registry path plus the context's registry, DPAPI and DNS record helpers, the second also passing
 * an organization Guid. Each constructor then logs whatever organization connection details the
 * base class loaded.
 */
using System;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Windows.Core.Context.Client
{
    public class ClientDeviceInfo : DeviceInfoBase, IClientDeviceInfo
    {
        /// <summary>
        /// context must be non-null because its helpers are read in the base call; OrgId is logged
        /// whenever OrgConnectionInfo exists, while OrgName and ServerUrl are logged only when set.
        /// </summary>
        public ClientDeviceInfo(ICoreRuntimeContext context, ILoggingManager loggingManager) : base(context, "SOFTWARE\\Intel\\Intel Alrovel\\Client", loggingManager, context.RegistryKeyHelper, context.DpapiHelper, context.DnsRecordHelper)
        {
            if( OrgConnectionInfo != null )
            {
                LoggingManager.LogMessage(LogLevel.Information, GetType().Name, $"{nameof(OrgConnectionInfo.OrgId)}: {OrgConnectionInfo.OrgId}");
                if (OrgConnectionInfo.OrgName != null) LoggingManager.LogMessage(LogLevel.Information, GetType().Name, $"OrgName: {OrgConnectionInfo.OrgName}");
                if (OrgConnectionInfo.ServerUrl != null) LoggingManager.LogMessage(LogLevel.Information, GetType().Name, $"ServerUrl: {OrgConnectionInfo.ServerUrl}");
            }
        }

        /// <summary>
        /// Same as the first constructor but passes orgId to the base constructor.
        /// </summary>
        public ClientDeviceInfo(ICoreRuntimeContext context, Guid orgId, ILoggingManager loggingManager) : base(context, "SOFTWARE\\Intel\\Intel Alrovel\\Client", orgId, loggingManager, context.RegistryKeyHelper, context.DpapiHelper, context.DnsRecordHelper)
        {
            if (OrgConnectionInfo != null)
            {
                LoggingManager.LogMessage(LogLevel.Information, GetType().Name, $"{nameof(OrgConnectionInfo.OrgId)}: {OrgConnectionInfo.OrgId}");
                if (OrgConnectionInfo.OrgName != null) LoggingManager.LogMessage(LogLevel.Information, GetType().Name, $"OrgName: {OrgConnectionInfo.OrgName}");
                if (OrgConnectionInfo.ServerUrl != null) LoggingManager.LogMessage(LogLevel.Information, GetType().Name, $"ServerUrl: {OrgConnectionInfo.ServerUrl}");
            }
        }
    }
}
