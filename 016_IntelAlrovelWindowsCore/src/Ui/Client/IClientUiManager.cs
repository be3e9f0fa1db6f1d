namespace Intel.Alrovel.Windows.Core.Ui.Client
{
    /// <summary>
    /// Client UI Manager
    /// </summary>
    public interface IClientUiManager : IUiManager
    {
    }
}
