using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Permission model
    /// </summary>
    public class PermissionCacheModel
    {
        /// <summary>
        /// Permission key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Permission level Id
        /// </summary>
        public int LevelId { get; set; }
    }
}
