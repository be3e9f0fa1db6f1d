/*
 * Accepts single entities or batches; contravariance lets Entity writers serve subtypes.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    public interface IWriteOnlyRepository<in T> where T : Entity
    {
        void Write(T entity);
        void Write(IEnumerable<T> entities);
    }
}
