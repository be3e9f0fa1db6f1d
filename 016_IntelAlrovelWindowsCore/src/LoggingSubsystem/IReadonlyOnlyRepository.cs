/*
 * Enumerates entities for reading; covariance lets derived-entity repositories stand in.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    public interface IReadonlyOnlyRepository<out T> where T : Entity
    {
        IEnumerable<T> GetEntities();
    }
}
