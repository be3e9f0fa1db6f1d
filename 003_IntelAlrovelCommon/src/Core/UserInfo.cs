/*
 * Holds one user's profile and session data, and raises UserInfoUpdated after every property
 * assignment, even when the value is unchanged. The ModeratorRole setter also keeps Role in step
 * by setting its moderation role and loading its features from LocalRoleFactory. CompareTo orders
 * users by Id. Clone builds a new instance through the public setters, rebuilding the avatar, its
 * size rectangle, the role and the version as new objects while assigning the other values as they
 * are.
 */
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Moderation;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Intel.Alrovel.Common.Core
{
    [Serializable]
    public class UserInfo : IComparable
    {
        /// <summary>
        /// Keeps the event's delegate list out of binary serialization, so subscribers are neither
        /// written nor restored with the data.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler UserInfoUpdated;

        public Guid Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // Fires only after the field is stored, so handlers that read the property see the
                // new value.
                UserInfoUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public UserLocation Location
        {
            get { return _location; }
            set
            {
                _location = value;
                UserInfoUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public string Name { get { return _name; } set { _name = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); } }

        public string Initials { get { return _initials; } set { _initials = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); } }

        public string Email { get { return _email; } set { _email = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); } }

        public AlrovelImage Avatar { get { return _avatar; } set { _avatar = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); } }

        public bool IsPresenting
        {
            get { return _isPresenting; }
            set { _isPresenting = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); }
        }

        public ModerationRole ModeratorRole
        {
            get { return _moderatorRole; }
            set
            {
                _moderatorRole = value;
                // The Role is created on first use, so setting ModeratorRole never dereferences a
                // null role.
                if (_role == null)
                {
                    _role = new Role();
                }

                _role.ModerationRole = value;
                // Features are replaced with those of a role newly built by the factory for this
                // moderation role, dropping any features set earlier. _role is changed directly,
                // so only the single event below is raised.
                _role.Features = new LocalRoleFactory().Get(value).Features;
                UserInfoUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes the version to JSON as a string such as "1.2.3" and reads it back from that form.
        /// </summary>
        [JsonConverter(typeof(VersionConverter))]
        public System.Version AlrovelVersion
        {
            get { return _alrovelVersion; }
            set { _alrovelVersion = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); }
        }

        public string OsVersion { get { return _osVersion; } set { _osVersion = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); } }

        public Os Os { get { return _os; } set { _os = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); } }

        public VerificationProvider VerificationProvider
        {
            get { return _verificationProvider; }
            set { _verificationProvider = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Excluded from JSON in both directions, as are Nounce and Token below.
        /// </summary>
        [JsonIgnore]
        public Guid ReconnectId
        {
            get { return _reconnectId; }
            set { _reconnectId = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); }
        }

        public Guid SessionId
        {
            get { return _sessionId; }
            set { _sessionId = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); }
        }

        public Role Role { get { return _role; } set { _role = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); } }
        
        [JsonIgnore]
        public string Nounce { get { return _nounce; } set { _nounce = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); } }

        [JsonIgnore]
        public string Token { get { return _token; } set { _token = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); } }

        public bool SupportsPreview { get { return _supportsPreview; } set { _supportsPreview = value; UserInfoUpdated?.Invoke(this, EventArgs.Empty); } }

        private Guid _id;
        private UserLocation _location;
        private string _name;
        private string _initials;
        private string _email;
        private AlrovelImage _avatar;
        private bool _isPresenting;
        private ModerationRole _moderatorRole;
        private System.Version _alrovelVersion;
        private string _osVersion;
        private Os _os;
        private VerificationProvider _verificationProvider;
        [JsonIgnore]
        private Guid _reconnectId;
        private Guid _sessionId;
        private Role _role;
        [JsonIgnore]
        private string _nounce;
        [JsonIgnore]
        private string _token;
        private bool _supportsPreview;

        /// <summary>
        /// Sorts by Id. A null or a non-UserInfo argument returns -1, so this instance sorts before
        /// it.
        /// </summary>
        public int CompareTo(Object obj)
        {
            var other = obj as UserInfo;

            return other != null ? Id.CompareTo(other.Id) : -1;
        }

        public UserInfo Clone()
        {
            return CustomDeepClone();
        }

        /// <summary>
        /// Initializer assignments run in order, so ModeratorRole first builds a factory-based Role
        /// and the later Role assignment replaces it with the copy of this user's role. Moving Role
        /// above ModeratorRole would leave the clone with factory features instead. The new
        /// instance has no handlers, so the events raised here reach no one.
        /// </summary>
        private UserInfo CustomDeepClone()
        {
            UserInfo clonedUserInfo = new UserInfo
            {
                Id = Id,
                Name = Name,
                Email = Email,
                Initials = Initials,
                IsPresenting = IsPresenting,
                OsVersion = OsVersion,
                Token = Token,
                Nounce = Nounce,
                SupportsPreview = SupportsPreview,
                ModeratorRole = ModeratorRole,
                Os = Os,
                VerificationProvider = VerificationProvider,
                Location = Location,
                ReconnectId = ReconnectId,
                SessionId = SessionId,
                Avatar = CloneAvatar(),
                Role = CloneRole(),
                AlrovelVersion = CloneVersion()
            };

            return clonedUserInfo;
        }

        /// <summary>
        /// A null avatar stays null. Data and DataType are assigned as they are, and Size is
        /// rebuilt as a new rectangle with the same height, width, X and Y.
        /// </summary>
        private AlrovelImage CloneAvatar()
        {
            if (Avatar == null)
            {
                return null;
            }
            else
            {
                AlrovelImage unicloned = new AlrovelImage
                {
                    Data = Avatar.Data,
                    DataType = Avatar.DataType
                };

                if (Avatar.Size == null)
                {
                    unicloned.Size = null;
                    return unicloned;
                }
                else
                {
                    AlrovelDisplayRect display = new AlrovelDisplayRect()
                    {
                        Height = Avatar.Size.Height,
                        Width = Avatar.Size.Width,
                        X = Avatar.Size.X,
                        Y = Avatar.Size.Y
                    };
                    unicloned.Size = display;
                }
                return unicloned;
            }
        }

        /// <summary>
        /// Returns a new Role with the same ModerationRole and the same Features value assigned as
        /// is. A null Role stays null.
        /// </summary>
        private Role CloneRole()
        {
            if (Role == null)
            {
                return null;
            }
            else
            {
                Role role = new Role
                {
                    Features = Role.Features,
                    ModerationRole = Role.ModerationRole
                };

                return role;
            }
        }

        /// <summary>
        /// Rebuilds the version by parsing its own string form, which keeps the same number of
        /// components. For example, 1.2.3 gives "1.2.3" and parses back to 1.2.3 with Revision
        /// still -1.
        /// </summary>
        private System.Version CloneVersion()
        {
            if (AlrovelVersion != null)
            {
                System.Version ver = new System.Version(AlrovelVersion.ToString());
                return ver;
            }
            return null;
        }
    }
}
