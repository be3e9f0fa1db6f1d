using System.Collections.Specialized;

namespace Intel.Alrovel.Server.BL.Wrappers
{
   public interface IConfigurationManagerWrapper
   {
      NameValueCollection AppSettings { get; }
   }
}
