using Intel.Alrovel.Server.LogManager;

namespace Intel.Alrovel.Server.DA
{
    /// <summary>
    /// Serve for class CacheAccess.
    /// </summary>
    public class CacheAccess : ICacheAccess
    {

        /// <summary>
        /// DataAccess property
        /// </summary>
        public IDataAccess _dataAccess { get; }

        /// <summary>
        /// CacheAccess constructor
        /// </summary>
        /// <param name="dataAccess"></param>
        public CacheAccess(IDataAccess dataAccess)
        {
            // Stored as given with no null check, and the property is getter-only, so this
            // reference is fixed for the lifetime of the instance.
            _dataAccess = dataAccess;
        }
		
		
	}
}
