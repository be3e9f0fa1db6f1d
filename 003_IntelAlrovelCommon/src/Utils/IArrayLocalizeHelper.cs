/*
 * Looks up MultiLanguageString values by key, with a variant also taking an item; installed
 * languages are set separately.
 */
using Intel.Alrovel.Server.Manifest;

namespace Intel.Alrovel.Common.Utils
{
    public interface IArrayLocalizeHelper
    {
        void SetInstalledLanguages();
        MultiLanguageString GetMultiLangArray(string key);
        MultiLanguageString GetMultiLangArrayConcat(string key, string item);
    }
}
