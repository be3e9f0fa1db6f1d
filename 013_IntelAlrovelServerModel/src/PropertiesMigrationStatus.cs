/*
 * Reports a migration outcome flag with the affected custom properties and whether each was found.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Server.Model
{
    public class PropertiesMigrationStatus
    {
        public bool MigrationStatus { get; set; }

        public List<AffectedCustomProperty> AffectedCustomProperties { get; set; }

    }
}
