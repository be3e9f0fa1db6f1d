namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Protocol
{
    /// <summary>
    /// ModuleMessageConstants class.
    /// </summary>
    public class ModuleMessageConstants
    {
        /// <summary>
        /// Mappings between screen sharing messages and their data types.
        /// </summary>
        public enum ScreenSharingModuleMessagesIdentifier
        {
            #region Client-Hub messages

            /// <summary>
            /// Screen capabilities request
            /// </summary>
            ScreenSharingCapabilitiesRequest = 1,

            /// <summary>
            /// Screen capabilities response
            /// </summary>
            ScreenSharingCapabilitiesResponse = 2,

            /// <summary>
            /// Screen sharing start request
            /// </summary>
            ScreenSharingStartRequest = 3,

            /// <summary>
            /// Screen sharing start response
            /// </summary>
            ScreenSharingStartResponse = 4,

            /// <summary>
            /// take over message
            /// </summary>
            ScreenSharingTakeover = 5,

            /// <summary>
            /// Notification about configuration change
            /// </summary>
            ScreenSharingConfigChanged = 6,

            /// <summary>
            /// User sharing notification
            /// </summary>
            ScreenSharingUsersSharing = 7,

            /// <summary>
            /// Notification about stop sharing request
            /// </summary>
            ScreenSharingStopRequest = 8,
            
            /// <summary>
            /// Screen sharing image transfer (deprecated)
            /// </summary>
            ScreenSharingImageData = 9,
            
            /// <summary>
            /// Annotation request
            /// </summary>
            ScreenSharingAnnotationRequest = 16,

            /// <summary>
            /// Screen Sharing Sdp offer
            /// </summary>
            ScreenSharingSdpOffer = 17,

            /// <summary>
            /// Screen Sharing Sdp answer
            /// </summary>
            ScreenSharingSdpAnswer = 18,

            /// <summary>
            /// RFT block data request
            /// </summary>
            ScreenSharingRftDataBlockRequest = 19,

            /// <summary>
            /// RFT block data response
            /// </summary>
            ScreenSharingRftDataBlockResponse = 20,

            #endregion

            #region Hub-Client messages

            /// <summary>
            /// New coordinates of the cursor.
            /// </summary>
            ScreenSharingNewCursorPostion = 21,

            /// <summary>
            /// Annotations new stroke notification
            /// </summary>
            ScreenSharingNewAnnotationStroke = 22,
            
            /// <summary>
            /// Screen Sharing resolution change notification 
            /// </summary>
            ScreenSharingResolutionChangeNotification = 23,

            /// <summary>
            /// Take over request
            /// </summary>
            ScreenSharingTakeOverRequest = 24,

            /// <summary>
            /// Request to change client capabilities
            /// </summary>
            ScreenSharingChangeClientCapabilitiesRequest = 25,

            /// <summary>
            /// Notification about changed client capabilities
            /// </summary>
            ScreenSharingChangeClientCapabilitiesResponse = 32,

            /// <summary>
            /// Take over notification
            /// </summary>
            ScreenSharingTakeOverNotification = 33,

            #endregion
        }
    }
}
