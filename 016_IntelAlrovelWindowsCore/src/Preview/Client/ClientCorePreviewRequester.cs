/*
 * Drives a moderator's live preview of another participant's desktop, and the requests that make a
 * participant start or stop presenting, by turning UI and session events into commands queued on
 * the runtime context's message router. Preview runs as a request and response loop.
 * StartPreviewRequest records the target and sends the first frame request. ProcessPreviewResponse
 * shows each returned frame and restarts a one-second timer, and the timer handler stops that
 * timer and sends the next request, so requests are paced by responses rather than by a fixed
 * clock. PreviewingStateModel holds the shared state that the handlers check, which is
 * NotPreviewing or PreviewingTargetClient plus the target user, and SetStateNotPreviewing is the
 * one place that resets it, stops the timer and hides the preview UI. Every public method catches
 * and logs its own exceptions, and several throw on purpose just to route a rejected case into
 * that logging.
 */
namespace Intel.Alrovel.Windows.Core.Preview.Client
{
    using System;
    using System.Collections.ObjectModel;
    using Command.Core.Commands;

    using Context.Client;

    using Common.Command.Serialize;
    using Common.Context.Client;
    using Common.Core;
    using Common.Display;
    using Common.Logging;
    using Common.Notification;

    using CoreException;

    using UiControls.Lang;

    using Utilities.Extension;
    using Utilities.Helper;

    /// <summary>
    /// Handles the client preview requests to send to specified client, handles responses back, and keep state.
    /// </summary>
    /// <seealso cref="IClientCorePreviewRequester" />
    public class ClientCorePreviewRequester : IClientCorePreviewRequester
    {
        /// <summary>
        /// The limit of presenter on main display
        /// </summary>
        private const int LimitOfPresenterOnMainDisplay = 3;

        /// <summary>
        /// The maximum tries to preview fail request
        /// </summary>
        private const int MaxTriesToPreviewFailRequest = 0;

        /// <summary>
        /// The preview timer milliseconds interval
        /// </summary>
        private const int PreviewTimerMillisecondsInterval = 1000;

        /// <summary>
        /// Gets the requester user identifier.
        /// </summary>
        /// <value>
        /// The requester user identifier.
        /// </value>
        public Guid RequesterUserId => ClientCoreRuntimeContext.Instance.SessionContext?.MyUserInfo?.Id ?? Guid.Empty;

        /// <summary>
        /// Gets the requester user role.
        /// </summary>
        /// <value>
        /// The requester user role.
        /// </value>
        public ModerationRole RequesterUserRole => ClientCoreRuntimeContext.Instance.SessionContext?.MyUserInfo?.ModeratorRole ?? default;

        /// <summary>
        /// Gets the model that holds current state.
        /// </summary>
        /// <value>
        /// The preview state model.
        /// </value>
        /// <seealso cref="PreviewingStateModel"/>
        public PreviewingStateModel PreviewingStateModel { get; }
        
        /// <summary>
        /// Gets timer helper to periodically request preview from targeted user.
        /// </summary>
        /// <value>
        /// The preview request timer helper.
        /// </value>
        public ITimerHelper PreviewRequestTimer { get; }

        /// <summary>
        /// Gets the command serializer.
        /// </summary>
        /// <value>
        /// The command serializer.
        /// </value>
        public ICommandSerializer CommandSerializer
            => Context.Client.ClientCoreRuntimeContext.Instance.CommandSerializer;

        /// <summary>
        /// Gets the regular expression helper.
        /// </summary>
        /// <value>
        /// The regular expression helper.
        /// </value>
        public IRegexHelper RegexHelper { get; }

