/*
 * Gives read access to configuration: per-module properties by module id or key, common
 * properties, a loaded flag, and events raised when configuration, modules or common properties
 * load or change.
 */
using System;
using System.Collections.Generic;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Common.Configuration
{
    public interface IConfigurationManager
    {
        event EventHandler ConfigurationLoaded;

        event EventHandler ConfigurationUpdated;

        event EventHandler ModulesUpdated;

        event EventHandler CommonPropertiesUpdated;

        bool IsConfigurationLoaded { get; }

        List<ConfigurationProperty> GetModuleProperties(Guid moduleId);

        ConfigurationProperty GetModuleProperty(Guid moduleId, string key);

        List<KeyValuePair> GetCommonProperties();

        KeyValuePair GetCommonProperty(string key);
    }
}
