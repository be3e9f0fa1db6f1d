namespace Intel.Alrovel.Common.Manifest
{
    /// <summary>
    /// Defines the setting type for a configuration setting when the ConfigurationSetting widget is used.
    /// </summary>
    [System.SerializableAttribute()]
    public enum ConfigurationSettingType
    {

        /// <summary>
        /// string
        /// </summary>
        String,

        /// <summary>
        /// number
        /// </summary>
        Number,

        /// <summary>
        /// bool
        /// </summary>
        Bool,

        /// <summary>
        /// credential
        /// </summary>
        Credential,

        /// <summary>
        /// Select one of several choices from a drop down
        /// </summary>
        SingleSelect,

        /// <summary>
        /// Only used with SingleSelect. Represents the .NET type object[] when deserialized.
        /// </summary>
        MultiSelect,
    }

}
