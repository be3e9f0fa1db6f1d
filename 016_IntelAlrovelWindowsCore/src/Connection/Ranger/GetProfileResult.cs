using System.ComponentModel;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    /// <summary>
    /// Enum describing possible return values of the GetProfile binding.
    /// </summary>
    public enum GetProfileResult
    {
        /// <summary>   Success. </summary>
        [Description("Success")]
        Success,

        /// <summary>   Incorrect number of parameters. </summary>
        [Description("One or more parameters are missing")]
        WrongNumberParameters,

        /// <summary>   OrgId does not exist. </summary>
        [Description("The Org Id doesn't exist")]
        UnknownOrgId,

        /// <summary>   Long token does not exist. </summary>
        [Description("The device long token doesn't exist")]
        UnknownLongToken,

        /// <summary>   Error while trying to GetProfile. </summary>
        [Description("Error while trying to GetProfile.")]
        ServiceError,

        /// <summary>   Unknown response. </summary>
        [Description("Unknown response")]
        UnknownResponse,

        /// <summary>   Server response null. </summary>
        [Description("Server response null")]
        Null,

        /// <summary>   Server response the device isnt authorized. </summary>
        [Description("Server response the device isnt authorized")]
        ConfigurationNeeded       
    }
}
