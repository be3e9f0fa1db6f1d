using System;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.DA.Wrappers;
using Intel.Alrovel.Server.Model;

namespace Intel.Alrovel.Server.BL
{
   /// <summary>
   /// Subscriptions of an org, and the server's clock that devices and apps set theirs by. A subscription is
   /// stored with its activation id before any org has it; an org activates it once, before it expires, and then
   /// holds its quantity until then.
   /// </summary>
   public class SubscriptionService
   {
      private readonly IData _data;

      public SubscriptionService(IData data)
      {
         _data = data;
      }

      private IDataAccess DataAccess => _data as IDataAccess ?? _data.GetDbDataAccess();

      /// <summary>
      /// The server's time, UTC epoch milliseconds.
      /// </summary>
      public long GetCurrentServerTime()
      {
         return new DateTimeDataAccessWrapper().CurrentMillis();
      }

      public PaginatedData<AlrovelCloudSubscription> GetSubscriptionsByOrgId(string orgId, string sort, bool? ascend, string query, int? page, int? limit)
      {
         return DataAccess.GetSubscriptionByOrgId(OrgGuid(orgId), sort, ascend, query, page, limit);
      }

      /// <summary>
      /// The org's subscription of that id.
      /// </summary>
      public AlrovelCloudSubscription GetSubscription(string orgId, string id)
      {
         var org = OrgGuid(orgId);
         if (!Guid.TryParse(id, out var subscriptionId))
            throw new ApiException(ApiError.InvalidValue);
         var subscription = DataAccess.GetSubscriptionId(subscriptionId);
         if (subscription == null || subscription.OrgId != org)
            throw new ApiException(ApiError.NotFound);
         return subscription;
      }

      /// <summary>
      /// Gives the org the subscription of the activation id, if no org has it yet and it has not expired; returns
      /// the subscription's id.
      /// </summary>
      public string ActivateSubscription(string orgId, AlrovelCloudSubscription subscriptionModel)
      {
         if (subscriptionModel == null)
            throw new ApiException(ApiError.MissingParameter);
         subscriptionModel.OrgId = OrgGuid(orgId);
         subscriptionModel.ValidateActivate();
         var stored = DataAccess.GetSubscriptionByActivationId(subscriptionModel);
         if (stored == null)
            throw new ApiException(ApiError.SubscriptionActivationIdNotExists);
         if (stored.IsActive)
            throw new ApiException(ApiError.SubscriptionActivationAlreadyActive);
         if (stored.ExpirationDate <= GetCurrentServerTime())
            throw new ApiException(ApiError.SubscriptionExpired);
         var id = DataAccess.ActivateCloudSubscription(subscriptionModel);
         if (string.IsNullOrEmpty(id))
            throw new ApiException(ApiError.SubscriptionActivationIdNotExists);
         return id;
      }

      /// <summary>
      /// How many hubs the org's active subscriptions allow and how many it has, until when; with the peer-to-peer
      /// PINs in use when asked for them.
      /// </summary>
      public AlrovelCloudSubscriptionQuantity GetSubscriptionQuantity(string orgId, bool isPeerToPeerPinRequest)
      {
         return _data.GetSubscriptionQuantityByOrg(new AlrovelCloudSubscription { OrgId = OrgGuid(orgId) }, isPeerToPeerPinRequest);
      }

      private static Guid OrgGuid(string orgId)
      {
         if (!Guid.TryParse(orgId, out var org))
            throw new ApiException(ApiError.InvalidOrgId);
         return org;
      }
   }
}
