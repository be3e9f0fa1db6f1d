/*
 * Wraps one OrgUnits string value.
 */
namespace Intel.Alrovel.Server.Model
{
    public class DeviceOrgUnits
    {
        public string OrgUnits { get; set; }
    }
}
