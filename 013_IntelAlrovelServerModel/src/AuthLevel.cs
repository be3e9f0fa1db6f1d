namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Enum to reprecent the authentication levels
    /// </summary>
    public enum AuthLevel
    {
        /// <summary>
        /// All
        /// </summary>
        All = 0x00,

        /// <summary>
        /// User
        /// </summary>
        User = 0x01,

        /// <summary>
        /// Device
        /// </summary>
        Device = 0x02,

        /// <summary>
        /// CloudApp
        /// </summary>
        CloudApp = 0x03,

        /// <summary>
        /// No authentication
        /// </summary>
        None = 0x04,

        /// <summary>
        /// Organization
        /// </summary>
        Org = 0x05,

        /// <summary>
        /// Organization administrator
        /// </summary>
        Admin = 0x06,

        /// <summary>
        /// System administrator
        /// </summary>
        SystemAdmin = 0x07,

        /// <summary>
        /// API key
        /// </summary>
        APIKey = 0x08,

        /// <summary>
        /// Partner
        /// </summary>
        Partner = 0x09,

        /// <summary>
        /// Mobile token
        /// </summary>
        MobileToken = 0x0A,

        /// <summary>
        /// Composite
        /// </summary>
        Composite = 0x0B,

        /// <summary>
        /// Component token
        /// </summary>
        ComponentToken = 0x0C,

        /// <summary>
        /// Directory and direct
        /// </summary>
        DirectoryAndDirect = 0x0D,

        /// <summary>
        /// Client or moderator
        /// </summary>
        ClientOrMod = 0x0E,

        /// <summary>
        /// Module list
        /// </summary>
        ModuleList = 0x0F,

        /// <summary>
        /// A user's device (its Token), apart from User: the meeting routes take it
        /// </summary>
        UserToken = 0x10,

        // Other spellings that callers use for the levels above.
        DeviceToken = Device,
        App = CloudApp,
        Cloud = CloudApp,
        NoAuth = None,
        Anonymous = None,
        OrgLevel = Org,
        Organization = Org,
        OrganizationToken = Org,
        OrganizationAdmin = Admin,
        UserAdmin = Admin,
        ServiceLevel = APIKey
    }
}
