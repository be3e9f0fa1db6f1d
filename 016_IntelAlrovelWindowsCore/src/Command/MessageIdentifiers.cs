using Intel.Alrovel.Common.Context;
using CoreModerationMode = Intel.Alrovel.Common.Core.ModerationMode;
using CoreMessagesIdentifier = Intel.Alrovel.Common.Command.MessageConstants.CoreMessagesIdentifier;

namespace Intel.Alrovel.Windows.Core.Command
{
    // The names under which the core commands give their Message.DataType. The receivers are keyed
    // by 003's CoreMessagesIdentifier, so every value here is that enum's value.

    public enum MessageIdentificationKeyCore
    {
        HeartBeatRequest = (int)CoreMessagesIdentifier.HeartBeatCommandRequest,
        HeartBeatResponse = (int)CoreMessagesIdentifier.HeartBeatCommandResponse,
        DropUserRequest = (int)CoreMessagesIdentifier.DropUserRequest,
        UserAdded = (int)CoreMessagesIdentifier.UserAdded,
        UserRemoved = (int)CoreMessagesIdentifier.UserRemoved,
        UserInfoChanged = (int)CoreMessagesIdentifier.UserInfoChanged,
        UserSetupRequest = (int)CoreMessagesIdentifier.UserSetupRequest,
        UserSetupResponse = (int)CoreMessagesIdentifier.UserSetupResponse,
        AuthorizationRequest = (int)CoreMessagesIdentifier.AuthorizationRequest,
        AuthorizationResponse = (int)CoreMessagesIdentifier.AuthorizationResponse
    }

    public enum CommandName
    {
        ModuleConfigurationByModuleIdRequest = (int)CoreMessagesIdentifier.ModuleConfigurationByModuleIdRequest,
        ModuleConfigurationByModuleIdResponse = (int)CoreMessagesIdentifier.ModuleConfigurationByModuleIdResponse,
        DesktopFrameRequest = (int)CoreMessagesIdentifier.DesktopFrameRequestCommand,
        DesktopFrameResponse = (int)CoreMessagesIdentifier.DesktopFrameResponseCommand,
        StartDesktopSharingRequest = (int)CoreMessagesIdentifier.StartDesktopSharingRequestCommand,
        StartDesktopSharingResponse = (int)CoreMessagesIdentifier.StartDesktopSharingResponseCommand,
        StopDesktopSharingRequest = (int)CoreMessagesIdentifier.StopDesktopSharingRequestCommand,
        StopDesktopSharingResponse = (int)CoreMessagesIdentifier.StopDesktopSharingResponseCommand
    }

    public static class CommandCoreTypes
    {
        public const int Nop = (int)CoreMessagesIdentifier.NopCommand;
        public const int DropUserResponse = (int)CoreMessagesIdentifier.DropUserResponse;
        public const int LockSession = (int)CoreMessagesIdentifier.RequestLock;
        public const int UnlockSession = (int)CoreMessagesIdentifier.RequestUnlock;
        public const int LockStatusResponse = (int)CoreMessagesIdentifier.LockStatus;
        public const int SessionConfigurationRequest = (int)CoreMessagesIdentifier.SessionContextRequest;
        public const int SessionConfigurationResponse = (int)CoreMessagesIdentifier.SessionContextResponse;
        public const int HubAdded = (int)CoreMessagesIdentifier.HubAdded;
        public const int HubRemoved = (int)CoreMessagesIdentifier.HubRemoved;
        public const int HubInfoChanged = (int)CoreMessagesIdentifier.HubInfoChanged;
        public const int ModuleConfigurationRequest = (int)CoreMessagesIdentifier.ModuleConfigurationRequest;
        public const int ModuleConfigurationResponse = (int)CoreMessagesIdentifier.ModuleConfigurationResponse;
        public const int ConfigurationRequest = (int)CoreMessagesIdentifier.ConfigurationRequest;
        public const int ConfigurationResponse = (int)CoreMessagesIdentifier.ConfigurationResponse;
        public const int PromoteToModeratorRequest = (int)CoreMessagesIdentifier.RequestPromoteMeToModerator;
        public const int PromoteToModeratorResponse = (int)CoreMessagesIdentifier.PromoteMeToModeratorResponse;
        public const int PromoteUserToRoleRequest = (int)CoreMessagesIdentifier.RequestPromoteUserToRole;
        public const int PromoteUserToRoleResponse = (int)CoreMessagesIdentifier.PromoteUserToRoleResponse;
        public const int TakeOverTokenRequest = (int)CoreMessagesIdentifier.TakeOverTokenRequest;
        public const int TakeOverTokenResponse = (int)CoreMessagesIdentifier.TakeOverTokenResponse;
        public const int UserInfoChangeRequest = (int)CoreMessagesIdentifier.UserInfoChangeRequest;
        public const int ModuleBlocked = (int)CoreMessagesIdentifier.ModuleStatusChanged;
        public const int ExecuteCommandRequest = (int)CoreMessagesIdentifier.ExecuteCommandRequest;
        public const int ExecuteCommandResponse = (int)CoreMessagesIdentifier.ExecuteCommandResponse;
    }

    /// <summary>
    /// Keys and values of the session keys in SessionContextResponse, as the hub writes them (the
    /// enum names).
    /// </summary>
    public static class SessionKeysConstants
    {
        public const string LockStatus = nameof(SessionKey.LockStatus);
        public const string ModerationMode = nameof(SessionKey.ModerationMode);
        public const string SessionPreviewStatus = nameof(SessionKey.SessionPreviewStatus);
        public const string ModerationMode_Strict = nameof(CoreModerationMode.Strict);
        public const string ModerationMode_FirstToPromote = nameof(CoreModerationMode.FirstToPromote);
    }
}
