/*
 * Reads values from the application's configuration through the static ConfigurationManager,
 * exposing them behind IConfigurationManagerWrapper. Each method is a direct pass-through with no
 * caching or validation of its own.
 */
using System.Configuration;
using System.Linq;

namespace Intel.Alrovel.Server.Maintenance.BL.Wrappers
{
    public class ConfigurationManagerWrapper : IConfigurationManagerWrapper
    {
        public string GetAppSettingValue(string appSettingsKey) => ConfigurationManager.AppSettings[appSettingsKey];
        
        public ConnectionStringSettings GetConnectionString(string connectionStringName) => ConfigurationManager.ConnectionStrings[connectionStringName];
        
        /// <summary>
        /// The LINQ Contains compares keys case-sensitively.
        /// </summary>
        public bool AppSettingExist(string appSettingsKey) => ConfigurationManager.AppSettings.AllKeys.Contains(appSettingsKey);

        public string GetEmailFromConfigurationFile()
        {
            // Opens the executable's configuration file and casts the mailSettings group. The
            // conditional access returns null when that group is absent.
            var smtpSettings = (System.Net.Configuration.MailSettingsSectionGroup)ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSectionGroup("system.net/mailSettings");
            return smtpSettings?.Smtp.From;
        }
    }
}
