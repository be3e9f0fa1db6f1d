using System;
using System.Collections.Generic;
using System.Linq;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Commands;
using Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Constants;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule
{
    /// <summary>
    /// Remote view module of the peer-to-peer hub: it keeps the presentations that the screen
    /// sharing module receives, announces them to every participant's remote view and answers
    /// their requests for the list, for frames and with annotations.
    /// </summary>
    public class PeerToPeerRemoteView
    {
        private readonly PeerToPeerManager _runtimeContext;
        private readonly IPeerToPeerModuleManager _peerToPeerModuleManager;
        private readonly Dictionary<Guid, DisplayView> _presentations = new Dictionary<Guid, DisplayView>();

        public PeerToPeerRemoteView(PeerToPeerManager runtimeContext, IPeerToPeerModuleManager peerToPeerModuleManager)
        {
            _runtimeContext = runtimeContext ?? throw new ArgumentNullException(nameof(runtimeContext));
            _peerToPeerModuleManager = peerToPeerModuleManager ?? throw new ArgumentNullException(nameof(peerToPeerModuleManager));
            ModuleInfo = new ModuleInfo
            {
                Description = "Remote view hub module",
                Copyright = "Copyright description",
                Id = RemoteViewMessageConstants.RemoteViewModuleId,
                Name = "RemoteViewHubModule",
                SupportedPlatforms = ModuleSupportedPlatform.All
            };
        }

        public ModuleInfo ModuleInfo { get; }

        public void IncomingMessage(Message message)
        {
            try
            {
                switch ((RemoteViewMessageIdentifier)message.DataType)
                {
                    case RemoteViewMessageIdentifier.RemoteViewGetAllPresentationsRequest:
                        var response = new RemoteViewGetAllPresentationsResponse(_runtimeContext.CommandSerializer);
                        lock (_presentations)
                        {
                            foreach (var displayView in _presentations.Values)
                            {
                                response.Presentations.Add(ToPresentation(displayView));
                            }
                        }
                        SendTo(response.ToMessage(), message.SourceId);
                        break;

                    case RemoteViewMessageIdentifier.RemoteViewGetFrameRequest:
                        var request = _runtimeContext.CommandSerializer.Deserialize<RemoteViewGetFrameRequest>(message.Data);
                        var presentation = GetPresentation(request.Id);
                        var frame = presentation == null ? null : _peerToPeerModuleManager.GetScreenShot(request.Id);
                        if (frame == null) return;
                        // The whole frame goes as one tile, whatever frame type was asked for.
                        var frameResponse = new RemoteViewGetFrameResponse(_runtimeContext.CommandSerializer)
                        {
                            FrameType = request.FrameType,
                            Id = request.Id
                        };
                        frameResponse.Tiles.Add(new Tile { Data = frame, Width = presentation.Width, Height = presentation.Height });
                        SendTo(frameResponse.ToMessage(), message.SourceId);
                        break;

                    case RemoteViewMessageIdentifier.RemoteViewSendAnnotation:
                        var annotation = _runtimeContext.CommandSerializer.Deserialize<RemoteViewSendAnnotation>(message.Data);
                        lock (_presentations)
                        {
                            if (!_presentations.TryGetValue(annotation.Id, out var view) || !view.AllowRemoteAnnotations) return;
                        }
                        _peerToPeerModuleManager.SendAnnotations(annotation.Id, annotation.Stroke);
                        break;
                }
            }
            catch (Exception e)
            {
                _runtimeContext.LogManager.LogException(GetType().Name, $"At IncomingMessage of DataType {message?.DataType}", e);
            }
        }

        public void AddNewPresentation(DisplayView displayView)
        {
            lock (_presentations)
            {
                _presentations[displayView.Id] = displayView;
            }

            Broadcast(new RemoteViewPresentationStarted(_runtimeContext.CommandSerializer) { Presentation = ToPresentation(displayView) }.ToMessage());
        }

        public void UpdateRemoteAnnotations(Guid presentationId, bool enableRemoteAnnotations)
        {
            DisplayView displayView;
            lock (_presentations)
            {
                if (!_presentations.TryGetValue(presentationId, out displayView)) return;
                displayView.AllowRemoteAnnotations = enableRemoteAnnotations;
            }

            Broadcast(new RemoteViewPresentationUpdated(_runtimeContext.CommandSerializer) { Presentation = ToPresentation(displayView) }.ToMessage());
        }

        public void RemovePresentation(Guid presentationId)
        {
            lock (_presentations)
            {
                if (!_presentations.Remove(presentationId)) return;
            }

            Broadcast(new RemoteViewPresentationStopped(_runtimeContext.CommandSerializer) { Id = presentationId }.ToMessage());
        }

        public void RemoveAllPresentations()
        {
            List<Guid> presentationIds;
            lock (_presentations)
            {
                presentationIds = _presentations.Keys.ToList();
            }

            foreach (var presentationId in presentationIds)
            {
                RemovePresentation(presentationId);
            }
        }

        public void Stop()
        {
            _runtimeContext.LogManager.LogMessage(LogLevel.Info, GetType().Name, "Stop");
            RemoveAllPresentations();
        }

        private Presentation GetPresentation(Guid presentationId)
        {
            lock (_presentations)
            {
                return _presentations.TryGetValue(presentationId, out var displayView) ? ToPresentation(displayView) : null;
            }
        }

        private static Presentation ToPresentation(DisplayView displayView)
        {
            var size = displayView.HubAllocationInfo?.PhysicalDisplay?.Size;
            return new Presentation
            {
                Id = displayView.Id,
                UserInfo = displayView.HubAllocationInfo?.UserInfo,
                HubInfo = displayView.HubAllocationInfo?.HubInfo,
                Width = size?.Width ?? 0,
                Height = size?.Height ?? 0
            };
        }

        private void SendTo(Message message, Guid targetId)
        {
            message.TargetId = targetId;
            Broadcast(message);
        }

        private void Broadcast(Message message)
        {
            _runtimeContext.MessageRouter.TryBreakAndEnqueueMessage(message, out _);
        }
    }
}
