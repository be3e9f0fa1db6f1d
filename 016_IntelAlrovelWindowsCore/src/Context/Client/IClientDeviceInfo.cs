namespace Intel.Alrovel.Windows.Core.Context.Client
{
    /// <summary>
    /// Device info of the client, read from the client's registry key.
    /// </summary>
    public interface IClientDeviceInfo : IDeviceInfo
    {
    }
}
