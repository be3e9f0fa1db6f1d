namespace Intel.Alrovel.Windows.Core.Context.Hub
{
    /// <summary>
    /// Device info of the hub, read from the hub's registry key.
    /// </summary>
    public interface IHubDeviceInfo : IDeviceInfo
    {
    }
}
