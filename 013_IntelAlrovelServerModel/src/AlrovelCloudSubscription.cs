using System;
using System.Linq;

namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Alrovel Cloud Subscription
    /// </summary>
    public class AlrovelCloudSubscription
    {
        /// <summary>
        /// Activation id
        /// </summary>
        public Guid ActivationId { get; set; }

        /// <summary>
        /// Subscription is active?
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Organization id
        /// </summary>
        public Guid OrgId { get; set; }

        /// <summary>
        /// Subscription id
        /// </summary>
        public Guid SubscriptionId { get; set; }

        /// <summary>
        /// Is this subscription managed using management url and management blob?
        /// </summary>
        public bool IsManaged { get; set; }

        /// <summary>
        /// Management url
        /// </summary>
        public string ManagementUrl { get; set; }

        /// <summary>
        /// Management blob
        /// </summary>
        public string ManagementBlob { get; set; }

        /// <summary>
        /// Sku Id
        /// </summary>
        public String SkuId { get; set; }

        /// <summary>
        /// Name associated with the SKU
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Description of the SKU
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Subscription type (See SubscriptionType)
        /// </summary>
        public int SubscriptionType { get; set; }

        /// <summary>
        /// Quantity of the Subscripiton Type
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// Activation date
        /// </summary>
        public long ActivationDate { get; set; }

        /// <summary>
        /// Expriation date
        /// </summary>
        public long ExpirationDate { get; set; }

        /// <summary>
        /// Termination date
        /// </summary>
        public long TerminationDate { get; set; }

        /// <summary>
        /// Automatic license renewal
        /// </summary>
        public bool IsRenewalEnabled { get; set; }

        /// <summary>
        /// Validate properties and throws exception if there is an error
        /// </summary>
        public void Validate()
        {
            // An empty subscription id is reported as a missing parameter, not an invalid value,
            // so a default-constructed instance fails here before any other rule is checked.
            if (SubscriptionId == Guid.Empty)
            {
                throw new ApiException(ApiError.MissingParameter);
            }

            // Only the two SubscriptionType values 0 and 1 pass; any other integer, such as 2 or
            // -1, fails, even though the property is a plain int.
            if (!new int[] { 0, 1 }.Contains(SubscriptionType))
                throw new ApiException(ApiError.SubscriptionInvalidType);

            // Per-hub subscriptions skip the quantity check entirely, so a quantity of 0 or 10000
            // is accepted for them.
            if (SubscriptionType != (int)Model.SubscriptionType.CloudServicePerHub)
            {
                // The range is inclusive: 1 and 500 pass, 0 and 501 fail.
                if (Quantity < 1 || Quantity > 500) throw new ApiException(ApiError.SubscriptionInvalidQuantity);
            }

            // The management url is required only when managed; the management blob is never
            // checked.
            if (IsManaged)
            {
                if (string.IsNullOrWhiteSpace(ManagementUrl))
                    throw new ApiException(ApiError.SubscriptionManagementUrlEmpty);
            }
        }

        /// <summary>
        /// Validates activate properties for throwing exceptions.
        /// </summary>
        public void ValidateActivate()
        {
            // Activation checks are separate from Validate, so Validate does not check
            // ActivationId or OrgId, and ValidateActivate does not check the type, quantity or
            // url.
            if (ActivationId == Guid.Empty)
                throw new ApiException(ApiError.SubscriptionActivationIdInvalid);
            if (OrgId == Guid.Empty)
                throw new ApiException(ApiError.MissingParameter);
        }
    }
}
