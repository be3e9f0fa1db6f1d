using System;
using Intel.Alrovel.Common.Context.Client;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    /// <summary>
    /// An implementation of <see cref="ICoreRuntimeContextAdapter" />
    /// for client process, room client, tray process or client core 
    /// module's context
    /// </summary>
    public class ClientCoreRuntimeContextAdapter : ICoreRuntimeContextAdapter
    {
        private readonly ClientCoreRuntimeContext _clientCoreRuntimeContext;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clientCoreRuntimeContext">A reference to <see cref="ClientCoreRuntimeContext" /></param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="clientCoreRuntimeContext" /> is
        /// <code>null</code></exception>
        public ClientCoreRuntimeContextAdapter(ClientCoreRuntimeContext clientCoreRuntimeContext)
        {
            _clientCoreRuntimeContext = clientCoreRuntimeContext ?? throw new ArgumentNullException(nameof(clientCoreRuntimeContext));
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
            PrivacyMode privacyMode = _clientCoreRuntimeContext.PrivacyMode;
            return privacyMode;
        }

        /// <summary>
        /// Gets the indicator within the context whether privacy statement has been accepted
        /// </summary>
        /// <returns>Retrieved value of a privacy statement acceptance</returns>
        protected virtual bool? GetPrivacyStatementAccepted()
        {
            var privacyAccepted = _clientCoreRuntimeContext.DeviceInfo?.OrgConnectionInfo?.PrivacyStatementAccepted;
            return privacyAccepted;
        }

        /// <inheritdoc cref="ICoreRuntimeContextAdapter.GetDeviceType" />
        public DeviceType GetDeviceType()
        {
            // Fixed, because this adapter serves client-side contexts, including the tray process
            // and room client.
            return DeviceType.Client;
        }

        /// <inheritdoc cref="ICoreRuntimeContextAdapter.GetCurrentSessionId" />
        public Guid GetCurrentSessionId()
        {
            // Casts the session context without a null check, so it throws if the context is not a
            // client session or has no user info yet.
            return ((IClientSessionContext)_clientCoreRuntimeContext.SessionContext).MyUserInfo.SessionId;
        }

        /// <inheritdoc cref="ICoreRuntimeContextAdapter.GetUserId" />
        public Guid GetUserId()
        {
            return ((IClientSessionContext)_clientCoreRuntimeContext.SessionContext).MyUserInfo.Id;
        }

        /// <inheritdoc cref="ICoreRuntimeContextAdapter.GetDeviceName" />
        public string GetDeviceName()
        {
            // A missing session or user info gives an empty name instead of throwing, unlike the
            // ID getters.
            return ((IClientSessionContext)_clientCoreRuntimeContext.SessionContext)?.MyUserInfo?.Name ?? string.Empty;
        }

        /// <inheritdoc cref="ICoreRuntimeContextAdapter.GetOrganizationId" />
        public Guid GetOrganizationId()
        {
            // Guid.Empty when the device has no organisation connection.
            return _clientCoreRuntimeContext?.DeviceInfo?.OrgConnectionInfo?.OrgId ?? Guid.Empty;
        }

        /// <inheritdoc cref="ICoreRuntimeContextAdapter.GetCoreModuleId" />
        public Guid GetCoreModuleId()
        {
            // Fixed identifier for the client core module; the hub adapter returns a different
            // one.
            return new Guid("1afb986d-ddf7-476e-bf64-70cb170731fd");
        }

        public Version GetAlrovelVersion()
        {
            // Throws in the same cases as GetCurrentSessionId.
            return ((IClientSessionContext)_clientCoreRuntimeContext.SessionContext).MyUserInfo.AlrovelVersion;
        }
    }
}
