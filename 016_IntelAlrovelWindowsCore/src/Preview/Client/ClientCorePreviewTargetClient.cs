using System;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Intel.Alrovel.Windows.Core.CoreException;
using Intel.Alrovel.Windows.Core.Display;

namespace Intel.Alrovel.Windows.Core.Preview.Client
{
    /// <summary>
    /// Answers preview, start-presentation and stop-presentation requests aimed at this client's
    /// own user, and toggles the preview notice. Each request either gets exactly one response or,
    /// on a fatal error, none.
    /// </summary>
    public class ClientCorePreviewTargetClient : IClientCorePreviewTargetClient
    {
        #region Properties

        /// <summary>
        /// Guid.Empty when there is no session or user yet, so every incoming TargetUserId check
        /// fails until a session exists.
        /// </summary>
        public Guid TargetUserId =>
            ClientCoreRuntimeContext.Instance.SessionContext?.MyUserInfo?.Id ?? Guid.Empty;

        /// <summary>
        /// Read afresh from the session context on each access, so two reads in one method can
        /// differ if the session changes in between.
        /// </summary>
        public bool TargetUserSupportsPreview =>
            ClientCoreRuntimeContext.Instance.SessionContext?.MyUserInfo?.SupportsPreview ?? false;

        public bool TargetUserIsPresenting =>
            ClientCoreRuntimeContext.Instance.SessionContext?.MyUserInfo?.IsPresenting ?? false;

        public IScreenCaptureHandler ScreenCaptureHandler { get; }

        public ICommandSerializer CommandSerializer => ClientCoreRuntimeContext.Instance.CommandSerializer;

        /// <summary>
        /// Only used to log the first response sent to each requester. It holds the last requester
        /// whether or not that response succeeded.
        /// </summary>
        private Guid LastSuccessfulPreviewRequesterUserId { get; set; }

        #endregion

        #region Constructor

        public ClientCorePreviewTargetClient(IScreenCaptureHandler screenCaptureHandlerHelper)
        {
            ScreenCaptureHandler = screenCaptureHandlerHelper;
        }

        #endregion

        /// <summary>
        /// Errors before the response is built (null command, wrong target) are logged and no
        /// response is sent. Errors while capturing the frame still produce a failure response.
        /// </summary>
        public void ProcessPreviewRequest(DesktopFrameRequestCommand desktopFrameRequestCommand)
        {
            // Just log. We will not send any DesktopFrameResponseCommand if an error happens.
            try
            {
                // Checked inside the try so the outer catch logs it rather than it reaching the
                // caller.
                if (desktopFrameRequestCommand == null) throw new ArgumentNullException(nameof(desktopFrameRequestCommand));

                // Verifying the TargetUserId if the command is intended for this Client's user.
                if (desktopFrameRequestCommand.TargetUserId != TargetUserId) throw
                    new InvalidOperationAlrovelException($"The TargetUserId of the {nameof(DesktopFrameRequestCommand)}" +
                        $" is {desktopFrameRequestCommand.TargetUserId}. Expected {TargetUserId}." +
                        " Seems the command is intended for another target client.");

                // Prepare the response and set success as false.
                var desktopFrameResponseCommand = new DesktopFrameResponseCommand(CommandSerializer)
                {
                    RequesterUserId = desktopFrameRequestCommand.RequesterUserId,
                    TargetUserId = TargetUserId,
                    PreviewResponseStatus = PreviewResponseStatus.FailedToGetFrame
                };

                // Check if client supports preview. The image will not be set on the command if it does not.
                if (!TargetUserSupportsPreview)
                {
                    // Without preview permission no capture is attempted, and the response carries
                    // FailTargetMissingPermissions.
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name,
                        $"At {nameof(ProcessPreviewRequest)}. Expected {nameof(TargetUserSupportsPreview)}:" +
                        $" {true}. Actual: {TargetUserSupportsPreview}.");
                    // Replaces the default FailedToGetFrame so the requester can tell missing
                    // permission apart from a capture failure.
                    desktopFrameResponseCommand.PreviewResponseStatus = PreviewResponseStatus.FailTargetMissingPermissions;
                }
                else if (TargetUserIsPresenting)
                {
                    // Present mode passes on top of preview mode. If the client is presenting, the preview
                    // will not be sent by the client.
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name,
                        $"At {nameof(ProcessPreviewRequest)}. Expected {nameof(TargetUserIsPresenting)}:" +
                        $" {false}. Actual: {TargetUserSupportsPreview}.");
                    desktopFrameResponseCommand.PreviewResponseStatus = PreviewResponseStatus.FailAlreadyPresenting;
                }
                else
                {
                    // Inner try keeps a capture failure from escaping to the outer catch, so a
                    // FailedToGetFrame response is still sent.
                    try
                    {
                        // Attaches the PreviewImage to the RemoteCommand.
                        byte[] screenCaptureBytes = ScreenCaptureHandler.GetScreenCapture();
                        // A null or empty capture is treated as a failed capture: the throw routes
                        // it to the catch below, which clears Frame.
                        if (screenCaptureBytes == null) throw new ArgumentNullException("screenCaptureBytes is null.");
                        if (screenCaptureBytes.Length == 0) throw new ArgumentException($"{nameof(screenCaptureBytes)} length is {screenCaptureBytes.Length}.");
                        // Status is set to Success only after the bytes are known to be non-empty.
                        desktopFrameResponseCommand.PreviewResponseStatus = PreviewResponseStatus.Success;
                        desktopFrameResponseCommand.Frame = screenCaptureBytes;
                    }
                    catch (Exception exc)
                    {
                        // Resets Frame and status so a failure response never carries partial
                        // data.
                        desktopFrameResponseCommand.Frame = null;
                        desktopFrameResponseCommand.PreviewResponseStatus = PreviewResponseStatus.FailedToGetFrame;
                        // Just log. We will send the DesktopFrameResponseCommand without an image if we fail to get.
                        ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,$"At {nameof(ProcessPreviewRequest)}. Fail to get frame." +
                                       $"{Environment.NewLine}Sending {desktopFrameResponseCommand}.", exc);
                    }
                }

