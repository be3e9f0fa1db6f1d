/*
 * The client's preview state: idle, or previewing one target client.
 */
namespace Intel.Alrovel.Windows.Core.Preview.Client
{
    public enum PreviewingState
    {
        NotPreviewing = 0,
        PreviewingTargetClient = 1
    }
}
