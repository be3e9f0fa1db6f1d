/*
 * Lets consumers read app settings, connection strings and the SMTP sender address without calling
 * static configuration directly.
 */
using System.Configuration;

namespace Intel.Alrovel.Server.Maintenance.BL.Wrappers
{
    public interface IConfigurationManagerWrapper
    {
        string GetAppSettingValue(string appSettingsKey);

        ConnectionStringSettings GetConnectionString(string connectionStringName);

        bool AppSettingExist(string appSettingsKey);

        string GetEmailFromConfigurationFile();
    }
}
