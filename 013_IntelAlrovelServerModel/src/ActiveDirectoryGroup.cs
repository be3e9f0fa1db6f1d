/*
 * Pairs an Active Directory group name with a role id, both held as plain strings.
 */
namespace Intel.Alrovel.Server.Model
{
    public class ActiveDirectoryGroup
    {
        public string GroupName { get; set; }
        public string RoleId { get; set; }
    }
}
