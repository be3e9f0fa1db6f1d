/*
 * Pairs a node id with an org unit name.
 */
namespace Intel.Alrovel.Server.Model
{
    public class OrgUnitModel
    {
        public string NodeId { get; set; }

        public string OrgUnitName { get; set; }

    }
}
