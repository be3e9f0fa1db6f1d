/*
 * Text in several languages, resolved against the current culture.
 */
namespace Intel.Alrovel.Server.Manifest
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;

    [Serializable]
    public class MultiLanguageString
    {
        public MultiLanguageString()
        {
            Strings = new Collection<LocalizedString>();
        }
        /// <summary>
        /// Tags the given text as en, so Get returns it under any culture.
        /// </summary>
        public MultiLanguageString(string s)
        {
            Strings = new Collection<LocalizedString>();
            Strings.Add(new LocalizedString("en", s));
        }
        public Collection<LocalizedString> Strings { get; set; }

        /// <summary>
        /// The comparison is exact and case-sensitive: under de-DE an entry tagged de is skipped
        /// and the en entry is returned. With no en entry, the result is an empty string.
        /// </summary>
        public string Get()
        {
            var cultureName = CultureInfo.CurrentCulture.Name;
            foreach (LocalizedString target in Strings)
            {
                if (target.Language == cultureName)
                    return target.Value;
            }
            foreach (LocalizedString target in Strings)
            {
                if (target.Language == "en")
                    return target.Value;
            }
            return "";
        }
    }
}
