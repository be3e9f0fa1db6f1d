namespace Intel.Alrovel.Server.Manifest
{
    using System;

    [Serializable]
    public enum ConfigurationSettingType
    {
        /// <summary>
        /// New members should go at the end to keep the numbers of stored values.
        /// </summary>
        String, Number, Bool,
        /// <summary>
        /// String stored in the UCD
        /// </summary>
        Credential,
        SingleSelect,
        MultiSelect
    }
}
