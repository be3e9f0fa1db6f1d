using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.DA.Wrappers;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// Subscriptions of an org, and the server's clock that devices and apps set theirs by.
   /// </summary>
   public class SubscriptionService
   {
      private readonly IData _data;

      public SubscriptionService(IData data)
      {
         _data = data;
      }

      /// <summary>
      /// The server's time, UTC epoch milliseconds.
      /// </summary>
      public long GetCurrentServerTime()
      {
         return new DateTimeDataAccessWrapper().CurrentMillis();
      }
   }
}
