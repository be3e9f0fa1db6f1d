/*
 * Decides on the hub which session users may moderate and which features each may use, keeping
 * roles on the UserInfo objects in SessionContext.Users. Moderator credentials are checked against
 * IRangerService with the hub's pairing token. OnConfigurationLoaded copies ModerationMode and
 * SessionPreviewStatus from the profile into the session context, and the other methods branch on
 * that mode. Promotion requests go through the Enhanced or legacy pairing path: in
 * SpecialUserIsModerator mode they verify credentials or else send a moderation request, and in
 * other modes they fall back to AuthenticateModerator. Role changes are reported through
 * OnUserModeratorRoleChanged, and some paths also queue a UserInfoChanged command.
 */
using System;
using System.Linq;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Connection.Ranger;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Utils;
using JetBrains.Annotations;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Moderation;

namespace Intel.Alrovel.Windows.Core.Moderation.Hub
{
    /// <inheritdoc cref="IHubModerationManager " />
    public class HubModerationManager : IHubModerationManager
    {
        #region Fields

        [NotNull] private readonly IRangerService _rangerService;
        /// <summary>
        /// Maps a ModerationRole to a role whose Features flags IsFeatureAuthorized tests.
        /// </summary>
        [NotNull] private readonly LocalRoleFactory _roleFactory;
        [NotNull] private readonly IHubCoreRuntimeContext _hubCoreRuntimeContext;

        #endregion

        #region .ctor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rangerService"></param>
        /// <param name="hubCoreRuntimeContext"></param>
        public HubModerationManager(IRangerService rangerService, IHubCoreRuntimeContext hubCoreRuntimeContext)
        {
            _rangerService = rangerService;
            _roleFactory = new LocalRoleFactory();
            _hubCoreRuntimeContext = hubCoreRuntimeContext;
        }

        #endregion

        #region Implementation of IHubModerationManager

        /// <summary>
        /// Messages from the core id are always allowed, and unknown senders are refused. Only the
        /// two moderated modes consult the role's feature flags; under NoModerators or any other
        /// mode a known user gets every feature. Example: an Attendee in AnyUserIsModerator gets
        /// true only if the Attendee role's Features contains the requested flag.
        /// </summary>
        public bool IsFeatureAuthorized(Guid sourceId, Features feature)
        {
            if (sourceId.Equals(MessageConstants.CoreId))
            {
                return true;
            }

            var userInfo = FindUser(sourceId);

            if (userInfo == null)
            {
                return false;
            }

            switch (_hubCoreRuntimeContext.SessionContext.ModerationMode)
            {
                case ModerationMode.AnyUserIsModerator:
                case ModerationMode.SpecialUserIsModerator:
                    var role = _roleFactory.Get(userInfo.ModeratorRole);
                    return role.Features.HasFlag(feature);
            }
            return true;
        }

        /// <summary>
        /// Enhanced pairing check: the email, nonce and sha256 are sent with the hub's pairing
        /// token. Any exception is logged and counts as not a moderator.
        /// </summary>
        public bool ValidateModeratorPermission(string email, string nonce, string sha256)
        {
            try
            {

                return _rangerService.VerifyModerator(email, nonce, _hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.PairingToken, sha256);
            }
            catch (Exception exception)
            {
                _hubCoreRuntimeContext.LogManager.LogException(nameof(HubModerationManager), exception.Message, exception);

                return false;
            }
        }

        /// <summary>
        /// Legacy check using a single moderation token; an exception also yields false.
        /// </summary>
        public bool ValidateModeratorPermission(string moderationToken)
        {
            try
            {

                return _rangerService.VerifyModeratorLegacy(moderationToken, _hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.PairingToken);
            }
            catch (Exception exception)
            {
                _hubCoreRuntimeContext.LogManager.LogException(nameof(HubModerationManager), exception.Message, exception);

                return false;
            }
        }

