using System;

namespace Intel.Alrovel.Server.BL.Models
{
   /// <summary>
   /// The moderation requests sent for one e-mail address, kept by the moderator routes: at most MaxRequests a day;
   /// the count starts again a day after the first request.
   /// </summary>
   public class LimitModerationRequest
   {
      public const int MaxRequests = 3;

      public DateTime FirstRequestUtc { get; private set; } = DateTime.UtcNow;

      public int Requests { get; private set; }

      /// <summary>
      /// Counts a request; true when it is one too many for the day.
      /// </summary>
      public bool ReachedMaxRequestOrCompleteDay()
      {
         if (DateTime.UtcNow - FirstRequestUtc >= TimeSpan.FromDays(1))
         {
            FirstRequestUtc = DateTime.UtcNow;
            Requests = 0;
         }
         return ++Requests > MaxRequests;
      }
   }
}
