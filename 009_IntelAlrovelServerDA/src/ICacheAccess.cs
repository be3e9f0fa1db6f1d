namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Marks a cache access layer over IDataAccess.
    /// </summary>
    public interface ICacheAccess
    {
    }
}