                // Always reached once the target check passes, whatever the status.
                SendPreviewResponse(desktopFrameResponseCommand);

                // Report when the first desktopFrameResponseCommand is sent.
                if(LastSuccessfulPreviewRequesterUserId != desktopFrameResponseCommand.RequesterUserId)
                {
                    // Comparison is by requester only, so alternating requesters log "first" each
                    // time they switch. Guid.Empty matches the initial value and is never logged.
                    LastSuccessfulPreviewRequesterUserId = desktopFrameResponseCommand.RequesterUserId;
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Info, GetType().Name,
                        $"At {nameof(ProcessPreviewRequest)}, sent the first {nameof(DesktopFrameResponseCommand)}" +
                        $" to requester {LastSuccessfulPreviewRequesterUserId}." +
                        $"{Environment.NewLine}Sent {desktopFrameResponseCommand}.");
                }

            }
            catch (Exception ex)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, 
                    $"At {nameof(ProcessPreviewRequest)}. Fatal error. Will not send" +
                    $" {nameof(DesktopFrameResponseCommand)}.",  ex);
            }
        }

        /// <summary>
        /// Starts sharing only if this user may preview and is not already presenting. Every other
        /// case sends a failure status.
        /// </summary>
        public void ProcessStartPresentationRequest(StartDesktopSharingRequestCommand startDesktopSharingRequestCommand)
        {
            try
            {
                if (startDesktopSharingRequestCommand == null) throw new
                        ArgumentNullException(nameof(startDesktopSharingRequestCommand));

                // Verifying the TargetUserId if the command is intended for this Client's user.
                if (startDesktopSharingRequestCommand.TargetUserId != TargetUserId) throw
                    new InvalidOperationAlrovelException($"The TargetUserId of the {nameof(DesktopFrameRequestCommand)}" +
                        $" is {startDesktopSharingRequestCommand.TargetUserId}. Expected {TargetUserId}." +
                        " Seems the command is intended for another target client.");

                // Prepare the response and set success as false.
                var startDesktopSharingResponseCommand = new StartDesktopSharingResponseCommand(CommandSerializer)
                {
                    RequesterUserId = startDesktopSharingRequestCommand.RequesterUserId,
                    TargetUserId = TargetUserId,
                    StartDesktopSharingResponseStatus = StartDesktopSharingResponseStatus.FailedToStartPresentation
                };

                // Same permission gate as preview: start is refused without preview support.
                if (!TargetUserSupportsPreview)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"At {nameof(ProcessStartPresentationRequest)}. Expected {nameof(TargetUserSupportsPreview)}:" +
                        $" {true}. Actual: {TargetUserSupportsPreview}.");
                    startDesktopSharingResponseCommand.StartDesktopSharingResponseStatus = StartDesktopSharingResponseStatus.FailTargetMissingPermissions;
                }
                else if (TargetUserIsPresenting)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"At {nameof(ProcessStartPresentationRequest)}. Expected {nameof(TargetUserIsPresenting)}:" +
                        $" {false}. Actual: {TargetUserIsPresenting}.");
                    startDesktopSharingResponseCommand.StartDesktopSharingResponseStatus = StartDesktopSharingResponseStatus.FailAlreadyPresenting;
                }
                    
                else
                {
                    // If the client supports preview and it is not presenting. Let's allow present mode.
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Debug, GetType().Name, $"At {nameof(ProcessStartPresentationRequest)}, applying {nameof(Module.Feature.Client.IClientFeatureModuleManager.StartDesktopScreenSharing)}.");
                    // Status becomes Success only if StartDesktopSharingScreenSharing returns
                    // without throwing. A throw here skips the response entirely.
                    ClientCoreRuntimeContext.Instance.FeatureModuleManager.StartDesktopScreenSharing();
                    startDesktopSharingResponseCommand.StartDesktopSharingResponseStatus = StartDesktopSharingResponseStatus.Success;
                }

                // Send the response back.
                SendStartPresentationResponse(startDesktopSharingResponseCommand);
            }
            catch (Exception ex)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, 
                    $"At {nameof(ProcessStartPresentationRequest)}." +
                    $" Fatal error. Will not send {nameof(StartDesktopSharingResponseCommand)}.", ex);
            }
        }

        /// <summary>
        /// Stopping when not presenting is reported as Success, so the requester sees the same
        /// result whether or not this call did the stop.
        /// </summary>
        public void ProcessStopPresentationRequest(StopDesktopSharingRequestCommand stopDesktopSharingRequestCommand)
        {
            try
            {
                if (stopDesktopSharingRequestCommand == null) throw
                    new ArgumentNullException(nameof(stopDesktopSharingRequestCommand));

                // Verifying the TargetUserId if the command is intended for this Client's user.
                if (stopDesktopSharingRequestCommand.TargetUserId != TargetUserId) throw
                    new InvalidOperationAlrovelException($"The TargetUserId of the {nameof(DesktopFrameRequestCommand)}" +
                        $" is {stopDesktopSharingRequestCommand.TargetUserId}. Expected {TargetUserId}." +
                        " Seems the command is intended for another target client.");

                // Prepare the response and set success as false.
                var stopDesktopSharingResponseCommand = new StopDesktopSharingResponseCommand(CommandSerializer)
                {
                    RequesterUserId = stopDesktopSharingRequestCommand.RequesterUserId,
                    TargetUserId = TargetUserId,
                    StopDesktopSharingResponseStatus = StopDesktopSharingResponseStatus.FailedToStopPresentation
                };

                // Permission is checked before presenting state, so a user without preview support
                // gets FailTargetMissingPermissions even while presenting.
                if (!TargetUserSupportsPreview)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Warning, GetType().Name, $"At {nameof(ProcessStopPresentationRequest)}. Expected {nameof(TargetUserSupportsPreview)}:" +
                        $" {true}. Actual: {TargetUserSupportsPreview}.");
                    stopDesktopSharingResponseCommand.StopDesktopSharingResponseStatus = StopDesktopSharingResponseStatus.FailTargetMissingPermissions;
                }
                else if (!TargetUserIsPresenting)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Notice, GetType().Name, $"At {nameof(ProcessStopPresentationRequest)}. Expected {nameof(TargetUserIsPresenting)}:" +
                        $" {true}. Actual: {TargetUserIsPresenting}." + Environment.NewLine +
                        "Nonetheless, a success response will be sent since client is already not presenting.");
                    // Idempotent stop: already stopped counts as success.
                    stopDesktopSharingResponseCommand.StopDesktopSharingResponseStatus = StopDesktopSharingResponseStatus.Success;
                }
                else
                {
                    // If the client supports preview and it is presenting. Let's stop presenting.
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Debug, GetType().Name, $"At {nameof(ProcessStopPresentationRequest)}, applying {nameof(Module.Feature.Client.IClientFeatureModuleManager.StopScreenSharing)}.");
                    // As with start, a throw here goes to the outer catch and no response is sent.
                    ClientCoreRuntimeContext.Instance.FeatureModuleManager.StopScreenSharing();
                    stopDesktopSharingResponseCommand.StopDesktopSharingResponseStatus = StopDesktopSharingResponseStatus.Success;
                }

                // Send the response back.
                SendStopPresentationResponse(stopDesktopSharingResponseCommand);
            }
            catch (Exception ex)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, $"At {nameof(ProcessStopPresentationRequest)}." +
                    $" Fatal error. Will not send {nameof(StopDesktopSharingResponseCommand)}.", ex);
            }
        }

        /// <summary>
        /// Shows the persistent preview notice only while this user supports preview and the status
        /// is OnPreview. Any other status or missing session hides it.
        /// </summary>
        public void OnPreviewStatusUpdated(object sender, SessionPreviewStatus previewStatus)
        {
            try
            {
                if (TargetUserSupportsPreview && previewStatus == SessionPreviewStatus.OnPreview)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Info, GetType().Name, $"At {nameof(OnPreviewStatusUpdated)}, Set visible Preview Persistent Disclaimer");
                    ClientCoreRuntimeContext.Instance.FeatureModuleManager
                        .UpdateVisibilityPreviewPersistentDisclaimer(true);
                }
                else
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Info, GetType().Name, $"At {nameof(OnPreviewStatusUpdated)}, Set collapsed Preview Persistent Disclaimer");
                    ClientCoreRuntimeContext.Instance.FeatureModuleManager
                        .UpdateVisibilityPreviewPersistentDisclaimer(false);
                }
            }
            catch (Exception ex)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(OnPreviewStatusUpdated)}", ex);
            }
        }

        /// <summary>
        /// Always hides the notice on connection loss, regardless of permission.
        /// </summary>
        public void OnConnectionLost(object sender, Common.Core.UserInfo userInfo)
        {
            try
            {
                // We do not check TargetUserSupportsPreview because the current Preview Status can be OffSink ->
                // we want the Registry to eventually become OffSink as well.
                ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Info, GetType().Name, $"At {nameof(OnConnectionLost)}, Set collapsed Preview Persistent Disclaimer");
                ClientCoreRuntimeContext.Instance.FeatureModuleManager
                    .UpdateVisibilityPreviewPersistentDisclaimer(false);
            }
            catch (Exception ex)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                    $"At {nameof(OnConnectionLost)}", ex);
            }
        }

        private void SendPreviewResponse(DesktopFrameResponseCommand desktopFrameResponseCommand)
        {
            Common.Command.Message message = desktopFrameResponseCommand.ToMessage();

            // The response goes through the breaking enqueue, unlike start/stop, presumably
            // because it carries frame bytes. The enqueue result is ignored and nothing is logged
            // on failure.
            ClientCoreRuntimeContext.Instance.MessageRouter.TryBreakAndEnqueueMessage( message, out bool enqueue );
        }

        private void SendStartPresentationResponse(StartDesktopSharingResponseCommand startDesktopSharingResponseCommand)
        {
            Common.Command.Message message = startDesktopSharingResponseCommand.ToMessage();
            // TryEnqueueMessage's result is not checked, so "sent" is logged even if queuing
            // fails.
            ClientCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(message);
            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Info, GetType().Name, $"At {nameof(SendStartPresentationResponse)}, sent {startDesktopSharingResponseCommand}.");
        }

        private void SendStopPresentationResponse(StopDesktopSharingResponseCommand stopDesktopSharingResponseCommand)
        {
            Common.Command.Message message = stopDesktopSharingResponseCommand.ToMessage();
            Core.Context.Client.ClientCoreRuntimeContext.Instance.MessageRouter.TryEnqueueMessage(message);
            ClientCoreRuntimeContext.Instance.LogManager.LogMessage(Common.Logging.LogLevel.Info, GetType().Name, $"At {nameof(SendStopPresentationResponse)}, sent {stopDesktopSharingResponseCommand}.");
        }
    }
}
