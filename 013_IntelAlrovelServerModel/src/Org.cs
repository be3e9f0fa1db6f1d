/*
 * Describes an organization by id, name, description, management permission level, optional
 * creation time and free-trial availability.
 */
using System;

namespace Intel.Alrovel.Server.Model
{
    public class Org
    {
        public string OrgId { get; set; }

        public string OrgName { get; set; }

        public string OrgDescription { get; set; }

        public int OrgManagementPermissionLevel { get; set; }

        public Int64? CreationDatetime { get; set; }

        public bool IsFreeTrialAvailable { get; set; }
    }
}
