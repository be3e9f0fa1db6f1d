using System;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Telemetry;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    /// <summary>
    /// An implementation of <see cref="ICoreRuntimeContextAdapter" />
    /// that throws <see cref="NotSupportedException" /> for all implemented methods
    /// </summary>
    public class NullCoreRuntimeContextAdapter : ICoreRuntimeContextAdapter
    {
        /// <inheritdoc />
        /// <exception cref="NotSupportedException">Thrown anytime this method is called</exception>
        public bool DoesUserAcceptPrivacyStatement()
        {
            // Every member except GetOrganizationId throws, so this adapter only works with
            // callers that never ask it for anything but the organisation.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        /// <exception cref="NotSupportedException">Thrown anytime this method is called</exception>
        public DeviceType GetDeviceType()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        /// <exception cref="NotSupportedException">Thrown anytime this method is called</exception>
        public Guid GetCurrentSessionId()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        /// <exception cref="NotSupportedException">Thrown anytime this method is called</exception>
        public Guid GetUserId()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        /// <exception cref="NotSupportedException">Thrown anytime this method is called</exception>
        public string GetDeviceName()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        /// <exception cref="NotSupportedException">Thrown anytime this method is called</exception>
        public Guid GetCoreModuleId()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public Guid GetOrganizationId()
        {
            // The single member that does not throw; Guid.Empty matches what the real adapters
            // return when no organisation is connected.
            return Guid.Empty;
        }

        public Version GetAlrovelVersion()
        {
            throw new NotSupportedException();
        }
    }
}
