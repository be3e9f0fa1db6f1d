/*
 * Undoes what RequestLockReceiver does. After the same LockSession feature check, it sets
 * LockStatus to Unlocked, logs the telemetry stop, reports Unlocked and shows a toast. It then
 * removes the lock views recorded in UiManager.AllocatedLockViews, matching each one to an
 * available display by physical display id. DropUserRequestReceiver also reaches this code through
 * the command manager when it ends a locked session.
 */
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Display.Hub;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    using System.Linq;
    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Windows.Core.Command.Core.Commands;
    using Intel.Alrovel.Windows.Core.Context.Hub;

    /// <summary>
    /// Defines how to receive RequestUnlock commands.
    /// </summary>
    internal class RequestUnlockReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing RequestUnlock message received.");

            CommandSerializer.Deserialize<RequestUnlock>(messageReceived.Data);

            // The check uses the same LockSession feature as locking. A refused sender is told the
            // status is Locked, and nothing changes.
            if (!HubCoreRuntimeContext.Instance.ModerationManager.IsFeatureAuthorized(messageReceived.SourceId, Common.Moderation.Features.LockSession))
            {
                var responseLock = new LockStatusResponse(CommandSerializer)
                    {
                        LockStatusId = Common.Context.LockStatus.Locked
                    };
                Message envelope = responseLock.ToMessage();
                HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelope);
                return;
            }

            // If the session is already unlocked, this returns with no response or telemetry, so
            // each LockMeetingStop follows a start.
            if (HubCoreRuntimeContext.Instance.SessionContext.LockStatus == Common.Context.LockStatus.Unlocked)
            {
                // Already unlocked. Nothing to do.
                return;
            }

            HubCoreRuntimeContext.Instance.SessionContext.LockStatus = Common.Context.LockStatus.Unlocked;
            HubCoreRuntimeContext.Instance.TelemetryManager.LogLockMeetingStop();

            var response = new LockStatusResponse(CommandSerializer)
                {
                    LockStatusId = Common.Context.LockStatus.Unlocked
                };
            Message envelope1 = response.ToMessage();
            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelope1);

            HubCoreRuntimeContext.Instance.DisplayManager.TryShowToastMessage(StringResources.U4_ToastMessage_SessionUnlockedTitle, HubCoreRuntimeContext.Instance.DisplayManager.ToastMessageMaxVisibilityTime);

            // The lock is held over the whole loop and the final count check. It is the same
            // object LockUiAllocateCallback locks when it adds views.
            lock (HubCoreRuntimeContext.Instance.UiManager.AllocatedLockViews)
            {
                foreach (PhysicalDisplay physicalDisplay in HubCoreRuntimeContext.Instance.DisplayManager.AvailableDisplays)
                {
                    // Views with no allocation info or no physical display never match. A display
                    // with no matching view is skipped.
                    DisplayView lockView = HubCoreRuntimeContext.Instance.UiManager.AllocatedLockViews?.FirstOrDefault(x => x?.HubAllocationInfo?.PhysicalDisplay != null && x.HubAllocationInfo.PhysicalDisplay.Id == physicalDisplay.Id);

                    if (lockView == null)
                    {
                        continue;
                    }

                    // The view leaves the list only in the callback, and only when removal
                    // succeeds. A failed removal leaves the view recorded.
                    HubCoreRuntimeContext.Instance.DisplayManager.DeallocateUiFromHubDisplayAsync(
                        lockView,
                        allocationResult =>
                            {
                                if (allocationResult.Success)
                                {
                                    HubCoreRuntimeContext.Instance.UiManager.AllocatedLockViews.Remove(lockView);
                                }
                            });
                }

                // The count is read right after all removals are started. A view leaves the list
                // only when its own callback reports success.
                if (HubCoreRuntimeContext.Instance.UiManager.AllocatedLockViews.Count > 0)
                {
                    HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, typeof(HubCommandManager).Name, "Not all the LockViews where de-allocated during RequestUnLock command.");
                }
            }
        }
    }
}