        /// <summary>
        /// Under AnyUserIsModerator the user is made an Attendee only if a moderator already
        /// exists; otherwise its role is left unchanged. Under SpecialUserIsModerator the role
        /// comes from the pairing-mode credential check. The role is written to userInfo even when
        /// sendInfoChanged is false; only the UserInfoChanged command and the feature module update
        /// are skipped then.
        /// </summary>
        public void CheckModerator(UserInfo userInfo, string moderationToken, bool sendInfoChanged = true)
        {
            // Built up front but sent only from the two moderated branches.
            var commandUserInfoChanged = new UserInfoChanged(_hubCoreRuntimeContext.CommandSerializer);

            switch (_hubCoreRuntimeContext.SessionContext.ModerationMode)
            {
                case ModerationMode.NoModerators:

                    break;

                case ModerationMode.AnyUserIsModerator:

                    // Scans all current users, so the result depends on whether userInfo itself is
                    // already in Users.
                    if (_hubCoreRuntimeContext.SessionContext.Users.Any(x => x.ModeratorRole == ModerationRole.Moderator))
                    {
                        userInfo.ModeratorRole = ModerationRole.Attendee;
                        commandUserInfoChanged.UserInfo = userInfo;
                        if (sendInfoChanged)
                        {
                            SendCoreCommand(commandUserInfoChanged);
                            OnUserModeratorRoleChanged(userInfo);
                        }
                    }

                    break;

                case ModerationMode.SpecialUserIsModerator:

                    // Enhanced pairing verifies the credentials carried on the user (Email,
                    // Nounce, Token); legacy pairing uses the moderationToken argument instead.
                    if (_hubCoreRuntimeContext.ClientPairingMode == PairingMode.Enhanced)
                    {
                        userInfo.ModeratorRole = ValidateModeratorPermission(userInfo.Email, userInfo.Nounce, userInfo.Token) ? ModerationRole.Moderator : ModerationRole.Attendee;
                    }
                    else
                    {
                        userInfo.ModeratorRole = ValidateModeratorPermission(moderationToken) ? ModerationRole.Moderator : ModerationRole.Attendee;
                    }


                    commandUserInfoChanged.UserInfo = userInfo;
                    if (sendInfoChanged)
                    {
                        SendCoreCommand(commandUserInfoChanged);
                        OnUserModeratorRoleChanged(userInfo);
                    }

                    break;
            }
        }

        /// <summary>
        /// Only a current Moderator may change another user's role. When the source is unknown
        /// (UnknownUserId) or not a moderator (None), the result from IsUserInRole is returned as
        /// is.
        /// </summary>
        public RoleResult PromoteUserToRole(Guid sourceId, Guid targetUserId, ModerationRole intendedRole)
        {
            RoleResult roleResult = IsUserInRole(sourceId, out var userInfo);

            if (!roleResult.Success || roleResult.Status != RoleResultStatus.Success)
            {
                return roleResult;
            }

            // A moderator cannot change its own role this way, so it can neither step down nor be
            // demoted through this call.
            if (sourceId.Equals(targetUserId))
            {
                roleResult.Success = false;
                roleResult.Status = RoleResultStatus.NotAuthorized;
                return roleResult;
            }

            var targetUser = FindUser(targetUserId);

            if (targetUser == null)
            {
                roleResult.Success = false;
                roleResult.Status = RoleResultStatus.UnknownUserId;
                return roleResult;
            }

            // The target's new role is stored and announced to feature modules. The command built
            // below serves in the loop only to compare ids against the target.
            targetUser.ModeratorRole = intendedRole;
            _hubCoreRuntimeContext.SessionContext.UpdateUser(targetUser);

            var commandUserInfoChanged = new UserInfoChanged(_hubCoreRuntimeContext.CommandSerializer) { UserInfo = targetUser };

            OnUserModeratorRoleChanged(targetUser);

            // Every other user still at None is moved to Attendee and announced with its own
            // UserInfoChanged command. Example: A (source, Moderator), B (target), C (None) gives
            // B the intended role and makes C an Attendee, while A keeps Moderator.
            foreach (var user in _hubCoreRuntimeContext.SessionContext.Users)
            {
                if (!commandUserInfoChanged.UserInfo.Id.Equals(user.Id))
                {
                    if (user.ModeratorRole == ModerationRole.None)
                    {
                        user.ModeratorRole = ModerationRole.Attendee;
                        var cmdUserInfoChanged = new UserInfoChanged(_hubCoreRuntimeContext.CommandSerializer) { UserInfo = user };
                        SendCoreCommand(cmdUserInfoChanged);
                        OnUserModeratorRoleChanged(user);
                    }
                }
            }
            return roleResult;
        }

