/*
 * Read side of a repository: hands back the stored entities of type T.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    public interface IReadOnlyRepository<out T> where T : Entity
    {
        IEnumerable<T> GetEntities();
    }
}
