/*
 * One option in ConfigurationSetting.SelectOptions: an integer index and a localized name.
 */
namespace Intel.Alrovel.Server.Manifest
{
    using System;

    [Serializable]
    public class TypeValue
    {
        public int Index { get; set; }
        public MultiLanguageString Name { get; set; }
    }
}
