/*
 * Outcomes of a pairing-token status check, including when the server cannot be reached.
 */
namespace Intel.Alrovel.ClientLauncher
{
	public enum ClientPairingTokenStatus
	{
		Active,
		Inactive,
		Expired,
		Invalid,
		OrgIdNotFound,
		MissingParameter,
		UnknownResponse,
		NoResponse
	}
}
