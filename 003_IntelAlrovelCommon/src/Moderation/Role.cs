using System;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Module.Common;
using Newtonsoft.Json;

namespace Intel.Alrovel.Common.Moderation
{
    /// <summary>
    ///     Represents a Role
    /// </summary>
    [Serializable]
    public class Role : MarshalByRefObjectBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Role" /> class.
        /// </summary>
        public Role()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="Role" /> class.
        /// </summary>
        /// <param name="roleId">The role identifier.</param>
        public Role(ModerationRole roleId)
        {
            // Features stay at their default until set by the caller, so a role built here grants
            // nothing on its own.
            ModerationRole = roleId;
        }

        /// <summary>
        ///     Gets or sets the moderation role.
        /// </summary>
        /// <value>
        ///     The moderation role.
        /// </value>
        public ModerationRole ModerationRole { get; set; }

        /// <summary>
        ///     Gets or sets the features.
        /// </summary>
        /// <value>
        ///     The features.
        /// </value>
        public Features Features { get; set; }


        /// <summary>
        ///     Activates all features.
        /// </summary>
        public void ActivateAllFeatures()
        {
            // This assignment replaces any features set before; it does not add to them. Present
            // here is also the one list that grants DisconnectOtherUsers, UpdateAvatar,
            // UpdateUsername and LockSession.
            Features = Features.SendFiles | Features.ReceiveFiles |
                       Features.RemoteView | Features.Present |
                       Features.AnnotateRemotely | Features.AnnotateLocally |
                       Features.DisconnectOtherUsers | Features.UpdateAvatar |
                       Features.UpdateUsername | Features.TakeOver | Features.LockSession;
        }
    }
}
