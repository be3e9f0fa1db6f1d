using System.ComponentModel;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    /// <summary>
    /// Enum describing possible return values of the GetProfileUpdateDate binding.
    /// </summary>
    public enum GetProfileUpdateDateResult
    {
        /// <summary>   Profile Updated. </summary>
        [Description("Profile updated")]
        ProfileUpdated,

        /// <summary>   Profile Not Updated. </summary>
        [Description("Profile not updated")]
        ProfileNotUpdated,

        /// <summary>   OrgId does not exist. </summary>
        [Description("The Org Id doesn't exist")]
        UnknownOrgId,

        /// <summary>   Long token does not exist. </summary>
        [Description("The device long token doesn't exist")]
        UnknownLongToken,

        /// <summary>   Error while trying to GetProfileUpdateDate. </summary>
        [Description("Error while trying to GetProfileUpdateDate.")]
        ServiceError,

        /// <summary>   Unknown response. </summary>
        [Description("Unknown response")]
        UnknownResponse,

        /// <summary>   Server response null. </summary>
        [Description("Server response null")]
        Null
    }
}
