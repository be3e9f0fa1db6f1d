namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    /// <summary>
    /// A store that is written and read, such as the upload caches.
    /// </summary>
    public interface IRepository<T> : IWriteOnlyRepository<T>, IReadOnlyRepository<T> where T : Entity
    {
    }
}
