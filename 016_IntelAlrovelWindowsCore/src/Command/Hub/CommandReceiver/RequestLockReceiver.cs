/*
 * Handles a request to lock the session. It first checks that the sender may use the lock feature,
 * then moves the shared session state to Locked and announces the new status. Finally it asks each
 * available display to show the lock view, with a callback that records each view that was placed.
 * The authorization check and the Locked check both return early, so only a permitted request that
 * finds the session unlocked reaches the display work.
 */
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Display.Hub;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
    using System.Windows;

    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Windows.Core.Command.Core.Commands;
    using Intel.Alrovel.Windows.Core.Context.Hub;
    using Intel.Alrovel.Windows.Core.Display;

    /// <summary>
    /// Defines how to receive RequestLock commands.
    /// </summary>
    internal class RequestLockReceiver : BaseCommandReceiver
    {
        public override void ProcessCommand(Message messageReceived)
        {
            HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Debug, GetType().Name, "Processing RequestLock message received.");

            CommandSerializer.Deserialize<RequestLock>(messageReceived.Data);

            // The sender's SourceId is checked against the LockSession feature, so a denied sender
            // changes no state.
            if (!HubCoreRuntimeContext.Instance.ModerationManager.IsFeatureAuthorized(messageReceived.SourceId, Common.Moderation.Features.LockSession))
            {
                // An unauthorized request is answered only to the sender, with the real status.
                var responseLock = new LockStatusResponse(CommandSerializer)
                    {
                        LockStatusId = HubCoreRuntimeContext.Instance.SessionContext.LockStatus
                    };
                Message envelope = responseLock.ToMessage();
                envelope.TargetId = messageReceived.SourceId;
                HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelope);
                return;
            }

            // A permitted request on a session that is already locked sends no reply and shows
            // nothing, so repeats have no effect.
            if (HubCoreRuntimeContext.Instance.SessionContext.LockStatus == Common.Context.LockStatus.Locked)
            {
                // Already locked. Nothing to do.
                return;
            }

            // The status is set before the reply is built, so any request handled after this
            // returns at the Locked check.
            HubCoreRuntimeContext.Instance.SessionContext.LockStatus = Common.Context.LockStatus.Locked;
            HubCoreRuntimeContext.Instance.TelemetryManager.LogLockMeetingStart();

            var response = new LockStatusResponse(CommandSerializer)
                {
                    LockStatusId = Common.Context.LockStatus.Locked
                };
            // Unlike the reply to a denied sender, this message gets no TargetId.
            Message envelope1 = response.ToMessage();
            HubCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(envelope1);

            HubCoreRuntimeContext.Instance.DisplayManager.TryShowToastMessage(StringResources.U3_SessionLocked_SessionLockedTitle, HubCoreRuntimeContext.Instance.DisplayManager.ToastMessageMaxVisibilityTime);

            var viewType = HubDisplayViewType.Lock;
            // Since C# 5 each foreach pass has its own loop variable, so each queued lambda keeps
            // its own display rather than the last one.
            foreach (PhysicalDisplay physicalDisplay in HubCoreRuntimeContext.Instance.DisplayManager.AvailableDisplays)
            {
                // BeginInvoke only queues the work, so ProcessCommand returns before any display
                // is allocated.
                Application.Current.Dispatcher.BeginInvoke(
                    new System.Action(
                        () =>
                            {
                                HubAllocationInfo hubAllocationInfo = DisplayUtils.CreateCoreAllocationInfo();
                                hubAllocationInfo.PhysicalDisplay = physicalDisplay;
                                hubAllocationInfo.ViewType = viewType;
                                hubAllocationInfo.FriendlyName = this.GetType().Name;
                                UiControls.Hub.Display.LockView lockView = HubCoreRuntimeContext.Instance.UiManager.LockUi;
                                HubCoreRuntimeContext.Instance.DisplayManager.AllocateUiInHubDisplayAsync(lockView, hubAllocationInfo, this.LockUiAllocateCallback);
                            })); // Run on UI thread.
            }
        }

        /// <summary>
        /// The lock UI allocate callback.
        /// </summary>
        /// <param name="hubAllocationResult">
        /// The hub allocation result.
        /// </param>
        private void LockUiAllocateCallback(HubAllocationResult hubAllocationResult)
        {
            // This runs once for each allocation that finishes, so it may run several times per
            // lock request.
            if (hubAllocationResult.Success)
            {
                // The shared list is locked while a view is added, so adds from different
                // callbacks do not overlap.
                lock (HubCoreRuntimeContext.Instance.UiManager.AllocatedLockViews)
                {
                    HubCoreRuntimeContext.Instance.UiManager.AllocatedLockViews.Add(hubAllocationResult.AllocatedView);
                }
            }
            else
            {
                // A failed display is only logged; the session stays Locked and other displays are
                // unaffected.
                HubCoreRuntimeContext.Instance.LogManager.LogMessage(LogLevel.Error, this.GetType().Name, $"Unable to allocate LockUi.");
            }
        }
    }
}
