/*
 * Keeps one Windows hub's picture of a shared session: the connected users, the known hubs, this
 * hub's own entry, and the lock, moderation and preview states. Methods that change the user or
 * hub lists lock the list object they touch, change it, and log. User and list-replacement events
 * are raised only after the lock is released, so handlers run outside it. Each state property
 * setter logs, stores the value and then notifies listeners, catching and logging any exception
 * from that sequence. ReplaceHubs feeds back into UpdateMyHubInfo so that MyHubInfo ends up as the
 * matching object in the new hub list.
 */
namespace Intel.Alrovel.Windows.Core.Context.Hub
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using Intel.Alrovel.Common.Context.Hub;
    using Intel.Alrovel.Common.Context;
    using Intel.Alrovel.Common.Module.Common;
    using Intel.Alrovel.Common.Core;
    using Intel.Alrovel.Common.Logging;
    using Intel.Alrovel.Utilities.Extension;

    public class HubSessionContext : MarshalByRefObjectBase, IHubCoreSessionContext
    {
        /// <summary>
        /// Builds a hub description from the local machine and the entry assembly, without storing
        /// it in MyHubInfo. Id is left at its default and is not set here, and AlrovelVersion is
        /// null when there is no entry assembly.
        /// </summary>
        public static HubInfo CreateMyHubInfo()
        {
            HubInfo myHubInfo = new HubInfo()
            {
                Id = default(Guid),
                Name = Environment.MachineName,
                Os = Os.Windows,
                OsVersion = Environment.OSVersion.ToString(),
                AlrovelVersion = Assembly.GetEntryAssembly()?.GetName().Version
            };

            // The null-conditional call skips logging when the runtime context has no log manager
            // yet.
            HubCoreRuntimeContext.Instance.LogManager?.LogMessage(LogLevel.Debug, nameof(HubSessionContext), $"At CreateMyHubInfo: {myHubInfo}");

            return myHubInfo;
        }

        public event EventHandler<UserInfo> UserAdded;

        public event EventHandler<UserInfo> UserRemoved;

        public event EventHandler<UserInfo> UserUpdated;

        public event EventHandler NewUsersList;

        public event EventHandler NewHubsList;

        public event EventHandler SessionLocked;

        public event EventHandler SessionUnlocked;

        public event EventHandler<ModerationMode> ModerationModeUpdated;

        public event EventHandler<SessionPreviewStatus> PreviewStatusUpdated;

        public HubSessionContext(ILoggingManager loggingManager)
        {
            // Rejecting null here is what lets every other member call the logging manager without
            // a null check.
            _loggingManager = loggingManager ?? throw new ArgumentNullException(nameof(loggingManager));
            Users = new Collection<UserInfo>();
            Hubs = new Collection<HubInfo>();
        }

        public Collection<UserInfo> Users { get; set; }

        public Collection<HubInfo> Hubs { get; set; }

        public HubInfo MyHubInfo { get; private set; }

        private LockStatus _lockStatus;
        public LockStatus LockStatus
        {
            get => _lockStatus;
            set
            {
                // Built before the assignment so the message still holds the old value.
                var messageToLog = $"At {nameof(LockStatus)} property set from {_lockStatus} to {value}";

                try
                {
                    _loggingManager.LogMessage(LogLevel.Verbose, GetType().Name, messageToLog);
                    _lockStatus = value;
                    // There is no equality check, so setting the current value raises the event
                    // again. Values other than Locked and Unlocked are stored but raise no event.
                    if (value == LockStatus.Locked) SessionLocked?.Invoke(this, EventArgs.Empty);
                    else if (value == LockStatus.Unlocked) SessionUnlocked?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception exception)
                {
                    // Handler exceptions land here too, because the event is raised inside the
                    // try.
                    _loggingManager.LogException(GetType().Name, messageToLog, exception);
                }
            }
        }

        private ModerationMode _moderationMode;
        public ModerationMode ModerationMode
        {
            get => _moderationMode;
            set
            {
                var messageToLog = $"At {nameof(ModerationMode)} property set from {_moderationMode} to {value}";
                
                try
                {
                    _loggingManager.LogMessage(LogLevel.Verbose, GetType().Name, messageToLog);
                    _moderationMode = value;
                    // Raised on every set, including a set to the value already held.
                    ModerationModeUpdated?.Invoke(this, _moderationMode);
                }
                catch (Exception exception)
                {
                    _loggingManager.LogException(GetType().Name, messageToLog, exception);
                }
            }
        }
        
        private SessionPreviewStatus _sessionPreviewStatus;

        public SessionPreviewStatus SessionPreviewStatus
        {
            get => _sessionPreviewStatus;
            set
            {
                var messageToLog = $"At {nameof(SessionPreviewStatus)}, setting property from {_sessionPreviewStatus} to {value}";
                try
                {
                    _loggingManager.LogMessage(LogLevel.Verbose, GetType().Name, messageToLog);
                    _sessionPreviewStatus = value;
                    // Notification goes through the SafeInvokeAsync extension, with a callback
                    // that logs whatever exception it passes back.
                    PreviewStatusUpdated?.SafeInvokeAsync(this, _sessionPreviewStatus, 
                                                          exception => _loggingManager.LogException(GetType().Name, $"At {nameof(PreviewStatusUpdated)} invoked async, when property set to {_sessionPreviewStatus}.", exception));
                }
                catch (Exception exception)
                {
                    _loggingManager.LogException(GetType().Name, messageToLog, exception);
                    // Assigning again in the catch leaves the field holding the new value even
                    // when logging threw before the first assignment.
                    _sessionPreviewStatus = value;
                }
            }
        }


        public void AddUser(UserInfo userToAdd)
        {
            if (userToAdd == null)
            {
                _loggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(AddUser)}, user not added. User is null");
                return;
            }

            // The duplicate check and the add share one lock, so two calls with the same Id cannot
            // both pass the check.
            lock (Users)
            {
                // Uniqueness is by Id only. A second object with an existing Id is rejected even
                // if its other fields differ.
                if (Users.Any(x => x.Id == userToAdd.Id))
                {
                    _loggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(AddUser)}, user not added. User already exists in {nameof(Users)}");
                    return;
                }

                Users.Add(userToAdd);
            }

            _loggingManager.LogMessage(LogLevel.Verbose, GetType().Name,
                $"At {nameof(AddUser)}, user added." + Environment.NewLine +
                $"Id: {userToAdd.Id}" + Environment.NewLine +
                $"Name: {userToAdd.Name}" + Environment.NewLine +
                $"Initials: {userToAdd.Initials}" + Environment.NewLine +
                $"Version: {userToAdd.AlrovelVersion}" + Environment.NewLine);

            // Raised after the lock is released, so a handler may call back into this class
            // without holding Users.
            UserAdded?.Invoke(this, userToAdd);
        }

        public void RemoveUser(Guid userIdToRemove)
        {
            // UserRemoved fires only when an entry was actually removed. An unknown Id only
            // produces the warning logged in TryRemoveUser.
            if (TryRemoveUser(userIdToRemove, out var userToRemove))
            {
                UserRemoved?.Invoke(this, userToRemove);
            }
        }

        public void UpdateUser(UserInfo updatedUser)
        {
            string messageToLog;

            lock (Users)
            {
                // When no user has this Id, target is null and IndexOf returns -1, which the next
                // check treats as not found.
                var target = Users.FirstOrDefault(x => x.Id == updatedUser.Id);

                var index = Users.IndexOf(target);

                if (index < 0)
                {
                    _loggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(UpdateUser)}, user not found. Id: {updatedUser.Id}" + Environment.NewLine +
                                                                                 $"Name: {updatedUser.Name}.");
                    return;
                }

                // The new object takes over the old entry's position in the list. An unknown user
                // is not added.
                Users[index] = updatedUser;
            }

            messageToLog = $"At {nameof(UpdateUser)}, user updated." + Environment.NewLine +
                           $"{nameof(updatedUser.Id)}: {updatedUser.Id}" + Environment.NewLine +
                           $"Name: {updatedUser.Name}" + Environment.NewLine +
                           $"Initials: {updatedUser.Initials}" + Environment.NewLine +
                           $"{nameof(updatedUser.AlrovelVersion)}: {updatedUser.AlrovelVersion}" + Environment.NewLine +
                           $"{nameof(updatedUser.IsPresenting)}: {updatedUser.IsPresenting}" + Environment.NewLine;

            // The moderation role line is added only when Role is set.
            if (updatedUser.Role != null) messageToLog += $"{nameof(updatedUser.Role.ModerationRole)}: {updatedUser.Role.ModerationRole}" + Environment.NewLine;

            _loggingManager.LogMessage(LogLevel.Verbose, GetType().Name, messageToLog);

            UserUpdated?.Invoke(this, updatedUser);
        }

        public void UpdateMyHubInfo(HubInfo newMyHubInfo)
        {
            if (newMyHubInfo == null)
            {
                _loggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(UpdateMyHubInfo)}, user not updated. User is null");
                return;
            }

            // Hubs is locked because this method may write a hub list entry.
            lock (Hubs)
            {
                if (MyHubInfo != null)
                {
                    // A changed Id is only logged at Trace level. The update still goes ahead.
                    if (MyHubInfo.Id != newMyHubInfo.Id)
                        _loggingManager.LogMessage(LogLevel.Trace, GetType().Name, $"At {nameof(UpdateMyHubInfo)}, {nameof(MyHubInfo)} Id is being changed.");
                }

                // MyHubInfo is replaced even when the hub list holds no entry with this Id.
                // UpdateMyHubInfo raises no event.
                MyHubInfo = newMyHubInfo;

                var target = Hubs.FirstOrDefault(x => x.Id == newMyHubInfo.Id);

                int index = Hubs.IndexOf(target);

                // If no entry has this Id, the list is left as it is.
                if (index < 0) return;

                Hubs[index] = newMyHubInfo;
            }
        }

        /// <summary>
        /// The caller's users are copied into Users, which stays the same object.
        /// </summary>
        public void ReplaceUsers(Collection<UserInfo> newUsers)
        {
            if (newUsers == null)
            {
                _loggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(ReplaceUsers)}, Users not replaced. newUsers is null");
                return;
            }

            lock (Users)
            {
                _loggingManager.LogMessage(LogLevel.Verbose, GetType().Name, $"At {nameof(ReplaceUsers)}, {Users.Count} {nameof(Users)} " +
                                                                             $"will be replaced with {newUsers.Count} {nameof(newUsers)}");
                // Refilled in place, so every caller that locks Users locks the same object.
                Users.Clear();
                // The caller's collection is only read. Later changes to it do not reach Users.
                foreach (var user in newUsers) Users.Add(user);
            }

            // Listeners get no arguments and are expected to read Users again.
            NewUsersList?.Invoke(this, EventArgs.Empty);
        }

        public void ReplaceHubs(Collection<HubInfo> newHubs)
        {
            if (newHubs == null)
            {
                _loggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(ReplaceHubs)}, Hubs not replaced. newHubs is null");
                return;
            }

            lock (Hubs)
            {
                _loggingManager.LogMessage(LogLevel.Verbose, GetType().Name, $"At {nameof(ReplaceHubs)}, {Hubs.Count} {nameof(Hubs)} " +
                                                                             $"will be replaced with {newHubs.Count} {nameof(newHubs)}");
                // As in ReplaceUsers, the existing collection is cleared and refilled rather than
                // replaced.
                Hubs.Clear();
                foreach (var hub in newHubs) Hubs.Add(hub);
            }

            // This reads MyHubInfo.Id, so it relies on MyHubInfo having been set first. If the
            // list holds hub X with MyHubInfo's Id, UpdateMyHubInfo makes X the new MyHubInfo and
            // writes X back into its own slot.
            var myHubInfo = Hubs.FirstOrDefault(x => x.Id == MyHubInfo.Id);
            if (myHubInfo != null) UpdateMyHubInfo(myHubInfo);

            // Raised after MyHubInfo has been realigned, so handlers see the matching own-hub
            // entry.
            NewHubsList?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Searching and removing happen under one lock, so the returned user is the object that
        /// was actually taken out of the list.
        /// </summary>
        private bool TryRemoveUser(Guid userIdToRemove, out UserInfo userToRemove)
        {
            lock (Users)
            {
                userToRemove = Users.FirstOrDefault(x => x.Id == userIdToRemove);

                // When no user matches, userToRemove is null and Remove returns false, so the
                // method falls through to the warning.
                if (Users.Remove(userToRemove))
                {
                    return true;
                }

                // The message names RemoveUser because this helper only serves that method.
                _loggingManager.LogMessage(LogLevel.Warning, GetType().Name, $"At {nameof(RemoveUser)}, unable to remove user Id: {userIdToRemove}");
                return false;
            }
        }

        private readonly ILoggingManager _loggingManager;
    }
}
