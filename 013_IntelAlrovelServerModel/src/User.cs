namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    ///     Model representing the user (User table)
    /// </summary>
    public class User
    {
        /// <summary>
        ///     Gets or sets the id.
        /// </summary>
        /// <value>
        ///     The id.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        ///     Gets or sets the user identifier.
        /// </summary>
        /// <value>
        ///     The user identifier.
        /// </value>
        public string UserId { get; set; }

        /// <summary>
        ///     Gets or sets the email.
        /// </summary>
        /// <value>
        ///     The email.
        /// </value>
        public string Email { get; set; }

        /// <summary>
        ///     Gets or sets the name of the user.
        /// </summary>
        /// <value>
        ///     The name of the user.
        /// </value>
        public string UserName { get; set; }

        /// <summary>
        ///     Gets or sets the organization identifier.
        /// </summary>
        /// <value>
        ///     The organization identifier.
        public string OrgId { get; set; }

        /// <summary>
        ///     Gets or sets the role identifier.
        /// </summary>
        /// <value>
        ///     The role identifier.
        /// </value>
        public string RoleId { get; set; }

        /// <summary>
        ///     Gets or sets the name of the role.
        /// </summary>
        /// <value>
        ///     The name of the role.
        /// </value>
        public string RoleName { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the email is confirmed, default is false
        /// </summary>
        /// <value>
        ///     <c>true</c> if [email confirmed]; otherwise, <c>false</c>.
        /// </value>
        public bool EmailConfirmed { get; set; }

        /// <summary>
        ///     Gets or sets a phone number for this user.
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the phone number is confirmed, default is false
        /// </summary>
        public bool PhoneNumberConfirmed { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this account is locked out, can not be used to sign in
        /// </summary>
        public bool LockStatus { get; set; }

        /// <summary>
        ///     Gets or sets a discriminator value for users to differentiate the type
        /// </summary>
        public string Discriminator { get; set; }

        /// <summary>
        ///     Gets or sets the role.
        /// </summary>
        public Role Role { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance need reset.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance need reset; otherwise, <c>false</c>.
        /// </value>
        public bool NeedReset { get; set; }


        /// <summary>
        ///     Gets or sets the password that we get to validate the credentials.
        /// </summary>
        /// <value>
        ///     The password.
        /// </value>
        public string Password { get; set; }
    }
}
