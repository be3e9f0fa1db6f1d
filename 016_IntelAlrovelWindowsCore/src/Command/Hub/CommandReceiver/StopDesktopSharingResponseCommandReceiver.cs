/*
 * Handles a user's response to a stop-desktop-sharing request on the hub. The sender is looked up
 * among the session users by the message SourceId. Mismatches between that sender, TargetUserId
 * and RequesterUserId are logged but never stop processing. If the sender is found and is not a
 * moderator, the hub asks the moderation manager to set its role to Guest on the requester's
 * behalf. The original message, with its payload unchanged, is then readdressed to RequesterUserId
 * and queued on the router; this also happens when the sender is unknown.
 */
using System;
using System.Linq;
using System.Threading;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Moderation;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Moderation;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    public class StopDesktopSharingResponseCommandReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Common.Command.Message messageReceived)
        {
            var stopDesktopSharingResponseCommand = CommandSerializer.Deserialize<StopDesktopSharingResponseCommand>(messageReceived.Data);
            // Equal ids only produce a debug log, and processing continues.
            if (stopDesktopSharingResponseCommand.TargetUserId == stopDesktopSharingResponseCommand.RequesterUserId)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                    $"At ProcessCommand, the {nameof(stopDesktopSharingResponseCommand.TargetUserId)} and {nameof(stopDesktopSharingResponseCommand.RequesterUserId)} are the same, value: {stopDesktopSharingResponseCommand.TargetUserId}" +
                    $" Expected: The Id's have to be different.{Environment.NewLine}Hub will still forward message to Moderator (requester of command) .");
            }

            HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Trace, GetType().Name,
                $"At ProcessCommand, received {stopDesktopSharingResponseCommand}.");

            // The sender is identified by the transport-level SourceId, not by the TargetUserId in
            // the payload.
            var target = HubCoreRuntimeContext.Instance.SessionContext.Users.FirstOrDefault(x => x.Id == messageReceived.SourceId); 
            
            if (target == null)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                    $"At ProcessCommand, unable to review Target moderation role: " +
                    $" Target {stopDesktopSharingResponseCommand.TargetUserId} not found in the Hub Users." +
                    $"{Environment.NewLine}Hub will still forward message to Moderator (requester of command).");
                
                // With no known sender, no role change is attempted, but the response still
                // reaches the requester.
                messageReceived.TargetId = stopDesktopSharingResponseCommand.RequesterUserId;
                HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(messageReceived);
                return;
            }

            // This check and the next only log; the demotion below still uses target.Id, which is
            // the message sender, not the payload's TargetUserId.
            if (target.Id != stopDesktopSharingResponseCommand.TargetUserId)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                    $"At ProcessCommand, {nameof(stopDesktopSharingResponseCommand.TargetUserId)} should match" +
                    $" the message {nameof(messageReceived.SourceId)} Expected: {target.Id}." +
                    $" Actual {nameof(StopDesktopSharingResponseCommand)} {nameof(stopDesktopSharingResponseCommand.TargetUserId)}:" +
                    $" {stopDesktopSharingResponseCommand.TargetUserId}.{Environment.NewLine}" +
                    $"Demoting target (if applies) may fail for this reason.{Environment.NewLine}" +
                    $"Hub will still forward message to Moderator (requester of command) .");
            }
            // Here the sender is itself the requester, which the log flags as likely to make the
            // demotion fail.
            if (target.Id == stopDesktopSharingResponseCommand.RequesterUserId)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                    $"At ProcessCommand, {nameof(stopDesktopSharingResponseCommand.RequesterUserId)} should be different" +
                    $" from the message {nameof(messageReceived.SourceId)}, but they are the same, value:" +
                    $" {stopDesktopSharingResponseCommand.RequesterUserId}.{Environment.NewLine}" +
                    $"Demoting target (if applies) may fail for this reason.{Environment.NewLine}" +
                    $"Hub will still forward message to Moderator (requester of command) .");
            }

            // Blocks the processing thread for 200 ms before IsPresenting is read; the
            // presentation check that follows only logs.
            Thread.Sleep(200);

            // A user who is still presenting is logged as unexpected but is not stopped.
            if (target.IsPresenting)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                    $"At ProcessCommand, Target {target.Name??target.Id.ToString()} {nameof(target.IsPresenting)} is {true}. Expected: {false}." +
                    $"{Environment.NewLine}Hub will still forward message to Moderator (requester of command).");
            }

            // Moderators keep their role; any other role, including one that is already Guest,
            // goes through PromoteUserToRole.
            if(target.ModeratorRole != ModerationRole.Moderator)
            {
                // The role is captured before the call so the log can show what the user had
                // before the change.
                var before = target.ModeratorRole;
                // RequesterUserId is passed as the acting user, so success depends on the
                // moderation manager's rules for that requester. Either outcome is logged, and the
                // message is forwarded regardless.
                var result = HubCoreRuntimeContext.Instance.ModerationManager.PromoteUserToRole(stopDesktopSharingResponseCommand.RequesterUserId, target.Id, ModerationRole.Guest);
                if (result.Success == true)
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                        $"At ProcessCommand, successfully Demoted Target {target.Name ?? target.Id.ToString()} from {before} to {ModerationRole.Guest}." +
                        $"{Environment.NewLine}Result from PromoteUserToRole: {result}.");
                }
                else
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                        $"At ProcessCommand, unable to Demote Target {target.Name ?? target.Id.ToString()} from {before} to {ModerationRole.Guest}." +
                        $"{Environment.NewLine}Result from PromoteUserToRole: {result}.");
                }
            }

            // Data is not rewritten and only TargetId changes, so the requester receives exactly
            // the bytes the sender produced.
            messageReceived.TargetId = stopDesktopSharingResponseCommand.RequesterUserId;
            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(messageReceived);
            HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name,
                $"At ProcessCommand, hub finished validations and actions (review previous logs). Command {nameof(StopDesktopSharingResponseCommand)} sent" +
                $" to the Requester {stopDesktopSharingResponseCommand.RequesterUserId}.");
        }
    }
}
