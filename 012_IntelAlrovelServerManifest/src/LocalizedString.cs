/*
 * A single text in one language. MultiLanguageString.Get compares Language exactly against the
 * current culture name, then against en.
 */
namespace Intel.Alrovel.Server.Manifest
{
    using System;

    [Serializable]
    public class LocalizedString
    {
        public LocalizedString() { }

        public LocalizedString(string language, string value) 
        {
            Value = value;
            Language = language;
        }
        public string Language { get; set; }
        public string Value { get; set; }
    }
}
