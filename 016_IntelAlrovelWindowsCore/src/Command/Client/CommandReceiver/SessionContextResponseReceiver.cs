/*
 * Rebuilds the client's view of a session from a SessionContextResponse. After decoding and
 * raising CommandReceived, it applies the session keys (lock status, moderation mode, preview
 * status). It then replaces the user list, refreshes this client's own user entry from the new
 * list, and finally replaces the hub list. Subscribers to the event therefore run before any of
 * this state changes, and a null decode result changes nothing.
 */
using System;
using Intel.Alrovel.Common.Command;
using System.Linq;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Context.Client;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.Command.Core;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class SessionContextResponseReceiver : BaseCommandReceiver
    {
        /// <summary>
        /// Used both as the event sender and in log text.
        /// </summary>
        private string _commandName = "SessionContextResponse";
        public override event EventHandler<CommandBase> CommandReceived;

        public override void ProcessCommand(Message messageReceived)
        {
            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing " + _commandName + " message received.");

            var sessionContextResponse = CommandSerializer.Deserialize<SessionContextResponse>(messageReceived.Data);
            if (sessionContextResponse == null)
                return;

            // Raised before the session context is updated, so handlers still see the previous
            // state.
            CommandReceived?.Invoke(_commandName, sessionContextResponse);

            UpdateSessionKeys(sessionContextResponse.SessionKeys);

            // UpdateMyUser must come after ReplaceUsers because it searches the replaced list for
            // this client's entry.
            ClientCoreRuntimeContext.Instance.SessionContext.ReplaceUsers(sessionContextResponse.Users);
            UpdateMyUser();

            ClientCoreRuntimeContext.Instance.SessionContext.ReplaceHubs(sessionContextResponse.Hubs);
        }

        /// <summary>
        /// Finds each user whose Id equals MyUserInfo.Id in the current list and passes that entry
        /// to UpdateMyUserInfo. If no entry matches, MyUserInfo is left as it was.
        /// </summary>
        private void UpdateMyUser()
        {
            // Locks on the Users collection object and iterates a ToList snapshot, so the loop
            // does not walk the live collection.
            lock (ClientCoreRuntimeContext.Instance.SessionContext.Users)
            {
                foreach (var user in ClientCoreRuntimeContext.Instance.SessionContext.Users.ToList())
                {
                    if (user.Id == ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo.Id)
                    {
                        ClientCoreRuntimeContext.Instance.SessionContext.UpdateMyUserInfo(user);
                    }
                }
            }
        }

        /// <summary>
        /// Applies each known key to the session context in list order, so if a key appears twice
        /// the later value wins. A null collection is ignored, and unknown keys are logged at Debug
        /// and skipped.
        /// </summary>
        private void UpdateSessionKeys(System.Collections.ObjectModel.Collection<KeyValuePair> sessionKeys)
        {
            if (sessionKeys != null)
            {
                foreach (var sessionKey in sessionKeys)
                {
                    SessionPreviewStatus sessionPreviewStatus;

                    switch (sessionKey.Key)
                    {
                        case SessionKeysConstants.LockStatus:
                            // Only an exact, case-sensitive match with the member name of
                            // LockStatus.Lock yields Lock; any other value yields Free.
                            var lockStatus = (sessionKey.Value == LockStatus.Lock.ToString()) ? LockStatus.Lock : LockStatus.Free;
                            // Properties here are assigned only when the new value differs, so
                            // repeating the current value leaves them untouched.
                            if (ClientCoreRuntimeContext.Instance.SessionContext.LockStatus != lockStatus)
                                ClientCoreRuntimeContext.Instance.SessionContext.LockStatus = lockStatus;
                            break;

                        case SessionKeysConstants.ModerationMode:
                            switch (sessionKey.Value)
                            {
                                case SessionKeysConstants.ModerationMode_Strict:
                                    if (ClientCoreRuntimeContext.Instance.SessionContext.ModerationMode != ModerationMode.Strict)
                                        ClientCoreRuntimeContext.Instance.SessionContext.ModerationMode = ModerationMode.Strict;
                                    break;

                                case SessionKeysConstants.ModerationMode_FirstToPromote:
                                    if (ClientCoreRuntimeContext.Instance.SessionContext.ModerationMode != ModerationMode.FirstToPromote)
                                        ClientCoreRuntimeContext.Instance.SessionContext.ModerationMode = ModerationMode.FirstToPromote;
                                    break;

                                // Any unrecognized moderation text resets the mode to Undefined
                                // rather than keeping the previous mode.
                                default:
                                    if (ClientCoreRuntimeContext.Instance.SessionContext.ModerationMode != ModerationMode.Undefined)
                                        ClientCoreRuntimeContext.Instance.SessionContext.ModerationMode = ModerationMode.Undefined;
                                    break;
                            }
                            break;

                        case SessionKeysConstants.SessionPreviewStatus:
                            // On failure, a warning is logged and the status is set to None,
                            // replacing whatever it held before. On success, the parsed value is
                            // assigned even if it equals the current one.
                            var parsed = ClientCoreRuntimeContext.Instance.SessionContext.SessionPreviewStatus.TrySecureParse(sessionKey.Value, true, out sessionPreviewStatus);

                            if (!parsed)
                            {
                                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Warn, GetType().Name, "Unable to parse value to SessionPreviewStatus, invalid value: " + sessionKey.Value + "." +
                                                                                                         string.Format(" Set default value: {0}.", SessionPreviewStatus.None));
                                ClientCoreRuntimeContext.Instance.SessionContext.SessionPreviewStatus = SessionPreviewStatus.None;
                            }
                            else
                            {
                                ClientCoreRuntimeContext.Instance.SessionContext.SessionPreviewStatus = sessionPreviewStatus;
                            }
                            break;

                        default:
                            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                                "Unknown SessionKey '" + sessionKey.Key + "' received in command " +
                                _commandName + ".");
                            break;
                    }
                }
            }
        }
    }
}
