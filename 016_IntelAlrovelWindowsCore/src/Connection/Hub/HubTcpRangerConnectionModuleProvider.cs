/*
 * Factory for HubTcpRangerConnectionModule. The constructor captures the message-sender factory,
 * the logging manager and the listener-wrapper provider once, and rejects null for each of them.
 * Each call to Create then combines these shared dependencies with the ranger service the caller
 * passes in. Every module built by one provider therefore uses the same three dependency
 * instances.
 */
using System;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Wrappers;
using Intel.Alrovel.Windows.Core.Connection.Ranger;

namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
    public class HubTcpRangerConnectionModuleProvider : IHubTcpRangerConnectionModuleProvider
    {
        private readonly ITcpMessageSenderFactory _tcpMessageSenderFactory;
        private readonly ILoggingManager _loggingManager;
        private readonly ITcpListenerWrapperProvider _tcpListenerWrapperProvider;

        public HubTcpRangerConnectionModuleProvider(
            ITcpMessageSenderFactory tcpMessageSenderFactory,
            ILoggingManager loggingManager,
            ITcpListenerWrapperProvider tcpListenerWrapperProvider)
        {
            _tcpMessageSenderFactory = tcpMessageSenderFactory ?? throw new ArgumentNullException(nameof(tcpMessageSenderFactory));
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            _tcpListenerWrapperProvider = tcpListenerWrapperProvider ?? throw new ArgumentNullException(nameof(tcpListenerWrapperProvider));
        }

        /// <summary>
        /// Returns a new module on every call; a null rangerService throws before any module is
        /// constructed.
        /// </summary>
        public HubTcpRangerConnectionModule Create(IRangerService rangerService)
        {
            return new HubTcpRangerConnectionModule(
                rangerService ?? throw new ArgumentNullException(nameof(rangerService)),
                _tcpMessageSenderFactory,
                _loggingManager,
                _tcpListenerWrapperProvider);
        }
    }
}
