namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    /// <summary>
    /// Defines a handler for persisting log entities.
    /// </summary>
    /// <typeparam name="TRepository">Repository type.</typeparam>
    public interface IRepositoryHandler<in TRepository, in TEntity> : IWriteOnlyRepository<TEntity>
        where TRepository : IWriteOnlyRepository<TEntity>
        where TEntity : Entity
    {
        /// <summary>
        /// Adds a repository to the handler.
        /// </summary>
        /// <param name="repository">Repository to add.</param>
        IRepositoryHandler<TRepository, TEntity> AddRepository(TRepository repository);
    }
}
