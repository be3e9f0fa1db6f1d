using Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Constants;
using CoreMessagesIdentifier = Intel.Alrovel.Common.Command.MessageConstants.CoreMessagesIdentifier;

namespace Intel.Alrovel.Windows.Core
{
    /// <summary>
    /// Message.DataType values of the messages that are not core commands: the WebRTC offer and
    /// the remote view module's own messages.
    /// </summary>
    public static class DataType
    {
        public const int WebRtcCommandJson = (int)CoreMessagesIdentifier.WebRtcSdpOffer;
        public const int RemoteViewGetAllPresentationsResponse = (int)RemoteViewMessageIdentifier.RemoteViewGetAllPresentationsResponse;
        public const int RemoteViewStarted = (int)RemoteViewMessageIdentifier.RemoteViewPresentationStarted;
        public const int RemoteViewUpdated = (int)RemoteViewMessageIdentifier.RemoteViewPresentationUpdated;
        public const int RemoteViewStopped = (int)RemoteViewMessageIdentifier.RemoteViewPresentationStopped;
        public const int RemoteViewGetFrameRequest = (int)RemoteViewMessageIdentifier.RemoteViewGetFrameRequest;
        public const int RemoteViewGetFrameResponse = (int)RemoteViewMessageIdentifier.RemoteViewGetFrameResponse;
        public const int RemoteViewSendAnnotation = (int)RemoteViewMessageIdentifier.RemoteViewSendAnnotation;
    }
}
