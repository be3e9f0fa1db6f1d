/*
 * Exposes the application's settings through an interface so callers can supply other settings.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace Intel.Alrovel.Server.BL.Wrappers
{
   public class ConfigurationManagerWrapper : IConfigurationManagerWrapper
   {
      public NameValueCollection AppSettings => ConfigurationManager.AppSettings;
   }
}
