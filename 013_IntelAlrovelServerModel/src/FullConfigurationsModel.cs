/*
 * Describes a configuration version by id and name, with its modules and in-use flag.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Server.Model
{
    public class FullConfigurationsModel
    {
        public string VersionId { get; set; }

        public string VersionName { get; set; }

        /// <summary>
        /// Defaults to -1 so an unset value differs from any assigned value such as 0.
        /// </summary>
        public int IsHub { get; set; } = -1;
        public bool InUse { get; set; }

        public List<FullModuleModel> Modules { get; set; }
    }

}
