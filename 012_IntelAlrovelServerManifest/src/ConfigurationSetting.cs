/*
 * One configurable setting: a key, localized labels, a ConfigurationSettingType, optional unit and
 * select options, a default value, a validation pattern, whether empty is allowed, and a related
 * credentials module id.
 */
namespace Intel.Alrovel.Server.Manifest
{
    using System;
    using System.Collections.ObjectModel;

    [Serializable]
    public class ConfigurationSetting
    {
        public string KeyName { get; set; }
        public MultiLanguageString Name { get; set; }
        public MultiLanguageString Description { get; set; }

        public ConfigurationSettingType Type { get; set; }

        public MultiLanguageString UnitType { get; set; }
        public Collection<TypeValue> SelectOptions { get; set; }

        public string DefaultValue { get; set; }
        public string Regex { get; set; }
        public bool AllowEmpty { get; set; }

        public string CredentialsModuleId { get; set; }
    }
}
