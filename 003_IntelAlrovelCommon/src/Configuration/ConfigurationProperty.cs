/*
 * Ties a key/value configuration entry to its module id and, optionally, to a credentials module
 * id. As a MarshalByRefObject it crosses AppDomain boundaries by reference.
 */
using System;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Common.Configuration
{
    public class ConfigurationProperty : MarshalByRefObject
    {
        public Guid ModuleId { get; set; }
        public KeyValuePair Property { get; set; }
        public Guid CredentialsModuleId { get; set; }

        public ConfigurationProperty()
        {
        }

        /// <summary>
        /// Leaves CredentialsModuleId at its default Guid value.
        /// </summary>
        public ConfigurationProperty(Guid moduleId, KeyValuePair kv)
        {
            ModuleId = moduleId;
            Property = kv;
        }

        public ConfigurationProperty(Guid moduleId, KeyValuePair kv, Guid credentialsModuleId)
        {
            this.ModuleId = moduleId;
            Property = kv;
            this.CredentialsModuleId = credentialsModuleId;
        }
    }
}
