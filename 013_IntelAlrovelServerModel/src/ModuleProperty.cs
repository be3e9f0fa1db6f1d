/*
 * Holds one property name and value of a module, with the user and time of its last update.
 */
namespace Intel.Alrovel.Server.Model
{
    public class ModuleProperty
    {
        public string moduleId { get; set; }

        public string alrovelModuleId { get; set; }

        public string propertyName { get; set; }

        public string propertyValue { get; set; }

        public string lastUserUpdate { get; set; }

        /// <summary>
        /// Nullable, so a property may lack an update time.
        /// </summary>
        public long? lastDatetimeUpdate { get; set; }

        public string CredentialsModuleId { get; set; }
    }
}
