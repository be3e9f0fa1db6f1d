/*
 * Wraps the Active Directory forest of the current context in a new ForestWrapper on each call.
 */
using System.DirectoryServices.ActiveDirectory;

namespace Intel.Alrovel.Utilities.Wrappers
{
    public class ForestWrapperProvider : IForestWrapperProvider
    {
        public virtual IForestWrapper GetCurrentForest()
        {
            return new ForestWrapper(Forest.GetCurrentForest());
        }
    }
}