        /// <summary>
        /// Gets or sets how many times it makes another request after a failure response from targeted user.
        /// </summary>
        /// <value>
        /// The tries to preview fail request.
        /// </value>
        private int TriesToPreviewFailRequest { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientCorePreviewRequester"/> class with not previewing
        /// initial state and timer helper to periodically request preview from targeted user.
        /// </summary>
        /// <param name="regexHelper">The regular expression helper.</param>
        public ClientCorePreviewRequester(IRegexHelper regexHelper)
        {
            // The regex helper is used only to put the target's name into the localized message
            // templates in place of their {username} placeholder.
            RegexHelper = regexHelper;
            // StartPreviewRequest refuses to begin unless this model reads NotPreviewing, and
            // SetStateNotPreviewing puts it back to that value after each preview.
            PreviewingStateModel = new PreviewingStateModel();

            // The timer is created with a 1000 ms interval but is not started here.
            // StartPreviewRequest sends the first request directly, and only
            // ProcessPreviewResponse starts the timer, after a response has been handled.
            PreviewRequestTimer
                = ClientCoreRuntimeContext.Instance.TimerHelperFactory.Create(PreviewTimerMillisecondsInterval);
            // Each tick runs OnPreviewRequestTimerElapsed, which stops the timer and sends one
            // more frame request for the target held in the state model.
            PreviewRequestTimer.Elapsed += OnPreviewRequestTimerElapsed;
        }
        
        /// <summary>
        /// Starts the preview request if it is not already requesting preview.
        /// </summary>
        /// <param name="targetClient">The target client.</param>
        public void StartPreviewRequest(UserInfo targetClient)
        {
            // Every check below throws so that a rejected start is logged by the catch instead of
            // reaching the caller. The state is changed only after all checks and the UI step have
            // passed, so a rejected start leaves the previous state as it was.
            try
            {
                if (targetClient == null)
                    throw new ArgumentNullException(nameof(targetClient));

                // The role is read from the session context on each access, so a role change since
                // the last call is taken into account here.
                if (RequesterUserRole != ModerationRole.Moderator)
                    throw new InvalidOperationAlrovelException(
                        $"Requester (MyUserInfo) expected {nameof(ModerationRole)} is: {ModerationRole.Moderator}."
                        + $" Actual: {RequesterUserRole}.");

                // Targets that don't advertise preview support are rejected before any preview UI
                // is shown for them.
                if (!targetClient.SupportsPreview)
                    throw new InvalidOperationAlrovelException(
                        $"TargetClient expected {nameof(targetClient.SupportsPreview)} is: {true}."
                        + $" Actual: {targetClient.SupportsPreview}.");

                // Only one preview runs at a time. A second start while previewing is rejected
                // rather than switching targets, so a caller that wants a new target must call
                // StopPreviewRequest first.
                if (PreviewingStateModel.PreviewingState != PreviewingState.NotPreviewing)
                    throw new InvalidOperationAlrovelException(
                        $"Requester (MyUserInfo) expected {nameof(PreviewingState)}"
                        + $" is: {PreviewingState.NotPreviewing}."
                        + $" Actual: {PreviewingStateModel}.");

                // The UI is shown before the state changes. If the display manager returns false,
                // the requester never enters PreviewingTargetClient and no request is sent.
                if (!ClientCoreRuntimeContext.Instance.DisplayManager.ShowPreviewParticipantUi(targetClient))
                    throw new InvalidOperationAlrovelException("Failed to ShowPreviewParticipantUi.");

                // The target must be stored first, because the request below reads its id back
                // from the state model rather than from the argument.
                SetStatePreviewingTargetClient(targetClient);
                // Stopping the timer makes sure no tick left over from earlier sends a request
                // alongside the first one sent below. The timer is started again only once a
                // response is processed.
                PreviewRequestTimer.Stop();

                // The first frame request goes out immediately rather than waiting one timer
                // interval.
                SendPreviewRequest(PreviewingStateModel.TargetClient.Id);
            }
            catch (Exception exception)
            {
                // Rejections and unexpected errors alike are only logged, and the caller is not
                // told whether the preview started.
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At StartPreviewRequest",
                    exception);
            }
        }

