/*
 * Declares three enums that report the outcome of a pin request, a pin lookup and a meeting search
 * by id. Most members carry a Description attribute holding readable text for that value.
 */
using System.ComponentModel;

namespace Intel.Alrovel.Windows.Core.Connection.Ranger
{
    /// <summary>
    /// Values run without gaps from 0 to 12, and Success is zero, so an unassigned RequestPinResult
    /// reads as Success.
    /// </summary>
    public enum RequestPinResult
    {
        [Description("Success")]
        Success = 0,
        [Description("The Org Id doesn't exist")]
        UnknownOrgId = 1,
        [Description("Invalid set of IP Address and Listen Port")]
        InvalidIpPortSet = 2,
        [Description("Invalid IP v4 Address")]
        InvalidIpV4 = 3,
        [Description("Invalid IP v4 ListenPort")]
        InvalidIpV4Port = 4,
        [Description("Invalid IP v6 Address")]
        InvalidIpV6 = 5,
        [Description("Invalid IP v6 ListenPort")]
        InvalidIpV6Port = 6,
        [Description("The value of the property is incorrect")]
        WrongBodyPropertyValue = 7,
        [Description("Unauthorized")]
        Unauthorized = 8,
        [Description("Error while trying RequestPin.")]
        ServiceError = 9,
        [Description("There was a problem with the pin expiration time")]
        BadPinExpirationTime = 10,
        [Description("Unknown response")]
        UnknownResponse = 11,
        /// <summary>
        /// Null here is 12, while both other enums use -1 for Null, so compare Null values only
        /// within one enum type.
        /// </summary>
        [Description("Server response null")]
        Null = 12,
    }

    /// <summary>
    /// No member is zero, so default(PinLookUpResult) holds 0, which names no member.
    /// </summary>
    public enum PinLookUpResult
    {
        [Description("Success at both servers (V3 and V4)")]
        SuccessAtServersV3AndV4 = -400,
        [Description("Success at V3")]
        SuccessAtV3 = -200,
        [Description("Server responded Null")]
        Null = -1,
        [Description("One or more parameters are missing")]
        MissingParameter = 1,
        [Description("The Org Id doesn't exist")]
        InvalidOrgId = 2,
        /// <summary>
        /// SuccessAtV4's description reads only "Success", unlike the V3 members beside it.
        /// </summary>
        [Description("Success")]
        SuccessAtV4 = 200,
        [Description("An internal error has ocurred")]
        InternalError = 500,
        [Description("The device long token doesn't exist")]
        DeviceLongTokenDoesNotExist = 806,
        [Description("The pin is invalid")]
        InvalidPin = 812,
        [Description("The device is not enabled")]
        DeviceIsNotEnabled = 818
    }

    /// <summary>
    /// No member here has a Description attribute, and NotFound is zero, so a default value reads
    /// as NotFound.
    /// </summary>
    public enum SearchMeetingByIdResult
    {
        Null = -1,
        NotFound = 0,
        FoundAtV4 = 1,
        FoundAtV3 = 2,
        FoundAtServersV3AndV4 = 3
    }
}
