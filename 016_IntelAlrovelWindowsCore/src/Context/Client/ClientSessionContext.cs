/*
 * Keeps the client's view of the current session: its own user record, the lists of users and
 * hubs, and the lock, moderation and preview states, raising an event for each change. User
 * additions, removals, updates and full replacements all lock the Users collection. Updates that
 * touch the local user's id are routed through UpdateMyUserInfo, so the own record and its entry
 * in Users stay in step. MyUserInfo hands out a clone that is refreshed whenever the stored record
 * raises UserInfoUpdated. Active Directory name and e-mail loads rename the local user, and
 * OnConnectionLost resets the session states to Unlocked, None and Off.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Windows.Core.Connection;

namespace Intel.Alrovel.Windows.Core.Context.Client
{
	public class ClientSessionContext : MarshalByRefObjectBase, IClientCoreSessionContext
	{
        /// <summary>
        /// This is the injected logger used by a few methods; most other methods log through the
        /// singleton runtime context's LogManager instead.
        /// </summary>
        private readonly ILoggingManager _loggingManager;
        private LockStatus _lockStatus;
        private ModerationMode _moderationMode;
        private SessionPreviewStatus _sessionPreviewStatus;
        /// <summary>
        /// _myUserInfo is the stored record whose UserInfoUpdated event is watched, while
        /// _myUserInfoCloned is the copy that MyUserInfo returns, rebuilt on every set and on every
        /// update event.
        /// </summary>
        private UserInfo _myUserInfo;
        private UserInfo _myUserInfoCloned;

        /// <summary>
        /// Prefers the user info from the client configuration file, logging it when present, and
        /// builds one from the machine only when that value is null.
        /// </summary>
        public static UserInfo CreateMyUserInfo()
        {
            var result = ClientConfigurationFile.ConfigurationFile;
            if (result != null)
                ClientCoreRuntimeContext.Instance.LogManager?.LogMessage( LogLevel.Information, nameof(ClientSessionContext), $"At CreateMyHubInfo: {result}");

            return result ?? CreateUserInfo();
        }

	    /// <summary>
	    /// Builds the local user from the environment with id Guid.Empty, Windows as its OS and the
	    /// current user name; the e-mail comes from the device's organisation connection info when
	    /// DeviceInfo is set.
	    /// </summary>
	    private static UserInfo CreateUserInfo()
	    {
	        string osVersion;

            try
	        {
	            // Registry values that are missing or not strings become null through the as-cast.
	            // The combined "ProductName ReleaseId" text is used only when both are non-blank;
	            // otherwise Environment.OSVersion is used, which is also the result when the
	            // registry read throws.
	            var productName = ClientCoreRuntimeContext.Instance.RegistryKeyHelper.GetRegistryValue("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName", Alrovel.Utilities.Helper.RegistryKeyType.HLKM) as string;
                var releaseId = ClientCoreRuntimeContext.Instance.RegistryKeyHelper.GetRegistryValue("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ReleaseId", Alrovel.Utilities.Helper.RegistryKeyType.HLKM) as string;

                if (!string.IsNullOrWhiteSpace(productName) && !string.IsNullOrWhiteSpace(releaseId))
                    osVersion = $"{productName} {releaseId}";
                else
                    osVersion = Environment.OSVersion.ToString();
	        }
	        catch (Exception)
	        {
                osVersion = Environment.OSVersion.ToString();
            }
	        
            var myUserName = Environment.UserName;
            // An empty user name falls back to the machine name so the user still gets a readable
            // name.
            if (string.IsNullOrEmpty(myUserName))
            {
                myUserName = Environment.MachineName;
            }
            var myUserInfo = new UserInfo
            {
                Id = Guid.Empty,
                Avatar = null,
                Initials = string.Empty,
                Os = Os.Windows,
                OsVersion = osVersion,
                Email = ClientCoreRuntimeContext.Instance.DeviceInfo?.OrgConnectionInfo.Email,
                AlrovelVersion = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version,
                Name = myUserName
            };
            ClientCoreRuntimeContext.Instance.LogManager?.LogMessage( LogLevel.Information, nameof(ClientSessionContext), $"At CreateMyHubInfo: {myUserInfo}");
            return myUserInfo;
	    }

	    private IActiveDirectoryHelper ActiveDirectoryHelper { get; }
        public UserInfo MyUserInfo
        {
            // Callers receive the object produced by Clone, not the stored record. To change the
            // local user, pass the result back to UpdateMyUserInfo, as UpdateMyUserInfoNameFromAd
            // does.
            get => _myUserInfoCloned;

            private set
            {
                // Each non-null value has the change handler attached and a new clone taken; null
                // clears the clone and logs a warning.
                _myUserInfo = value;

                if (value != null)
                {
                    _myUserInfo.UserInfoUpdated += MyUserInfoOnUserInfoUpdated;
                    _myUserInfoCloned = _myUserInfo?.Clone();
                }
                else
                {
                    _myUserInfoCloned = null;
                    ClientCoreRuntimeContext.Instance.LogManager?.LogMessage(LogLevel.Warning, GetType().Name, "MyUserInfo has been set to null");
                }
            }
        }

        public Collection<UserInfo> Users { get; set; }

        public Collection<HubInfo> Hubs { get; set; }

        public LockStatus LockStatus
        {
            get => _lockStatus;

            set
            {
                var message = $"At {nameof(LockStatus)} property set from {_lockStatus} to {value}";
	            try
	            {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, message);
                    _lockStatus = value;

	                // Only Locked and Unlocked raise an event, and any other value is stored
	                // without one. The value is stored before handlers run, and exceptions from
	                // the log call or from handlers are logged rather than rethrown.
	                if (value == LockStatus.Locked)
		                SessionLocked?.Invoke(this, EventArgs.Empty);
	                else if (value == LockStatus.Unlocked)
		                SessionUnlocked?.Invoke(this, EventArgs.Empty);
	            }
	            catch (Exception exception)
	            {
		            ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, message,
			            exception);
	            }
            }
        }

        public ModerationMode ModerationMode
        {
            get => _moderationMode;

            set
            {
	            var message = $"At {nameof(ModerationMode)} property set from {_moderationMode} to {value}";
	            try
	            {
		            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, message);
		            _moderationMode = value;

		            // Handlers run synchronously on the setter's thread; any exception they throw
		            // is logged and swallowed by the catch below.
		            ModerationModeUpdated?.Invoke(this, _moderationMode);
	            }
	            catch (Exception exception)
	            {
		            ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, message,
			            exception);
	            }
            }
        }

        public SessionPreviewStatus SessionPreviewStatus
        {
            get => _sessionPreviewStatus;

            set
            {
                var message = $"At {nameof(SessionPreviewStatus)}, setting property from {_sessionPreviewStatus} to {value}";
                
                try
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, message);
                    _sessionPreviewStatus = value;
                    // Handlers run through SafeInvokeAsync, so their exceptions go to the callback
                    // rather than to this catch.
                    PreviewStatusUpdated?.SafeInvokeAsync(this, _sessionPreviewStatus, exception =>
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                            $"At {nameof(PreviewStatusUpdated)} invoked async, when property set to {_sessionPreviewStatus}.", 
                            exception);
                    });
                }
                catch (Exception exception)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, message, exception);
                    // The catch stores the value too, so it is kept even when the log call ahead
                    // of the first assignment throws.
                    _sessionPreviewStatus = value;
                }
            }
        }

        public event EventHandler<UserInfo> UserAdded;
        public event EventHandler<UserInfo> UserRemoved;
        public event EventHandler<UserInfo> UserUpdated;
        public event EventHandler<UserInfo> MyUserInfoUpdated;
	    public event EventHandler NewUsersList;
        public event EventHandler NewHubsList;
        public event EventHandler SessionLocked;
        public event EventHandler SessionUnlocked;
        public event EventHandler<ModerationMode> ModerationModeUpdated;
        public event EventHandler<SessionPreviewStatus> PreviewStatusUpdated;

        /// <summary>
        /// Both dependencies are required. The handlers attached here keep the local user's name in
        /// step with Active Directory data as it arrives, and both collections start empty.
        /// </summary>
        public ClientSessionContext(IActiveDirectoryHelper activeDirectoryHelper, ILoggingManager loggingManager)
        {
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            ActiveDirectoryHelper = activeDirectoryHelper ?? throw new ArgumentNullException(nameof(activeDirectoryHelper));

            ActiveDirectoryHelper.EmailLoaded += OnEmailLoad;
            ActiveDirectoryHelper.NameLoaded += OnNameLoad;

            Users = new Collection<UserInfo>();
            Hubs = new Collection<HubInfo>();
        }

		public void AddUser(UserInfo userToAdd)
        {
            // A null user is logged and ignored, and a user whose Id already appears in Users is
            // rejected with a warning, so this path never adds a second entry for an Id. UserAdded
            // is raised while the lock is still held.
            if (userToAdd == null)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, GetType().Name, $"At {nameof(AddUser)}, user not added. User is null");
                return;
            }

            // The lock is on Users, which ReplaceUsers refills in place, so every caller that
            // locks Users locks the same object.
            lock (Users)
            {
                if (Users.Any(x => x.Id == userToAdd.Id))
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(AddUser)}, user not added. User already exists in {nameof(Users)}");
                    return;
                }

                Users.Add(userToAdd);

                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, $"At {nameof(AddUser)}, user added." + Environment.NewLine +  "Id: " + userToAdd.Id + Environment.NewLine + "Name: " + userToAdd.Name + Environment.NewLine + "Initials: " + userToAdd.Initials + Environment.NewLine + $"Version: {userToAdd.AlrovelVersion}" + Environment.NewLine);
                UserAdded?.Invoke(this, userToAdd);
            }
        }

        public void RemoveUser(Guid userIdToRemove)
        {
            lock (Users)
            {
                // When no Id matches, FirstOrDefault yields null and Remove receives null; a false
                // result logs the warning instead of raising UserRemoved.
                var userToRemove = Users.FirstOrDefault(x => x.Id == userIdToRemove);
                if (Users.Remove(userToRemove))
                    UserRemoved?.Invoke(this, userToRemove);
                else
					ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(RemoveUser)}, unable to remove user Id: {userIdToRemove}");
            }
        }

        public void UpdateUser(UserInfo updatedUser)
        {
            lock (Users)
            {
                // The entry is replaced by position, so it keeps its place in the list; an unknown
                // Id is logged and ignored, and no event is raised.
                var userToUpdate = Users.FirstOrDefault(x => x.Id == updatedUser.Id);
                var indexOfUserToUpdate = Users.IndexOf(userToUpdate);

                if(indexOfUserToUpdate < 0)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(UpdateUser)}, user not found. Id: {updatedUser.Id}" + Environment.NewLine + "Name: " + updatedUser.Name + ".");
                    return;
                }

                Users[indexOfUserToUpdate] = updatedUser;
                var message = $"At {nameof(UpdateUser)}, user updated." + Environment.NewLine +
                              $"{nameof(updatedUser.Id)}: {updatedUser.Id}" + Environment.NewLine +
                              $"{nameof(updatedUser.Name)}: {updatedUser.Name}" + Environment.NewLine +
                              $"{nameof(updatedUser.Initials)}: {updatedUser.Initials}" + Environment.NewLine + 
                              $"{nameof(updatedUser.AlrovelVersion)}: {updatedUser.AlrovelVersion}" + Environment.NewLine + 
                              $"{nameof(updatedUser.IsPresenting)}: {updatedUser.IsPresenting}" + Environment.NewLine;
                if (updatedUser.Role != null)
                {
                    message += $"{nameof(updatedUser.Role.ModerationRole)}: {updatedUser.Role.ModerationRole}" + Environment.NewLine;
                }
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, message);

                // MyUserInfo must already be set, because its Id is read here. When the updated
                // user is the local one, UpdateMyUserInfo runs inside this lock (the Monitor lock
                // is re-entrant on the same thread) and raises MyUserInfoUpdated before
                // UserUpdated.
                if (MyUserInfo.Id == updatedUser.Id)
                    UpdateMyUserInfo(updatedUser);

                UserUpdated?.Invoke(this, updatedUser);
            }
        }

        public void UpdateMyUserInfo(UserInfo newMyUserInfo)
        {
            if (newMyUserInfo == null)
            {
                _loggingManager.LogMessage(LogLevel.Warning, GetType().Name, "At UpdateMyHubInfo, user not updated. User is null");
                return;
            }

            lock (Users)
            {
                // The own entry is located by the old id before MyUserInfo is replaced. With no
                // stored record, the comparison against a null Guid? is always false, so the index
                // is -1 and Users is left alone. For example, own id A at index 2 with new info
                // carrying id B logs the id-change warning and puts B's record at index 2.
                var userToUpdate = Users.FirstOrDefault(x => x.Id == _myUserInfo?.Id);
                var myUserHubInfoIndex = Users.IndexOf(userToUpdate);

                if (_myUserInfo != null)
                {
                    if (_myUserInfo.Id != newMyUserInfo.Id)
                        _loggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(UpdateMyUserInfo)}, {nameof(MyUserInfo)} {nameof(UserInfo.Id)} is being changed.");
                }

                // Goes through the private setter, which attaches the change handler to the new
                // record and takes a fresh clone.
                MyUserInfo = newMyUserInfo;

                if (myUserHubInfoIndex >= 0)
                    Users[myUserHubInfoIndex] = newMyUserInfo;

                MyUserInfoUpdated?.Invoke(this, newMyUserInfo);
            }
        }

        /// <summary>
        /// The signature matches EventHandler&lt;UserInfo&gt; so the method can be subscribed to a
        /// connection-lost event; the userInfo argument is not used. Each assignment raises its own
        /// events, in the order lock, moderation, preview, and any exception escaping a setter is
        /// logged.
        /// </summary>
        public void OnConnectionLost(object sender, UserInfo userInfo)
        {
            try
            {
                LockStatus = LockStatus.Unlocked;
                ModerationMode = ModerationMode.None;
                SessionPreviewStatus = SessionPreviewStatus.Off;
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, $"At {nameof(OnConnectionLost)}, session context properties cleared.");
            }
            catch (Exception e)
            {
	            ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"At {nameof(OnConnectionLost)}", e);
            }
        }

        /// <summary>
        /// The list is emptied and refilled in place, so anyone holding Users sees the new users.
        /// MyUserInfo must be non-null here.
        /// </summary>
        public void ReplaceUsers(Collection<UserInfo> newUsers)
        {
            if (newUsers == null)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(ReplaceUsers)}, {nameof(Users)} not replaced. {nameof(newUsers)} is null");
                return;
            }

            lock (Users)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, $"At {nameof(ReplaceUsers)}, {Users.Count} {nameof(Users)} will be replaced " + $"with {newUsers.Count} {nameof(newUsers)}");
                // Entries are copied exactly as given, without the duplicate-Id check that AddUser
                // applies.
                Users.Clear();
                foreach (var user in newUsers)
                    Users.Add(user);
                // Looks up the local user in the new list and, when found, makes that entry the
                // new MyUserInfo so the own record follows the incoming list; NewUsersList is
                // raised afterwards, still inside the lock.
                var myUserHubInfo = Users.FirstOrDefault(x => x.Id == MyUserInfo.Id);
                if (myUserHubInfo != null)
                    UpdateMyUserInfo(myUserHubInfo);
                NewUsersList?.Invoke(this, EventArgs.Empty);
            }
        }

        public void ReplaceHubs(Collection<HubInfo> newHubs)
        {
            if (newHubs == null)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(ReplaceHubs)}, {nameof(Hubs)} not replaced. {nameof(newHubs)} is null");
                return;
            }

            lock (Hubs)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, $"At {nameof(ReplaceHubs)}, {Hubs.Count} {nameof(Hubs)} will be replaced " + $"with {newHubs.Count} {nameof(newHubs)}");
                // The old collection is emptied before being swapped out.
                Hubs.Clear();
                // After the swap, Hubs is the caller's collection itself, so later changes the
                // caller makes to newHubs show through Hubs, and anyone still holding the old
                // reference sees it empty.
                Hubs = newHubs;

                NewHubsList?.Invoke(this, EventArgs.Empty);
            }
        }

        public void SetMyUserInfoForUnitTest(UserInfo myUserInfo)
        {
            // Uses the private setter, so the clone and change handler are set up exactly as they
            // are for normal updates.
            MyUserInfo = myUserInfo;
        }

        /// <summary>
        /// Name loads and e-mail loads trigger the same recompute, because either value can decide
        /// the displayed name.
        /// </summary>
        private void OnNameLoad(object sender, EventArgs eventArgs)
        {
            UpdateMyUserInfoNameFromAd();
        }

        private void OnEmailLoad(object sender, EventArgs eventArgs)
        {
            UpdateMyUserInfoNameFromAd();
        }

        private void UpdateMyUserInfoNameFromAd()
        {
            if (MyUserInfo == null)
            {
                _loggingManager.LogMessage(LogLevel.Error, nameof(ClientSessionContext), $"{nameof(UpdateMyUserInfoNameFromAd)}, {nameof(MyUserInfo)} is null. Unable to set {nameof(MyUserInfo.Name)}.");
                return;
            }

            var myUserInfo = MyUserInfo;
            var newName = myUserInfo.Name;

            // The Active Directory Name wins over Email, and if both are empty the current name is
            // kept. For example, an empty Name with a loaded Email renames the user to that e-mail
            // text.
            if (!string.IsNullOrEmpty(ActiveDirectoryHelper.Name))
            {
                newName = ActiveDirectoryHelper.Name;
            }
            else if (!string.IsNullOrEmpty(ActiveDirectoryHelper.Email))
            {
                newName = ActiveDirectoryHelper.Email;
            }

            // An unchanged name returns early, so repeated loads raise no events.
            if (newName == myUserInfo.Name)
            {
                return;
            }

            // myUserInfo is the object the getter returned; passing it to UpdateMyUserInfo makes
            // it the stored record, updates its entry in Users and raises MyUserInfoUpdated.
            myUserInfo.Name = newName;
            UpdateMyUserInfo(myUserInfo);
        }

        private void MyUserInfoOnUserInfoUpdated(object sender, EventArgs eventArgs)
        {
            try
            {
                // Runs when the stored record raises UserInfoUpdated. The clone is refreshed first
                // so that the MyUserInfo passed to handlers reflects the change, and
                // MyUserInfoUpdated is then raised through SafeInvokeAsync with failures sent to
                // the log callback.
                _myUserInfoCloned = _myUserInfo?.Clone();
                MyUserInfoUpdated?.SafeInvokeAsync(this, MyUserInfo, exception =>
                {
                    ClientCoreRuntimeContext.Instance.LogManager
                        .LogException(GetType().Name, $"At {nameof(MyUserInfoOnUserInfoUpdated)}, invoking {nameof(MyUserInfoUpdated)}", exception);
                });
            }
            catch (Exception e)
            {
	            ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"At {nameof(MyUserInfoOnUserInfoUpdated)}", e);
            }
        }
	}
}
