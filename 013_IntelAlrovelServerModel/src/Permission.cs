using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Represents a permission in the auth table
    /// </summary>
    public class Permission
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Permission()
        {
            // Explicit defaults; a LevelId of 0 maps to PermLevel.None.
            Name = null;
            Key = null;
            Id = null;
            LevelId = 0;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key">Permission key</param>
        /// <param name="level">LevelId</param>
        public Permission(string key, PermLevel level)
        {
            // Id and Name stay null with this constructor.
            Key = key;
            LevelId = (int)level;
        }

        /// <summary>
        /// Gets the unique Id
        /// </summary>
        [Key]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the permission name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets PermLevel id
        /// </summary>
        public int LevelId { get; set; }

        /// <summary>
        /// Gets PermLevels
        /// </summary>
        [IgnoreDataMember]
        public PermLevel Level
        {
            get
            {
                // Only 1 and 2 are recognised; any other LevelId maps to None.
                if (LevelId == 2)
                    return PermLevel.Write;
                if (LevelId == 1)
                    return PermLevel.Read;
                return PermLevel.None;
            }
        }

        /// <summary>
        /// Compares two LevelIds
        /// </summary>
        /// <param name="perm"></param>
        /// <returns>bool</returns>
        public bool Compare(Permission perm)
        {
            // Throws NullReferenceException when perm is null.
            if (Key != perm.Key)
                return false;

            // A higher or equal level satisfies the check. Example: Write meets a Read
            // requirement, but Read does not meet Write.
            return (Level >= perm.Level);
        }

        /// <summary>
        /// Checks whether this permission satisfies any permission in the list
        /// </summary>
        /// <param name="perms"></param>
        /// <returns></returns>
        public bool CompareList(List<Permission> perms)
        {
            // Returns false for an empty list and throws when the list is null.
            foreach (var p in perms)
                if (Key == p.Key && Level >= p.Level) return true;

            return false;
        }
    }
}
