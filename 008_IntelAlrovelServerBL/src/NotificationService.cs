using System.Collections.Generic;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// The notifications that the admin portal shows, in a language.
   /// </summary>
   public class NotificationService
   {
      private readonly IData _data;

      public NotificationService(IData data)
      {
         _data = data;
      }

      public List<NotificationModel> GetNotificationList(string lang, bool active)
      {
         return _data.GetNotificationList(lang, active);
      }
   }
}
