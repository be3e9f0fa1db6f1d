/*
 * Retries the server connection through the injected IServerReconnect and returns whether it
 * succeeded. When every attempt fails, the user is shown an OK popup with an error message before
 * false is returned.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Intel.Alrovel.UiControls.Common.PopUps;
using Intel.Alrovel.UiControls.Lang;
using Intel.Alrovel.Windows.Core.Utils;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    public class RangerConnectionChecker
    {
        private readonly IServerReconnect _serverReconnect;
        private readonly IMessagePopUpUi _messagePopUpUi;

        /// <summary>
        /// Constructor that initializes an instance of the <see cref="RangerConnectionChecker"/> class.
        /// </summary>
        /// <param name="serverReconnect"><see cref="IServerReconnect"/> instance for retrying connection to server.</param>
        /// <param name="messagePopUpUi">An instance that implements the <see cref="IMessagePopUpUi"/> interface.</param>
        public RangerConnectionChecker(IServerReconnect serverReconnect, IMessagePopUpUi messagePopUpUi)
        {
            // Both dependencies are required; null fails at construction rather than at the first
            // retry.
            _serverReconnect = serverReconnect ?? throw new ArgumentNullException(nameof(serverReconnect));
            _messagePopUpUi = messagePopUpUi ?? throw new ArgumentNullException(nameof(messagePopUpUi));
        }

        public async Task<bool> RetryConnectToServerAsync(int intervalReconnectToServerMs, int attemptsToReconnect)
        {
            // The attempt count is passed first and the interval second, the reverse of this
            // method's own parameter order.
            bool retrySuccessful = await _serverReconnect.RetryConnectToServerWithAttemptsAsync(attemptsToReconnect, intervalReconnectToServerMs);
            if (retrySuccessful)
            {
                return true;
            }

            // Only the failure path shows a message; a successful retry returns true without any
            // UI.
            _messagePopUpUi.ShowOkPopUp(StringResources.U4_Error_UnableToConnectToServerPleaseContactYourITDepartment, StringResources.U4_Pairing_ErrorConnectingToServer);

            return false;
        }
    }
}
