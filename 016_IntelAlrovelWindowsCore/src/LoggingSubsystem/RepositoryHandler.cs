using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    /// <summary>
    /// A Repository Handler that forwards messages to registered repositories
    /// </summary>
    /// <typeparam name="TRepository">A repository type that this class can hold (a repository
    /// type must inherit <see cref="IWriteOnlyRepository{TEntity}" /></typeparam>
    /// <typeparam name="TEntity">Type of entity that this repository handler would be handling</typeparam>
    public class RepositoryHandler<TRepository, TEntity> : IRepositoryHandler<TRepository, TEntity>,
        IWriteOnlyRepository<TEntity>
        where TRepository : IWriteOnlyRepository<TEntity>
        where TEntity : Entity

    {
        /// <inheritdoc cref="IRepositoryHandler{TRepository,TEntity}.AddRepository" />
        public IRepositoryHandler<TRepository, TEntity> AddRepository(TRepository repository)
        {
            // Rejected here, because a null entry in the bag would only fail later, inside a
            // parallel write.
            if (repository == null)
            {
                throw new ArgumentNullException(nameof(repository));
            }

            // The bag keeps no order and allows duplicates, so adding the same repository twice
            // makes it receive every write twice.
            _repositories.Add(repository);

            return this;
        }

        #region Write Only Repository Implementation

        /// <inheritdoc cref="IWriteOnlyRepository{TEntity}.Write(TEntity)" />
        public void Write(TEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // Repositories are written concurrently and in no fixed order. If any of them throws,
            // the caller gets an AggregateException after the others finish, so a write can be
            // partly done.
            Parallel.ForEach(_repositories, repository => repository.Write(entity));
        }

        /// <inheritdoc cref="IWriteOnlyRepository{TEntity}.Write(IEnumerable{TEntity})" />
        public void Write(IEnumerable<TEntity> entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            // Enumerated once here, so lazy or one-pass sequences are not re-run for each
            // repository, and every repository gets the same array. An empty sequence is still
            // forwarded to every repository.
            var entityList = entities.ToArray();
            Parallel.ForEach(_repositories, repository => repository.Write(entityList));
        }

        #endregion

        #region Implementation details

        private readonly ConcurrentBag<TRepository> _repositories = new ConcurrentBag<TRepository>();

        #endregion

    }
}