        /// <summary>
        /// Processes the preview response.
        /// </summary>
        /// <param name="desktopFrameResponseCommand">The desktop frame response command.</param>
        public void ProcessPreviewResponse(DesktopFrameResponseCommand desktopFrameResponseCommand)
        {
            // There are two layers of handling. The outer try rejects a null command, or a
            // response that comes when no preview is running, and ends the loop with the generic
            // failure message. The inner try covers faults in a response for the running preview:
            // it counts them and decides whether to keep requesting.
            try
            {
                if (desktopFrameResponseCommand == null)
                    throw new ArgumentNullException(nameof(desktopFrameResponseCommand));

                // A response that arrives after the preview was stopped lands here. It is dropped,
                // and the timer is not restarted.
                if (PreviewingStateModel.PreviewingState != PreviewingState.PreviewingTargetClient)
                    throw new InvalidOperationAlrovelException(
                        "Requester received a command DesktopFrameResponseCommandbut is not previewing anybody."
                        + $"{Environment.NewLine}. This command will get ignored."
                        + $" To process a preview response, the requester expected {nameof(PreviewingState)}"
                        + $" value is: {PreviewingState.PreviewingTargetClient}."
                        + $" Actual: {PreviewingStateModel.PreviewingState}.");

                try
                {
                    // Stops a frame from some other user being shown as the current target's. A
                    // mismatch counts as a failure in the inner catch, which shows a message based
                    // on the command's own status.
                    if (PreviewingStateModel.TargetClient.Id != desktopFrameResponseCommand.TargetUserId)
                        throw new InvalidOperationAlrovelException(
                            $"The requester is previewing {PreviewingStateModel.TargetClient.Id}"
                            + $" (Name: {PreviewingStateModel.TargetClient.Name})"
                            + $" but received a {nameof(DesktopFrameResponseCommand)} from"
                            + $" different TargetClient: {desktopFrameResponseCommand.TargetUserId}."
                            + $"{Environment.NewLine}Command Received: {desktopFrameResponseCommand}.");

                    // While the target has not confirmed, the waiting message is shown and the
                    // method returns before the timer restart, so polling pauses. It resumes only
                    // if a later response for this target is processed successfully here, or it
                    // ends when the preview is stopped.
                    if (desktopFrameResponseCommand.PreviewResponseStatus
                        == PreviewResponseStatus.WaitingForUserConfirmation)
                    {
                        ShowPreviewMessage(desktopFrameResponseCommand.PreviewResponseStatus);

                        ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                            LogLevel.Verbose,
                            GetType().Name,
                            $"At ProcessPreviewResponse, received {nameof(PreviewResponseStatus)}:"
                            + $" {PreviewResponseStatus.WaitingForUserConfirmation}." + Environment.NewLine
                            + "Preview remains active in UI but will not request another preview (frame),"
                            + " waiting for target to send response or moderator stop previewing in UI.");
                        return;
                    }

                    // Any other status that is not Success, for example FailedUserDeniedPreview,
                    // becomes an exception so that the inner catch shows the matching message and
                    // applies the failure count.
                    if (desktopFrameResponseCommand.PreviewResponseStatus != PreviewResponseStatus.Success)
                        throw new InvalidOperationAlrovelException(
                            $"Received failed response command: {desktopFrameResponseCommand}." + Environment.NewLine +
                            $"Expected {nameof(desktopFrameResponseCommand.PreviewResponseStatus)}:"
                            + $" is {PreviewResponseStatus.Success}.");

                    // A Success status without a frame is also treated as a failure. Because
                    // ShowPreviewMessage only logs for Success, no message is put in the UI for
                    // this case.
                    if (desktopFrameResponseCommand.Frame == null)
                        throw new InvalidOperationAlrovelException(
                            $"Received empty desktop frame: {desktopFrameResponseCommand.Frame}. "
                            + $"Command received: {desktopFrameResponseCommand}. Frame should not be empty.");

                    // Only a response that matches the target, has a Success status and carries a
                    // frame reaches the display. The timer start after the catch then schedules
                    // the next request one interval later.
                    ClientCoreRuntimeContext.Instance.DisplayManager.SetPreviewFrame(
                        desktopFrameResponseCommand.Frame);
                }
                catch (Exception exception)
                {
                    // The count is reset only by SetStateNotPreviewing, so failures add up across
                    // the responses of one preview rather than being counted per frame.
                    TriesToPreviewFailRequest++;
                    // The message follows the response's own status. A target mismatch that
                    // carries Success only logs, a denial shows the denied text, and other
                    // statuses show the generic error.
                    ShowPreviewMessage(desktopFrameResponseCommand.PreviewResponseStatus);

                    // The count is compared after it is incremented. With
                    // MaxTriesToPreviewFailRequest at 0, the first failure gives 1 >= 0, so this
                    // branch logs and returns without restarting the timer. Frame requests stop
                    // while the state stays PreviewingTargetClient and the preview UI stays open.
                    if (TriesToPreviewFailRequest >= MaxTriesToPreviewFailRequest)
                    {
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(
                            GetType().Name,
                            $"At ProcessPreviewResponse, this error is not fatal, but will not request another preview."
                            + $" {nameof(TriesToPreviewFailRequest)}: {TriesToPreviewFailRequest}.",
                            exception);
                        return;
                    }

                    ClientCoreRuntimeContext.Instance.LogManager.LogException(
                         GetType().Name,
                         $"At ProcessPreviewResponse, this error is not fatal, requesting another preview."
                         + $" {nameof(TriesToPreviewFailRequest)}: {TriesToPreviewFailRequest}.",
                        exception);
                }

                // Starting the timer here, rather than sending at once, spaces each frame request
                // at least one interval after the previous response was handled.
                PreviewRequestTimer.Start();
            }
            catch (Exception exception)
            {
                // Reached for a null command or when no preview is running. The loop is not
                // restarted from here.
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At ProcessPreviewResponse, will not request another preview.",
                    exception);

