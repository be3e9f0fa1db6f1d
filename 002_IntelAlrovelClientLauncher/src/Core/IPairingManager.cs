/*
 * Contract for requesting a pairing token by email and checking its status, with an event that
 * fires when pairing finishes; disposing stops polling.
 */
namespace Intel.Alrovel.ClientLauncher.Core
{
	using System;

	using Intel.Alrovel.Windows.Core.Connection.Ranger;

	public interface IPairingManager : IDisposable
	{
		event EventHandler PairingProcessFinished;
		bool AuthTokenRequestingTimerEnable { set; }
		GetAuthorizationTokenResult GetAuthorizationToken(string email);
		ClientPairingTokenStatus CheckAuthorizationTokenStatus();
	}
}
