using System;
using Intel.Alrovel.Common.Context.Hub;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    /// <summary>
    /// Implementation of <see cref="ICoreRuntimeContextAdapter" /> for either
    /// hub process or hub core module's context
    /// </summary>
    public class HubCoreRuntimeContextAdapter : ICoreRuntimeContextAdapter
    {
        private readonly HubCoreRuntimeContext _hubCoreRuntimeContext;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="hubCoreRuntimeContext">A <see cref="HubCoreRuntimeContext" />
        /// reference</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="hubCoreRuntimeContext" /> is 
        /// null</exception>
        public HubCoreRuntimeContextAdapter(HubCoreRuntimeContext hubCoreRuntimeContext)
        {
            _hubCoreRuntimeContext = hubCoreRuntimeContext ?? throw new ArgumentNullException(nameof(hubCoreRuntimeContext));
        }

        /// <inheritdoc cref="ICoreRuntimeContextAdapter.DoesUserAcceptPrivacyStatement" />
        public bool DoesUserAcceptPrivacyStatement()
        {
            // Read before the mode, although the mode decides first whether acceptance matters.
            bool? privacyAccepted = GetPrivacyStatementAccepted();

            PrivacyMode privacyMode = GetPrivacyMode();
            // Disabled always denies. Enabled denies only when acceptance is recorded as false.
            // When no acceptance value can be read, and in any other mode, the result is true.
            if ((privacyMode == PrivacyMode.Disabled) || (privacyMode == PrivacyMode.Enabled && privacyAccepted.HasValue && !privacyAccepted.Value))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the privacy mode out of the context
        /// </summary>
        /// <returns>Retrieved value of a privacy mode.</returns>
        protected virtual PrivacyMode GetPrivacyMode()
        {
            PrivacyMode privacyMode = _hubCoreRuntimeContext.PrivacyMode;
            return privacyMode;
        }

        /// <summary>
        /// Gets the indicator within the context whether privacy statement has been accepted
        /// </summary>
        /// <returns>Retrieved value of a privacy statement acceptance</returns>
        protected virtual bool? GetPrivacyStatementAccepted()
        {
            var privacyAccepted = _hubCoreRuntimeContext.DeviceInfo?.OrgConnectionInfo?.PrivacyStatementAccepted;
            return privacyAccepted;
        }

        /// <summary>
        /// Fixed, because this adapter only ever serves hub contexts.
        /// </summary>
        public DeviceType GetDeviceType()
        {
            return DeviceType.Hub;
        }

        /// <inheritdoc cref="ICoreRuntimeContextAdapter.GetCurrentSessionId" />
        public Guid GetCurrentSessionId()
        {
            // Casts the session context without a null check, so it throws if the context is not a
            // hub session or has no hub info yet.
            return ((IHubSessionContext)_hubCoreRuntimeContext.SessionContext).MyHubInfo.SessionId;
        }

        public Guid GetUserId()
        {
            return ((IHubSessionContext)_hubCoreRuntimeContext.SessionContext).MyHubInfo.Id;
        }

        public string GetDeviceName()
        {
            // Unlike the ID getters, a missing session or hub info gives an empty name instead of
            // throwing.
            return ((IHubSessionContext)_hubCoreRuntimeContext.SessionContext)?.MyHubInfo?.Name ?? string.Empty;
        }

        /// <inheritdoc cref="ICoreRuntimeContextAdapter.GetCoreModuleId" />
        public Guid GetCoreModuleId()
        {
            // Fixed identifier for the hub core module; the client adapter returns a different
            // one.
            return new Guid("16273cb9-27c4-4db1-9ceb-dd981323b6a2");
        }

        /// <inheritdoc cref="ICoreRuntimeContextAdapter.GetOrganizationId" />
        public Guid GetOrganizationId()
        {
            // Guid.Empty when the device has no organisation connection.
            return _hubCoreRuntimeContext?.DeviceInfo?.OrgConnectionInfo?.OrgId ?? Guid.Empty;
        }

        /// <inheritdoc cref="ICoreRuntimeContextAdapter.GetAlrovelVersion" />
        public Version GetAlrovelVersion()
        {
            return ((IHubSessionContext)_hubCoreRuntimeContext.SessionContext).MyHubInfo.AlrovelVersion;
        }
    }
}