        /// <summary>
        /// Both handlers leave userInfo null when the user is unknown. They differ only in how
        /// credentials are checked and how the moderation request is sent.
        /// </summary>
        public RoleResult PromoteMeToModerator(Guid sourceId, string moderationToken, string email, out UserInfo userInfo)
        {
            RoleResult roleResult;

            if (_hubCoreRuntimeContext.ClientPairingMode == PairingMode.Enhanced) // Ranger-Based
            {
                roleResult = ProcessRequestBecomeModeratorInEnhancedPairingMode(sourceId, out userInfo);
            }
            else // In case of Legacy Pairing Mode
            {
                roleResult = ProcessRequestBecomeModeratorInLegacyPairingMode(sourceId, moderationToken, email, out userInfo);
            }

            return roleResult;
        }

        /// <summary>
        ///  Handling RequestModerator Command From Client in Enhanced Pairing Mode
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        private RoleResult ProcessRequestBecomeModeratorInEnhancedPairingMode(Guid sourceId, out UserInfo userInfo)
        {
            // Starts as a failure with status None, which is what is returned for an unknown user
            // or a request status that no case handles.
            RoleResult roleResult = new RoleResult { Success = false, Status = RoleResultStatus.None };

            if (_hubCoreRuntimeContext.SessionContext.ModerationMode == ModerationMode.SpecialUserIsModerator)
            {
                userInfo = FindUser(sourceId);

                if (userInfo == null)
                {
                    return roleResult;
                }

                string email = userInfo.Email;
                string nounce = userInfo.Nounce;
                string token = userInfo.Token;

                // Backslashes in the name are doubled before it goes into the request.
                string userName = userInfo?.Name?.Replace(@"\", @"\\");

                // A verified user becomes Moderator at once. Otherwise a request carrying the
                // user's email and name goes to the service, and the user's role stays as it was.
                if (ValidateModeratorPermission(email, nounce, token))
                {
                    roleResult = UserIsModerator(userInfo);
                }
                else // To generate Moderation Request
                {
                    _hubCoreRuntimeContext.LogManager.LogMessage(LogLevel.Info, nameof(HubModerationManager), "Moderator not valid");

                    int status = _rangerService.RequestBecomeModerator(_hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.PairingToken,
                                                                       new System.Collections.Generic.List<KeyValuePair> { new KeyValuePair("email", email), new KeyValuePair("name", userName) });

                    // Status 200 gives Status Success with Success false, so callers can tell this
                    // case from an immediate promotion, where both are true. Any other status
                    // keeps the None result.
                    switch (status)
                    {
                        case 1003: // Reached Daily Limit For Sending Moderation Requests
                            _hubCoreRuntimeContext.LogManager.LogMessage(LogLevel.Info, nameof(HubModerationManager), "Moderator request limit reached");
                            roleResult.Status = RoleResultStatus.RequestPerDayReached;
                            roleResult.Success = false;
                            break;
                        case 200:
                            roleResult.Status = RoleResultStatus.Success;
                            roleResult.Success = false;
                            break;
                    }
                }

                return roleResult;
            }
            else
            {
                // Outside SpecialUserIsModerator no credentials are checked. AuthenticateModerator
                // grants the role only in AnyUserIsModerator when no moderator exists yet.
                roleResult = AuthenticateModerator();

                if (!roleResult.Success)
                {
                    userInfo = null;
                    return roleResult;
                }

                userInfo = UpdateUserRoleToModerator(sourceId, ref roleResult);

                return roleResult;
            }
        }

        /// <summary>
        /// Routine To Set Specific User to Moderator Role
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        private RoleResult UserIsModerator(UserInfo userInfo)
        {
            // Stores the role in the session and notifies feature modules; no UserInfoChanged
            // command is queued here.
            RoleResult roleResult = new RoleResult();
            _hubCoreRuntimeContext.LogManager.LogMessage(LogLevel.Info, nameof(HubModerationManager), "Moderator Validated");
            userInfo.ModeratorRole = ModerationRole.Moderator;

            _hubCoreRuntimeContext.SessionContext.UpdateUser(userInfo);

            OnUserModeratorRoleChanged(userInfo);

            roleResult.Status = RoleResultStatus.Success;
            roleResult.Success = true;
            return roleResult;
        }

        /// <summary>
        ///  Handling RequestModerator Command From Client in Legacy Pairing Mode
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="moderationToken"></param>
        /// <param name="email"></param>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        private RoleResult ProcessRequestBecomeModeratorInLegacyPairingMode(Guid sourceId, string moderationToken, string email, out UserInfo userInfo)
        {
            // Same flow as the enhanced handler, except that a null or empty moderationToken skips
            // verification and goes straight to the legacy request with the given email.
            RoleResult roleResult = new RoleResult { Success = false, Status = RoleResultStatus.None };

            if (_hubCoreRuntimeContext.SessionContext.ModerationMode == ModerationMode.SpecialUserIsModerator)
            {
                userInfo = FindUser(sourceId);

                if (userInfo == null)
                {
                    return roleResult;
                }

                if (!string.IsNullOrEmpty(moderationToken) && ValidateModeratorPermission(moderationToken))
                {
                    roleResult = UserIsModerator(userInfo);
                }
                else // To generate Moderation Request
                {
                    _hubCoreRuntimeContext.LogManager.LogMessage(LogLevel.Info, nameof(HubModerationManager), "Moderator not valid");

                    int status = _rangerService.RequestBecomeModeratorLegacy(_hubCoreRuntimeContext.DeviceInfo.OrgConnectionInfo.PairingToken, email);

                    switch (status)
                    {
                        case 1003: // Reached Daily Limit for sending moderation requests
                            _hubCoreRuntimeContext.LogManager.LogMessage(LogLevel.Info, nameof(HubModerationManager), "Moderator request limit reached");
                            roleResult.Status = RoleResultStatus.RequestPerDayReached;
                            roleResult.Success = false;
                            break;
                        case 200: 
                            roleResult.Status = RoleResultStatus.Success;
                            roleResult.Success = false;
                            break;
                    }
                }

                return roleResult;
            }
            else
            {
                roleResult = AuthenticateModerator();

                if (!roleResult.Success)
                {
                    userInfo = null;
                    return roleResult;
                }

                userInfo = UpdateUserRoleToModerator(sourceId, ref roleResult);

                return roleResult;
            }
        }


        /// <summary>
        /// ModerationMode is assigned before the preview status is derived from it. If a step
        /// throws, the exception is logged; when the first read fails, neither value changes, and
        /// when the second fails, only the mode is updated.
        /// </summary>
        public void OnConfigurationLoaded(object sender, EventArgs e)
        {
            try
            {
                // Retrieve moderation mode and update session context
                var profileModerationMode = GetModeratedModeFromProfile();

                _hubCoreRuntimeContext.SessionContext.ModerationMode = profileModerationMode;

                // Retrieve session preview status and update session context
                _hubCoreRuntimeContext.SessionContext.SessionPreviewStatus = GetSessionPreviewStatusFromProfile(profileModerationMode);
            }
            catch (Exception exception)
            {
                _hubCoreRuntimeContext.LogManager.LogException(GetType().Name, "At OnConfigurationLoaded", exception);
            }
        }

        /// <summary>
        /// Acts only in AnyUserIsModerator, when the leaving user was a Moderator and no Moderator
        /// remains among the session users. In that case every remaining user is reset to None,
        /// stored and announced to feature modules.
        /// </summary>
        public void OnUserDisconnected(object sender, UserInfo e)
        {
            switch (_hubCoreRuntimeContext.SessionContext.ModerationMode)
            {
                case ModerationMode.AnyUserIsModerator:

                    if (_hubCoreRuntimeContext.SessionContext.Users.All(x => x.ModeratorRole != ModerationRole.Moderator) && e.ModeratorRole == ModerationRole.Moderator)
                    {
                        foreach (var user in _hubCoreRuntimeContext.SessionContext.Users.ToList())
                        {
                            user.ModeratorRole = ModerationRole.None;
                            _hubCoreRuntimeContext.SessionContext.UpdateUser(user);
                            OnUserModeratorRoleChanged(user);
                        }
                    }

                    break;
            }
        }

        #endregion

        #region Private Methods

        private void SendCoreCommand(CommandBase command)
        {
            Message message = command.ToMessage();

            _hubCoreRuntimeContext.MessageRouter.TryEnqueueMessage(message);
        }

        /// <summary>
        /// Asks FeatureModuleManager to resend the status of supported modules for this user after
        /// its role changed.
        /// </summary>
        private void OnUserModeratorRoleChanged(UserInfo userInfo)
        {
            _hubCoreRuntimeContext.FeatureModuleManager.TrySendModuleStatusChangedOfSupportedModules(userInfo);
        }

        /// <summary>
        /// Get Session Moderation Mode From Profile
        /// </summary>
        /// <returns></returns>
        private ModerationMode GetModeratedModeFromProfile()
        {
            // The profile's long value is turned into text and parsed as a ModerationMode, and a
            // failed parse yields NoModerators. Enum.TryParse also accepts integer text that
            // matches no named value, and such a mode falls through every switch in this class.
            var moderationMode = Enum.TryParse(CommonProcedures.GetHubConfigurationLongPropertyValue("ModerationMode").ToString(), out ModerationMode mode) ? mode : ModerationMode.NoModerators;
            return moderationMode;
        }

        /// <summary> Tries to retrieve session preview status configuration from profile, otherwise returns a default value </summary>
        /// <returns> Session preview status configuration according to profile </returns>
        private SessionPreviewStatus GetSessionPreviewStatusFromProfile(ModerationMode profileModerationMode)
        {
            // The preview status is read only in SpecialUserIsModerator mode; every other mode
            // forces Disabled. A missing property or a value that does not parse logs a warning
            // and also gives Disabled.
            if (profileModerationMode != ModerationMode.SpecialUserIsModerator)
            {
                return SessionPreviewStatus.Disabled;
            }

            KeyValuePair sessionPreviewStatus = _hubCoreRuntimeContext.ConfigurationManager.GetCoreProperty("SessionPreviewStatus");

            var returnValue = SessionPreviewStatus.Disabled;
            if (sessionPreviewStatus != null && Enum.TryParse(sessionPreviewStatus.Value, out SessionPreviewStatus sessionPreviewStatusValue))
            {
                returnValue = sessionPreviewStatusValue;
            }
            else
            {
                _hubCoreRuntimeContext.LogManager.LogMessage(LogLevel.Warn, GetType().Name,
                    "At GetSessionPreviewStatusFromProfile, " +
                    $"Invalid value found in profile for {nameof(SessionPreviewStatus)}: {sessionPreviewStatus}." +
                    $"{Environment.NewLine}Loading default value: {returnValue}.");
            }

            return returnValue;

        }

        /// <summary>
        /// To Handle Other Moderator Assignments Without Ranger Interaction
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        private RoleResult AuthenticateModerator()
        {
            // Grants the role only in AnyUserIsModerator when no user is a Moderator yet. In every
            // other mode the result stays a failure with status None.
            var roleResult = new RoleResult { Success = false, Status = RoleResultStatus.None };

            switch (_hubCoreRuntimeContext.SessionContext.ModerationMode)
            {
                case ModerationMode.AnyUserIsModerator:

                    if (!ThereAreAnyOtherModerators())
                    {
                        roleResult.Status = RoleResultStatus.Success;
                        roleResult.Success = true;
                    }

                    break;
            }

            return roleResult;
        }

        private bool ThereAreAnyOtherModerators()
        {
            // Locks the Users collection itself, the same object FindUser locks on.
            lock (_hubCoreRuntimeContext.SessionContext.Users)
            {
                return _hubCoreRuntimeContext.SessionContext.Users.Any(userInfo => userInfo.ModeratorRole == ModerationRole.Moderator);
            }
        }

        /// <summary>
        /// Unlike PromoteUserToRole, the other users moved from None to Attendee are stored with
        /// UpdateUser, but no UserInfoChanged command is queued for them. roleResult is passed by
        /// ref so that an unknown user can turn the caller's earlier success into UnknownUserId.
        /// </summary>
        private UserInfo UpdateUserRoleToModerator(Guid sourceId, ref RoleResult roleResult)
        {
            UserInfo userInfo = FindUser(sourceId);

            if (userInfo == null)
            {
                roleResult.Status = RoleResultStatus.UnknownUserId;
                roleResult.Success = false;
                return null;
            }

            userInfo.ModeratorRole = ModerationRole.Moderator;
            
            _hubCoreRuntimeContext.SessionContext.UpdateUser(userInfo);

            var commandUserInfoChanged = new UserInfoChanged(_hubCoreRuntimeContext.CommandSerializer) { UserInfo = userInfo };

            OnUserModeratorRoleChanged(userInfo);

            foreach (var user in _hubCoreRuntimeContext.SessionContext.Users.ToList())
            {
                if (!commandUserInfoChanged.UserInfo.Id.Equals(user.Id))
                {
                    if (user.ModeratorRole == ModerationRole.None)
                    {
                        user.ModeratorRole = ModerationRole.Attendee;
                        _hubCoreRuntimeContext.SessionContext.UpdateUser(user);
                        OnUserModeratorRoleChanged(user);
                    }
                }
            }

            return userInfo;
        }

        private UserInfo FindUser(Guid sourceId)
        {
            lock (_hubCoreRuntimeContext.SessionContext.Users)
            {
                // FirstOrDefault gives null for an unknown id, and every caller checks for it.
                return _hubCoreRuntimeContext.SessionContext.Users.FirstOrDefault(userInfo => userInfo.Id.Equals(sourceId));
            }
        }


        /// <summary>
        /// Tests only for the Moderator role. Unknown users give UnknownUserId and known
        /// non-moderators give status None, both with Success false.
        /// </summary>
        private RoleResult IsUserInRole(Guid sourceId, out UserInfo userInfo)
        {
            RoleResult roleResult = new RoleResult();

            userInfo = FindUser(sourceId);

            if (userInfo == null)
            {
                roleResult.Success = false;
                roleResult.Status = RoleResultStatus.UnknownUserId;
                return roleResult;
            }

            if (userInfo.ModeratorRole != ModerationRole.Moderator)
            {
                roleResult.Success = false;
                roleResult.Status = RoleResultStatus.None;
                return roleResult;
            }

            roleResult.Success = true;
            roleResult.Status = RoleResultStatus.Success;

            return roleResult;
        }

        #endregion
    }
}
