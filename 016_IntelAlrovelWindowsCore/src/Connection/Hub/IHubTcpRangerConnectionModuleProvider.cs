using Intel.Alrovel.Windows.Core.Connection.Ranger;

namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
    /// <summary>
    /// Provides the classes that will actually do the Work with these interfaces
    /// Its a advanced Factory! :-) 
    /// </summary>
    public interface IHubTcpRangerConnectionModuleProvider
    {
        /// <summary>
        /// Instantiates a one of these critters
        /// </summary>
        /// <param name="rangerService"></param>
        /// <returns></returns>
        HubTcpRangerConnectionModule Create(IRangerService rangerService);
    }
}
