/*
 * Shared numbers and ids for the messaging layer: the byte size of a Guid, two length caps, the
 * fixed header size, the hub module id string, the core and target ids, and the numbers for the
 * core message kinds. The id properties are getters, so each read builds a new Guid value.
 */
using System;
using Intel.Alrovel.Common.Extensions;

namespace Intel.Alrovel.Common.Command
{
    public class MessageConstants
    {
        /// <summary>
        /// Matches the 16 bytes of a System.Guid, so the header arithmetic lines up with
        /// Guid.ToByteArray output.
        /// </summary>
        public static readonly int SizeOfGuid = 16;
        public static readonly int MaxCoreCommandLength = 104857600; // 100MB
        public static readonly int MaxRegularCommandLength = 1048576; // 1MB

        /// <summary>
        /// With four-byte ints this comes to 4 + 4 * 16 + 4 + 4 = 76 bytes.
        /// </summary>
        public static int HeaderSize
        {
            get
            {
                // Serialization Format + number of Guids * size of Guid + message priority + header length 
                return sizeof(int) + 4 * SizeOfGuid + sizeof(int) + sizeof(int);
            }
        }

        /// <summary>
        /// The hub core module's id, as the server names it in configuration items.
        /// </summary>
        public const string HubId = "16273cb9-27c4-4db1-9ceb-dd981323b6a2";

        public static Guid CoreId
        {
            get
            {
                // Data1 is 1 and every other part is zero, so the text form is
                // 00000001-0000-0000-0000-000000000000.
                return new Guid(1, 0, 0, new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 });
            }
        }

        public static Guid TargetBroadcastId
        {
            get
            {
                return new Guid().ToMax();
            }
        }
        public static Guid TargetLocalhostId
        {
            get
            {
                return Guid.Empty;
            }
        }
        
        public static Guid TargetModuleBroadcastId
        {
            get
            {
                // Built by the same expression as TargetBroadcastId.
                return new Guid().ToMax();
            }
        }
        /// <summary>
        /// The underlying type is int. A member without an initializer takes the value of the
        /// member just above it plus one, whether that member is an alias or not. Aliases may refer
        /// to members declared later, so changing an implicit member shifts every implicit value
        /// after it.
        /// </summary>
        public enum CoreMessagesIdentifier
        {
            // Each alias is placed so that ToString still gives its member's own name.
            NopCommand = 0,
            Nop = NopCommand,
            /// <summary>
            /// Follows Nop, which is 0, so this member and HeartBeat are 1. The chain runs on to
            /// SessionContextResponse at 9.
            /// </summary>
            HeartBeatCommandRequest,
            HeartBeat = HeartBeatCommandRequest,
            HeartBeatCommandResponse,
            HeartBeatResponse = HeartBeatCommandResponse,
            DropUserRequest,
            DropUserResponse,
            RequestLock,
            LockRequest = RequestLock,
            RequestUnlock,
            UnlockRequest = RequestUnlock,
            LockStatus,
            LockSessionResponse = LockStatus,
            SessionContextRequest,
            SessionContextResponse,
            /// <summary>
            /// Numbering jumps here, and no member has a value from 10 to 14.
            /// </summary>
            WebRtcSdpOffer = 15,
            /// <summary>
            /// UserRemoved through ModuleConfigurationRequest count on from here as 17 to 22.
            /// </summary>
            UserAdded = 16,
            UserRemoved,
            UserInfoChanged,
            HubAdded,
            HubRemoved,
            HubInfoChanged,
            ModuleConfigurationRequest,
            /// <summary>
            /// Forward reference: this takes 23 from ModuleConfigurationResponse, which is declared
            /// on the next line.
            /// </summary>
            ModuleConfigurationByMacResponse = ModuleConfigurationResponse,
            ModuleConfigurationResponse = 23,
            ConfigurationRequest,
            ConfigurationResponse,
            PromoteMeToModeratorRequest = RequestPromoteMeToModerator,
            RequestPromoteMeToModerator = 26,
            PromoteMeToModeratorResponse,
            PromoteUserToRoleRequest = RequestPromoteUserToRole,
            RequestPromoteUserToRole = 28,
            PromoteUserToRoleResponse,
            /// <summary>
            /// No member has 30 or 31; explicit values hold these two at 32 and 33.
            /// </summary>
            TakeOverTokenRequest = 32,
            TakeOverTokenResponse = 33,
            /// <summary>
            /// The five members that follow run on implicitly from 49 to 53.
            /// </summary>
            UserSetupRequest = 48,
            UserSetupResponse,
            UserInfoChangeRequest,
            ModuleStatusChanged,
            ModuleConfigurationByModuleIdRequest,
            ModuleConfigurationByModuleIdResponse,
            /// <summary>
            /// From here down every member has an explicit value or aliases one, so a member
            /// inserted above does not shift these.
            /// </summary>
            DesktopFrameRequestCommand = 81,
            DesktopFrameRequest = DesktopFrameRequestCommand,
            DesktopFrameResponseCommand = 82,
            DesktopFrameResponse = DesktopFrameResponseCommand,
            StartDesktopSharingRequest = StartDesktopSharingRequestCommand,
            StartDesktopSharingRequestCommand = 83,
            StartDesktopSharingResponse = StartDesktopSharingResponseCommand,
            StartDesktopSharingResponseCommand = 84,
            StopDesktopSharingRequest = StopDesktopSharingRequestCommand,
            StopDesktopSharingRequestCommand = 85,
            StopDesktopSharingResponse = StopDesktopSharingResponseCommand,
            StopDesktopSharingResponseCommand = 86,
            ExecuteRequest = ExecuteCommandRequest,
            /// <summary>
            /// The highest values are 252 to 255, and 255 is the largest value in the enum.
            /// </summary>
            ExecuteCommandRequest = 252,
            ExecuteCommandResponse = 253,
            AuthorizationRequest = 254,
            AuthorizationResponse = 255
        }
    }
}
