namespace Intel.Alrovel.ClientLauncher.Core
{
	/// <summary>
	/// The connection values the launcher keeps per organization; their names are the registry
	/// value names under the organization's key.
	/// </summary>
	public interface IConnectionInfo
	{
		string Email { get; set; }
	}
}