                // FailedToGetFrame falls into the default case of ShowPreviewMessage, so the
                // generic failure text with the current target's name is set, even when the
                // response arrived while not previewing.
                ShowPreviewMessage(PreviewResponseStatus.FailedToGetFrame);
            }
        }

        /// <summary>
        /// Handles periodic timer to continue requesting preview.
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">EventArgs event</param>
        public void OnPreviewRequestTimerElapsed(object sender, EventArgs e)
        {
            try
            {
                // Stopping first means each tick sends at most one request. The next tick comes
                // only after ProcessPreviewResponse starts the timer again, so a request that gets
                // no answer halts the loop instead of piling up further requests.
                PreviewRequestTimer.Stop();

                // A tick after the preview ended sends nothing. Throwing routes the case to the
                // log, and the timer stays stopped.
                if (PreviewingStateModel.PreviewingState != PreviewingState.PreviewingTargetClient)
                    throw new InvalidOperationAlrovelException(
                         $"The expected {nameof(PreviewingState)}"
                         + $" to continue requesting {nameof(DesktopFrameRequestCommand)}"
                         + $" is: {PreviewingState.PreviewingTargetClient}."
                         + $" Actual: {PreviewingStateModel}. Stop requesting.");

                // The target id comes from the state model, where SetStatePreviewingTargetClient
                // stored it when the preview began.
                SendPreviewRequest(PreviewingStateModel.TargetClient.Id);
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At OnPreviewRequestTimerElapsed",
                    exception);
            }
        }

        /// <summary>
        /// Stops the preview request.
        /// </summary>
        /// <param name="targetClient">The target client.</param>
        public void StopPreviewRequest(UserInfo targetClient)
        {
            try
            {
                // Repeat calls are allowed. When already NotPreviewing, this only logs and then
                // resets the state anyway, which stops the timer again and asks the display
                // manager to hide the UI for the given client.
                if (PreviewingStateModel.PreviewingState == PreviewingState.NotPreviewing)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                            LogLevel.Information,
                            GetType().Name,
                            $"At StopPreviewRequest, already not previewing"
                            + $" (received {nameof(targetClient)} {targetClient})."
                            + $"{Environment.NewLine}Current {PreviewingStateModel}."
                            + "Either way State will be set to NotPreviewing again.");
                }

                // targetClient is passed on unchecked. It is used only to tell the display manager
                // which preview UI to hide.
                SetStateNotPreviewing(targetClient);
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At StopPreviewRequest",
                    exception);
            }
        }
         
        /// <summary>
        /// Starts the presentation request.
        /// </summary>
        /// <param name="targetClient">The target client.</param>
        public void StartPresentationRequest(UserInfo targetClient)
        {
            try
            {
                // The null check comes before any reset, so a null target leaves a running preview
                // untouched.
                if (targetClient == null)
                    throw new ArgumentNullException(nameof(targetClient));

                // A warning is logged when no preview is running, but the request still goes ahead
                // because the reset below works in either state.
                if (PreviewingStateModel.PreviewingState == PreviewingState.NotPreviewing)
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                            LogLevel.Warning,
                            GetType().Name,
                            $"At StartPresentationRequest, expected {nameof(PreviewingState)}:"
                            + $" {PreviewingState.PreviewingTargetClient}."
                            + $" Actual: {PreviewingStateModel.PreviewingState}."
                            + " Non-fatal error, can continue the request.");

                // Starting a presentation always ends the preview first: the target is cleared,
                // the timer stopped and the preview UI for this client hidden.
                SetStateNotPreviewing(targetClient);

                // The presentation request goes to the user passed in, whatever the preview state
                // was before the reset.
                SendStartPresentationRequest(targetClient.Id);
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At StartPresentationRequest",
                    exception);
            }
        }

        /// <summary>
        /// Processes the start presentation response.
        /// </summary>
        /// <param name="startDesktopSharingResponseCommand">The start desktop sharing response command.</param>
        public void ProcessStartPresentationResponse(StartDesktopSharingResponseCommand startDesktopSharingResponseCommand)
        {
            try
            {
                if (startDesktopSharingResponseCommand == null)
                    throw new ArgumentNullException(nameof(startDesktopSharingResponseCommand));

                // This response never changes the preview state. A preview started while the
                // request was pending is left running and only noted in the log.
                if (PreviewingStateModel.PreviewingState != PreviewingState.NotPreviewing)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                            LogLevel.Information,
                            GetType().Name,
                            $"At ProcessStartPresentationResponse, Requester received a command StartDesktopSharingResponseCommandbut is previewing.{Environment.NewLine}Expected {nameof(PreviewingState)} value"
                            + $" is: {PreviewingState.NotPreviewing}."
                            + $" Actual: {PreviewingStateModel.PreviewingState}.{Environment.NewLine}"
                            + "It may not be an issue if user started previewing while waiting for this response. Command will still be processed.");
                }

                // On a failed status the user sees a toast, and the throw sends the details to the
                // catch for logging. No state is changed and nothing is retried.
                if (startDesktopSharingResponseCommand.StartDesktopSharingResponseStatus != StartDesktopSharingResponseStatus.Success)
                {
                    ClientCoreRuntimeContext.Instance.NotificationManager.TryShowNotification(
                        new ToastRequest()
                        {
                            Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                            Body = StringResources.U4_TeacherFeature_StartPresentFailed
                        });

                    throw new InvalidOperationAlrovelException(
                            $"Received failed response command: {startDesktopSharingResponseCommand}." + Environment.NewLine +
                            $"Expected {nameof(startDesktopSharingResponseCommand.StartDesktopSharingResponseStatus)}:"
                            + $" is {PreviewResponseStatus.Success}.");
                }

                // A successful response only produces a debug log entry, because there is no state
                // for it to update.
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                    LogLevel.Debug,
                    GetType().Name,
                    "At ProcessStartPresentationResponse, received successful"
                    + $" response: {startDesktopSharingResponseCommand}.");

            }
            catch (Exception exception)
            {
                // Both a failed status and unexpected errors end here and are only logged.
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At ProcessStartPresentationResponse, fatal error, will not request another preview.",
                    exception);
            }
        }

        /// <summary>
        /// Stops the presentation request.
        /// </summary>
        /// <param name="targetClient">The target client.</param>
        public void StopPresentationRequest(UserInfo targetClient)
        {
            try
            {
                if (targetClient == null)
                    throw new ArgumentNullException(nameof(targetClient));

                // Unlike StartPresentationRequest, the preview is reset only when one is running.
                // The stop request below is sent either way.
                if (PreviewingStateModel.PreviewingState != PreviewingState.NotPreviewing)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                            LogLevel.Warning,
                            GetType().Name,
                            $"At StopPresentationRequest, expected {nameof(PreviewingState)}:"
                            + $" {PreviewingState.NotPreviewing}."
                            + $" Actual: {PreviewingStateModel.PreviewingState}."
                            + " Non-fatal error, value will be set to the expected and then can continue the request.");
                    SetStateNotPreviewing(targetClient);
                }

                // The stop request targets the user passed in, not the preview target, which may
                // already have been cleared.
                SendStopPresentationRequest(targetClient.Id);
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At StopPresentationRequest",
                    exception);
            }
        }

        /// <summary>
        /// Processes the stop presentation response.
        /// </summary>
        /// <param name="stopDesktopSharingResponseCommand">The stop desktop sharing response command.</param>
        public void ProcessStopPresentationResponse(StopDesktopSharingResponseCommand stopDesktopSharingResponseCommand)
        {
            try
            {
                if (stopDesktopSharingResponseCommand == null)
                    throw new ArgumentNullException(nameof(stopDesktopSharingResponseCommand));

                // As with the start response, a running preview is only logged, and the command is
                // still processed.
                if (PreviewingStateModel.PreviewingState != PreviewingState.NotPreviewing)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                        LogLevel.Information,
                        GetType().Name,
                        $"At ProcessStopPresentationResponse, Requester received a command StopDesktopSharingResponseCommandbut is previewing.{Environment.NewLine}Expected {nameof(PreviewingState)} value"
                        + $" is: {PreviewingState.NotPreviewing}."
                        + $" Actual: {PreviewingStateModel.PreviewingState}{Environment.NewLine}"
                        + "It may not be an issue if user started previewing while waiting for this response. Command will still be processed.");
                }

                // On a failed status, the toast takes its name from the preview state model rather
                // than from the command or from the user given to StopPresentationRequest.
                // Initials are used when Name is null.
                if (stopDesktopSharingResponseCommand.StopDesktopSharingResponseStatus
                    != StopDesktopSharingResponseStatus.Success)
                {
                    string model  
                        = PreviewingStateModel.TargetClient.Name ?? PreviewingStateModel.TargetClient.Initials;

                    ClientCoreRuntimeContext.Instance.NotificationManager.TryShowNotification(
                        new ToastRequest()
                        {
                            Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                            Body = RegexHelper.Replace(StringResources.U4_TeacherFeature_StopPresentFailed,"{username}",model)
                        });

                    // The throw only carries the failure details to the log. The toast has already
                    // been shown.
                    throw new InvalidOperationAlrovelException(
                            $"Received failed response command: {stopDesktopSharingResponseCommand}." + Environment.NewLine +
                            $"Expected {nameof(stopDesktopSharingResponseCommand.StopDesktopSharingResponseStatus)}:"
                            + $" is {PreviewResponseStatus.Success}.");
                }

                // A successful response is only logged.
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                    LogLevel.Debug,
                    GetType().Name,
                    "At ProcessStopPresentationResponse, received successful"
                    + $" response: {stopDesktopSharingResponseCommand}.");

            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At ProcessStopPresentationResponse, fatal error, will not request another preview.",
                    exception);
            }
        }

        /// <summary>
        /// Handles the user removed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="userInfo">The user information.</param>
        public void OnUserRemoved(object sender, UserInfo userInfo)
        {
            try
            {
                // Preview buttons are refreshed for every removal, before the state checks, so
                // they also update when no preview is running. SessionContext is read without a
                // null check here, so a missing session raises an exception that the catch logs.
                ClientCoreRuntimeContext.Instance.DisplayManager.UpdatePreviewButtons(
                    ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo);

                // Only the removal of the user currently being previewed ends the preview. Any
                // other removal stops after the button refresh.
                if (PreviewingStateModel.PreviewingState != PreviewingState.PreviewingTargetClient)
                    return;

                if (userInfo.Id != PreviewingStateModel.TargetClient.Id)
                    return;

                // The stop runs before the toast, so the preview is already reset by the time the
                // moderator is told that the previewed participant left.
                StopPreviewRequest(userInfo);

                ClientCoreRuntimeContext.Instance.NotificationManager.TryShowNotification(
                    new ToastRequest()
                    {
                        Title = StringResources.U4_LocalNotification_IntelAlrovelApp,
                        Body = StringResources.U4_TeacherFeature_PreviewedUserLeftSession
                    });

            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At OnUserRemoved, exception will not be propagated further.",
                    exception);
            }
        }

        /// <summary>
        /// Handles the user added event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="userInfo">The user information.</param>
        public void OnUserAdded(object sender, UserInfo userInfo)
        {
            try
            {
                // Adding a user affects only the preview buttons, never a running preview.
                ClientCoreRuntimeContext.Instance.DisplayManager.UpdatePreviewButtons(
                        ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo);
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At OnUserAdded, exception will not be propagated further.",
                    exception);
            }
        }

        /// <summary>
        /// Handles the user updated event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="userInfo">The user information.</param>
        public void OnUserUpdated(object sender, UserInfo userInfo)
        {
            try
            {
                ClientCoreRuntimeContext.Instance.DisplayManager.UpdatePreviewButtons(
                    ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo);

                if (PreviewingStateModel.PreviewingState != PreviewingState.PreviewingTargetClient)
                    return;

                // A target who starts presenting ends the preview. The local user's info, not the
                // target's, is what StopPreviewRequest passes to the display manager when hiding
                // the UI.
                if (userInfo.IsPresenting && userInfo.Id == PreviewingStateModel.TargetClient.Id)
                {
                    StopPreviewRequest(ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo);
                }
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At OnUserUpdated, exception will not be propagated further.",
                    exception);
            }
        }

        /// <summary>
        /// Handles myUserInfo update event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="userInfo">The user information.</param>
        public void OnMyUserInfoUpdate(object sender, UserInfo userInfo)
        {
            try
            {
                ClientCoreRuntimeContext.Instance.DisplayManager.UpdatePreviewButtons(
                        ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo);

                if (PreviewingStateModel.PreviewingState != PreviewingState.PreviewingTargetClient)
                    return;

                // The role is read from the session context through RequesterUserRole, not from
                // the userInfo argument, which is only passed on to StopPreviewRequest. Losing the
                // Moderator role ends a running preview.
                if (RequesterUserRole != ModerationRole.Moderator)
                    StopPreviewRequest(userInfo);
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At OnMyUserInfoUpdate, exception will not be propagated further.",
                    exception);
            }
        }
        
        /// <summary>
        /// Handles hub displays updated event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="physicalDisplays">The physical displays.</param>
        public void OnHubDisplaysUpdated(object sender, Collection<PhysicalDisplay> physicalDisplays)
        {
            try
            {
                ClientCoreRuntimeContext.Instance.DisplayManager.UpdatePreviewButtons(
                    ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo);

                if (PreviewingStateModel.PreviewingState != PreviewingState.PreviewingTargetClient)
                    return;

                // The loop walks the copy returned by CloneCollectionWithLock rather than the
                // event's collection itself.
                var clonedHubDisplays = physicalDisplays.CloneCollectionWithLock();

                foreach (var display in clonedHubDisplays)
                {
                    // The preview stops once any primary display carries more than
                    // LimitOfPresenterOnMainDisplay presentations: 4 stops it and 3 does not. With
                    // several such displays, StopPreviewRequest runs again for each one, which
                    // only repeats the reset.
                    if (display.IsPrimary && display.NumberOfPresentations > LimitOfPresenterOnMainDisplay)
                    {
                        StopPreviewRequest(ClientCoreRuntimeContext.Instance.SessionContext.MyUserInfo);
                    }
                }
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At OnHubDisplaysUpdated, exception will not be propagated further.",
                    exception);
            }
        }

        /// <summary>
        /// Handles the connection lost event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="userInfo">The user information.</param>
        public void OnConnectionLost(object sender, UserInfo userInfo)
        {
            try
            {
                // Only a running preview is stopped when the connection drops. The presentation
                // state isn't touched here.
                if (PreviewingStateModel.PreviewingState == PreviewingState.PreviewingTargetClient)
                {
                    StopPreviewRequest(userInfo);
                }
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    "At OnConnectionLost, exception will not be propagated further.",
                    exception);
            }
        }

        /// <summary>
        /// Shows the preview message.
        /// </summary>
        /// <param name="previewResponseStatus">The preview response status.</param>
        private void ShowPreviewMessage(PreviewResponseStatus previewResponseStatus)
        {
            try
            {
                // The name falls back to Initials when Name is null and is read for every status.
                // If TargetClient itself is null, the exception is caught below, logged, and no
                // message is shown.
                string targetName
                    = PreviewingStateModel.TargetClient.Name ?? PreviewingStateModel.TargetClient.Initials;

                switch (previewResponseStatus)
                {
                    // Success is not expected here. It arrives only from the inner catch of
                    // ProcessPreviewResponse, for example when a Success response has no frame or
                    // comes from another user, and it is just logged.
                    case PreviewResponseStatus.Success:
                        ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                            LogLevel.Information,
                            GetType().Name,
                            $"At {nameof(ShowPreviewMessage)}, expected en Error (or not success) type of"
                            + $" {nameof(PreviewResponseStatus)}, actual: {previewResponseStatus}.");
                        break;
                    // Reached only from ProcessPreviewResponse while the target has not yet
                    // answered. The processing text with the target's name lets the moderator see
                    // that the preview is waiting.
                    case PreviewResponseStatus.WaitingForUserConfirmation:

                        var previewWaitingUserMessage
                            = RegexHelper.Replace(
                                StringResources.U4_TeacherFeature_ProcessingPreview,
                                "{username}",
                                targetName);

                        ClientCoreRuntimeContext.Instance.DisplayManager.SetPreviewWaitingForUserMessage(
                            previewWaitingUserMessage);

                        break;
                    // A denial gets its own text, separate from the generic failure text, so the
                    // moderator can tell a refusal from an error.
                    case PreviewResponseStatus.FailedUserDeniedPreview:

                        var previewDeniedMessage
                            = RegexHelper.Replace(
                                StringResources.U4_TeacherFeature_UnableToPreviewContentOf,
                                "{username}",
                                targetName);

                        ClientCoreRuntimeContext.Instance.DisplayManager.SetPreviewDeniedMessage(
                            previewDeniedMessage);
                        
                        break;
                    // Every other status, including FailedToGetFrame passed in by the outer catch
                    // of ProcessPreviewResponse, gets the generic failure text.
                    default:

                       var previewErrorMessage
                            = RegexHelper.Replace(
                                StringResources.U4_TeacherFeature_FailedToPreview,
                                "{username}",
                                targetName);
                        
                        ClientCoreRuntimeContext.Instance.DisplayManager.SetPreviewDefaultErrorMessage(
                            previewErrorMessage);

                        break;
                }
            }
            catch (Exception exception)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(
                    GetType().Name,
                    $"At {nameof(ShowPreviewMessage)}, {nameof(previewResponseStatus)}: {previewResponseStatus}.",
                    exception);
            }
        }

        /// <summary>
        /// Sends the preview request.
        /// </summary>
        /// <param name="targetId">The target id.</param>
        private void SendPreviewRequest(Guid targetId)
        {
            // RequesterUserId falls back to Guid.Empty when the session has no user info, so the
            // command is still built and queued in that case.
            var requestCommand =
                new DesktopFrameRequestCommand(CommandSerializer)
                {
                    PreviewRequestType = PreviewRequestType.PreviewRequest,
                    RequesterUserId = RequesterUserId,
                    TargetUserId = targetId
                };

            var message = requestCommand.ToMessage();

            // Nothing waits for a reply here. The loop continues only when ProcessPreviewResponse
            // starts the timer again.
            ClientCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(message);
        }

        /// <summary>
        /// Sends the start presentation request from current client to specified client.
        /// </summary>
        /// <param name="targetId">The target identifier.</param>
        private void SendStartPresentationRequest(Guid targetId)
        {
            // Unlike the frame request, this command sets no request type, only the requester and
            // the target.
            var requestCommand =
                new StartDesktopSharingRequestCommand(CommandSerializer)
                {
                    RequesterUserId = RequesterUserId,
                    TargetUserId = targetId
                };

            var message = requestCommand.ToMessage();
            // The result of TryEnqueueMessage isn't checked, so the debug entry below is written
            // whether or not the message was queued.
            ClientCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(message);
            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                LogLevel.Debug,
                GetType().Name,
                $"At SendStartPresentationRequest, sent {requestCommand}.");
        }

        /// <summary>
        /// Sends the stop presentation request.
        /// </summary>
        /// <param name="targetId">The target identifier.</param>
        private void SendStopPresentationRequest(Guid targetId)
        {
            // Built the same way as the start request, with requester and target only.
            var requestCommand =
                new StopDesktopSharingRequestCommand(CommandSerializer)
                {
                    RequesterUserId = RequesterUserId,
                    TargetUserId = targetId
                };

            var message = requestCommand.ToMessage();
            // As with the start request, the enqueue result isn't checked before the debug entry
            // is written.
            ClientCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(message);
            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                LogLevel.Debug,
                GetType().Name,
                $"At StopPresentationRequest, sent {requestCommand}.");
        }
        
        /// <summary>
        /// Sets the state the client is not previewing any client.
        /// </summary>
        /// <param name="targetClient">The target client.</param>
        private void SetStateNotPreviewing(UserInfo targetClient)
        {
            // The counter is cleared first and the timer stopped, so the next preview begins with
            // a zero failure count and no tick pending from this one.
            TriesToPreviewFailRequest = 0;
            PreviewRequestTimer.Stop();
            // From here on, ProcessPreviewResponse and the timer handler reject anything for the
            // old target, because both require PreviewingTargetClient.
            PreviewingStateModel.PreviewingState = PreviewingState.NotPreviewing;
            // The target is replaced with a new UserInfo rather than null, so the later reads of
            // TargetClient.Name in ShowPreviewMessage and ProcessStopPresentationResponse run
            // against an empty user.
            PreviewingStateModel.TargetClient = new UserInfo();

            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                LogLevel.Debug,
                GetType().Name,
                $"At SetStateNotPreviewing, PreviewingState:"
                    + $" {PreviewingStateModel.PreviewingState}.");

            // The UI is hidden last, after the state is reset, for whichever client the caller
            // passed in. That may be the target, the local user or null.
            ClientCoreRuntimeContext.Instance.DisplayManager.HidePreviewParticipantUi(targetClient);
        }

        /// <summary>
        /// Sets the state the client is previewing target client.
        /// </summary>
        /// <param name="targetClient">The target client.</param>
        private void SetStatePreviewingTargetClient(UserInfo targetClient)
        {
            // A null target throws before anything changes, so the model never reads
            // PreviewingTargetClient without a target.
            PreviewingStateModel.TargetClient = targetClient
                ?? throw new ArgumentNullException(nameof(targetClient));

            // The state is set after the target, so any handler that sees PreviewingTargetClient
            // finds the new target already in place.
            PreviewingStateModel.PreviewingState = PreviewingState.PreviewingTargetClient;

            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(
                LogLevel.Debug,
                GetType().Name,
                $"At SetStatePreviewingTargetClient, PreviewingState:"
                + $" {PreviewingStateModel.PreviewingState}.");
        }
    }
}
