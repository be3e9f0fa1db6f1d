/*
 * Defines the command types sent through the core's messaging layer. Each is a CommandBase
 * subclass with a few public properties that can wrap itself in a Message. A caller builds a
 * command with the injected ICommandSerializer, sets its properties, then calls ToMessage.
 * ToMessage serializes the object into Data and stamps a DataType from CommandCoreTypes that names
 * the kind of command. Every command uses Medium priority and the core id for source, source
 * module and target module; all but ExecuteResponse target the broadcast id, and only the lock and
 * unlock requests send no payload. PrintObject returns a multi-line text dump for logging.
 */
using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Windows.Core.Moderation;

namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    /// <summary>
    /// Notification for module blocked statuses
    /// </summary>
    public class ModuleStatusChanged : CommandBase
    {
        public Guid ModuleId { get; set; }
        public bool IsBlocked { get; set; }

        /// <summary>
        /// The serializer goes to CommandBase and comes back as CommandSerializer, which ToMessage
        /// calls, so every command in this file needs one at construction even if it has no
        /// properties.
        /// </summary>
        public ModuleStatusChanged(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Builds the envelope one assignment at a time, with the same fields the other
            // commands set in object initializers. ModuleBlocked is the DataType that tags this
            // payload, so it must stay paired with this class.
            Message message = new Message();
            message.Priority = MessagePriority.Medium;
            message.SourceId = MessageConstants.CoreId;
            // Serialize runs when ToMessage is called, so ModuleId and IsBlocked must be set
            // before this call for their values to be in Data.
            message.Data = CommandSerializer.Serialize(this);
            message.DataType = CommandCoreTypes.ModuleBlocked;
            message.SourceModuleId = MessageConstants.CoreId;
            // Sent to the broadcast target rather than a single host, while the target module
            // stays the core.
            message.TargetId = MessageConstants.TargetBroadcastId;
            message.TargetModuleId = MessageConstants.CoreId;
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // Output is one line per field, each ended by Environment.NewLine: the type name, then
            // "ModuleId: " with the guid, then "IsBlocked: True" or "IsBlocked: False".
            string str = GetType().Name + Environment.NewLine;
            str += $"{nameof(ModuleId)}: {ModuleId}" + Environment.NewLine;
            str += $"{nameof(IsBlocked)}: {IsBlocked}" + Environment.NewLine;
            return str;
        }
    }
    /// <summary>
    /// Represents a command that doesn't execute anything but has no side effects
    /// </summary>
    public class NopCommand : CommandBase
    {
        /// <summary>
        /// With no properties of its own, the Nop DataType is the meaningful part of its message;
        /// Data still holds whatever Serialize produces for this object.
        /// </summary>
        public NopCommand(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Same envelope as the other broadcast commands; only DataType Nop sets it apart.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.Nop,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // Only the type name and a newline, since there are no fields to show.
            var str = GetType().Name + Environment.NewLine;
            return str;
        }
    }

    /// <summary>
    /// Execute response command
    /// </summary>
    public class ExecuteResponse : CommandBase
    {
        /// <summary>
        /// Has the same name and type as ExecuteRequest.CommandId, so a response can carry the id
        /// of the request it answers; nothing in this class checks that pairing.
        /// </summary>
        public Guid CommandId { get; set; }
        /// <summary>
        /// Free-form text that travels inside the serialized Data but is not written by
        /// PrintObject.
        /// </summary>
        public string Payload { get; set; }

        public ExecuteResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Unlike every other command here, this one targets TargetLocalhostId instead of the
            // broadcast id, so the response is addressed to the local host; switching it to
            // broadcast would change where execution results are addressed.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.ExecuteCommandResponse,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetLocalhostId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // CommandId and Payload are left out, so a log line shows that a response was handled
            // but not which one.
            var str = GetType().Name + Environment.NewLine;
            return str;
        }
    }

    /// <summary>
    /// Execute request
    /// </summary>
    public class ExecuteRequest : CommandBase
    {
        /// <summary>
        /// Id of the command being requested; ExecuteResponse has a property of the same name and
        /// type.
        /// </summary>
        public Guid CommandId { get; set; }
        public string Payload { get; set; }

        public ExecuteRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Broadcast, in contrast with ExecuteResponse, and tagged ExecuteCommandRequest so the
            // two directions can be told apart by DataType alone.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.ExecuteCommandRequest,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // Prints only the type name; CommandId and Payload stay out of log text built here.
            var str = GetType().Name + Environment.NewLine;
            return str;
        }
    }

    /// <summary>
    /// Show PIN and RequestDisplay token from CMS command to Client
    /// </summary>
    public class TakeOverTokenResponse : CommandBase
    {
        /// <summary>
        /// Result flag set independently of Token; Token is a reference and stays null unless
        /// assigned, so a reader should check both.
        /// </summary>
        public bool Success { get; set; }
        public TakeOverToken Token { get; set; }

        public TakeOverTokenResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Tagged TakeOverTokenResponse and broadcast like the request it shares a name with.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.TakeOverTokenResponse,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // Neither Success nor Token is printed, so the token's contents stay out of text
            // produced by this method.
            var str = GetType().Name + Environment.NewLine;
            return str;
        }
    }
    /// <summary>
    /// Take over token request command from Client to CMS
    /// </summary>
    public class TakeOverTokenRequest : CommandBase
    {
        /// <summary>
        /// The request carries no properties; the TakeOverTokenRequest DataType alone says what is
        /// asked.
        /// </summary>
        public TakeOverTokenRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Data is still serialized even though the object has no fields of its own.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.TakeOverTokenRequest,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            var str = GetType().Name + Environment.NewLine;
            return str;
        }
    }

    /// <summary>
    /// Configuration response command
    /// </summary>
    public class ConfigurationResponse : CommandBase
    {
        /// <summary>
        /// List of all displays present in this device
        /// </summary>
        public Collection<PhysicalDisplay> AvailableDisplays { get; set; }

        /// <summary>
        /// Max message size
        /// </summary>
        public int MessageSize { get; set; }

        /// <summary>
        /// AvailableDisplays is not created here, unlike the collections in the module and session
        /// commands, so it is null until someone assigns it.
        /// </summary>
        public ConfigurationResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Serializes both MessageSize and AvailableDisplays into Data under the
            // ConfigurationResponse type.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.ConfigurationResponse,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // Writes MessageSize as a bare number and AvailableDisplays through its ToString, with
            // no labels; if AvailableDisplays is null, the interpolation writes an empty line.
            var str = GetType().Name + Environment.NewLine +
                      $"{MessageSize}{Environment.NewLine}" +
                      $"{AvailableDisplays}{Environment.NewLine}";
            return str;
        }
    }

    /// <summary>
    /// Configuration request command
    /// </summary>
    public class ConfigurationRequest : CommandBase
    {
        /// <summary>
        /// No properties; the ConfigurationRequest DataType is the whole request.
        /// </summary>
        public ConfigurationRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.ConfigurationRequest,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            var str = GetType().Name + Environment.NewLine;
            return str;
        }
    }

    /// <summary>
    /// Module configuration request
    /// </summary>
    public class ModuleConfigurationRequest : CommandBase
    {
        /// <summary>
        /// Modules list
        /// </summary>
        public Collection<ModuleFullInfo> Modules { get; set; }

        /// <summary>
        /// Modules starts as an empty collection so a fresh request can be filled with Add and
        /// enumerated right away; the public setter can still replace it.
        /// </summary>
        public ModuleConfigurationRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
            Modules = new Collection<ModuleFullInfo>();
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Broadcast under ModuleConfigurationRequest with the module list serialized into
            // Data.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.ModuleConfigurationRequest,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            var str = GetType().Name + Environment.NewLine;

            // Each entry adds one "Module: name" line, and the null-conditional chain turns a null
            // entry or a missing Info into an empty name instead of throwing. For example, modules
            // named A and B give the type name, then "Module: A", then "Module: B".
            foreach (var module in Modules)
            {
                str += $"Module: {module?.Info?.Name}{Environment.NewLine}";
            }

            return str;
        }
    }

    /// <summary>
    /// Module configuration response
    /// </summary>
    public class ModuleConfigurationResponse : CommandBase
    {
        /// <summary>
        /// Modules list
        /// </summary>
        public Collection<ModuleFullInfo> Modules { get; set; }
        /// <summary>
        /// Same starting state as the request: an empty, replaceable collection.
        /// </summary>
        public ModuleConfigurationResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
            Modules = new Collection<ModuleFullInfo>();
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Tagged ModuleConfigurationResponse; otherwise the envelope matches the request's.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.ModuleConfigurationResponse,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            string str = GetType().Name + Environment.NewLine;

            // Covers the case where the setter stored null, printing a marker line instead of
            // enumerating.
            if (Modules == null)
            {
                str += "Has null Modules" + Environment.NewLine;
            }
            else
            {
                // For example, three modules print "Has 3 Modules", then one line per module from
                // its ToString.
                str += $"Has {Modules.Count} {nameof(ModuleConfigurationResponse.Modules)}{Environment.NewLine}";

                foreach (var module in Modules)
                {
                    str += $"{module}{Environment.NewLine}";
                }
            }
            return str;
        }
    }

    /// <summary>
    /// Promote to Moderator request command
    /// </summary>
    public class PromoteToModeratorRequest : CommandBase
    {
        /// <summary>
        /// Token used for the moderator promotion; it is serialized into Data with Email but
        /// neither appears in PrintObject.
        /// </summary>
        public string ModerationToken { get; set; }

        public string Email { get; set; }

        public PromoteToModeratorRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Tagged PromoteToModeratorRequest and broadcast, like the other role commands.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.PromoteToModeratorRequest,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // Prints only the type name, so ModerationToken and Email don't end up in log text
            // built here.
            var str = GetType().Name + Environment.NewLine;
            return str;
        }
    }

    /// <summary>
    /// Promote to Moderator response command
    /// </summary>
    public class PromoteToModeratorResponse : CommandBase
    {
        /// <summary>
        /// Boolean outcome, reported beside the more detailed Status.
        /// </summary>
        public bool Success
        {
            get; set;
        }

        /// <summary>
        /// Detailed result of the promotion as a RoleResultStatus.
        /// </summary>
        public RoleResultStatus Status
        {
            get;
            set;
        }

        public PromoteToModeratorResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Tagged PromoteToModeratorResponse; Success and Status both travel in Data.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.PromoteToModeratorResponse,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // Starts with the type name line, then appends Status and Success as labelled text.
            string str = GetType().Name + Environment.NewLine;
            str += $"Status : {Status.ToString()}";
            str += $"Success : {Success.ToString()}";
            return str;
        }
    }

    /// <summary>
    /// Promote user to role response command
    /// </summary>
    class PromoteUserToRoleResponse : CommandBase
    {
        public bool Success
        {
            get; set;
        }

        public RoleResultStatus Status
        {
            get;
            set;
        }

        /// <summary>
        /// The class has no access modifier, so it is internal to its assembly, unlike
        /// PromoteUserToRoleRequest, which is public.
        /// </summary>
        public PromoteUserToRoleResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Tagged PromoteUserToRoleResponse, with the same fields as
            // PromoteToModeratorResponse.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.PromoteUserToRoleResponse,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            string str = GetType().Name + Environment.NewLine;
            str += $"Status : {Status}";
            str += $"Success : {Success}";
            return str;
        }
    }


    /// <summary>
    /// Promote user to role request command
    /// </summary>
    public class PromoteUserToRoleRequest : CommandBase
    {
        /// <summary>
        /// Id of the user whose role is to change; TargetRole gives the role to assign.
        /// </summary>
        public Guid TargetUser
        {
            get; set;
        }

        /// <summary>
        /// Role requested for TargetUser, as a ModerationRole value.
        /// </summary>
        public ModerationRole TargetRole
        {
            get;
            set;
        }



        public PromoteUserToRoleRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Both TargetUser and TargetRole are serialized into Data under
            // PromoteUserToRoleRequest.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.PromoteUserToRoleRequest,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // Appends TargetUser and TargetRole after the type name line.
            string str = GetType().Name + Environment.NewLine;
            str += $"TargetUser : {TargetUser}";
            str += $"TargetRole : {TargetRole}";
            return str;
        }
    }

    /// <summary>
    /// User info change request command
    /// </summary>
    public class UserInfoChangeRequest : CommandBase
    {
        /// <summary>
        /// Name, Initials and Avatar are the user details the request carries.
        /// </summary>
        public string Name { get; set; }

        public string Initials { get; set; }

        /// <summary>
        /// Avatar image, serialized with the other fields; PrintObject writes it only through
        /// ToString.
        /// </summary>
        public AlrovelImage Avatar
        {
            get;
            set;
        }

        public UserInfoChangeRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Tagged UserInfoChangeRequest and broadcast with all three fields in Data.
            Message message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.UserInfoChangeRequest,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // Builds three labelled lines after the type name. Name and Initials are concatenated,
            // so a null value becomes empty text, and Avatar is written through its ToString.
            string str = GetType().Name;
            str += Environment.NewLine + "UserInfo " + nameof(Name) + ": " + this.Name +
                   Environment.NewLine + "UserInfo Email: " + this.Initials +
                   $"{Environment.NewLine}UserInfo ModeratorRole: {this.Avatar}";
            return str;
        }
    }
    /// <summary>
    /// The response command to a drop user request
    /// </summary>
    public class DropUserResponse : CommandBase
    {
        /// <summary>
        /// Outcome of a drop user request, written by PrintObject through its ToString.
        /// </summary>
        public DropUserResponseStatus StatusId { get; set; }

        public DropUserResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Tagged DropUserResponse; StatusId is the only value in Data.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.DropUserResponse,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            var str = GetType().Name + Environment.NewLine;
            str += $"{nameof(StatusId)}: {StatusId}";
            return str;
        }
    }

    /// <summary>
    /// Session context request command
    /// </summary>
    public class SessionContextRequest : CommandBase
    {
        /// <summary>
        /// The class is named for session context, but its message is tagged
        /// SessionConfigurationRequest, so that constant, not the class name, is what appears in
        /// the envelope.
        /// </summary>
        public SessionContextRequest(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }
        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // No properties; Data holds only what Serialize produces for an empty command.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.SessionConfigurationRequest,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // Returns the bare type name with no trailing newline, unlike most PrintObject methods
            // here.
            return GetType().Name;
        }
    }

    /// <summary>
    /// Session context response command
    /// </summary>
    public class SessionContextResponse : CommandBase
    {
        /// <summary>
        /// Users list
        /// </summary>
        public Collection<UserInfo> Users { get; set; }

        /// <summary>
        /// Hubs list
        /// </summary>
        public Collection<HubInfo> Hubs { get; set; }

        /// <summary>
        /// Session Keys
        /// </summary>
        public Collection<KeyValuePair> SessionKeys { get; }

        /// <summary>
        /// All three collections start empty. SessionKeys has no setter, so the instance created
        /// here is the only one it can hold, and entries must be added to it rather than assigned.
        /// </summary>
        public SessionContextResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
            Users = new Collection<UserInfo>();
            Hubs = new Collection<HubInfo>();
            SessionKeys = new Collection<KeyValuePair>();
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Tagged SessionConfigurationResponse, matching the request's naming rather than the
            // class name.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.SessionConfigurationResponse,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // Key lines are collected first so they can follow the count lines in the returned
            // text.
            var sessionKeysStr = String.Empty;
            // The lifted comparison on SessionKeys?.Count is false when the collection is null or
            // empty, so the loop is skipped in both cases.
            if (SessionKeys?.Count > 0)
            {
                foreach (var sessionKey in SessionKeys)
                {
                    // For example, keys (a,1) and (b,2) add a new line "Key: a, Value 1", then a
                    // new line "Key: b, Value 2".
                    sessionKeysStr += $"{Environment.NewLine}Key: {sessionKey.Key}, Value {sessionKey.Value}";
                }
            }

            // A null Users or Hubs makes the count a null int?, which interpolates as empty text,
            // so the line ends after "count".
            return GetType().Name +
                   $"{Environment.NewLine}User count {Users?.Count}" +
                   $"{Environment.NewLine}Hubs count {Hubs?.Count}" +
                   $"{Environment.NewLine}KeyValuePairs count {SessionKeys?.Count}" +
                   sessionKeysStr;
        }
    }

    /// <summary>
    /// Lock status response command
    /// </summary>
    public class LockStatusResponse : CommandBase
    {
        /// <summary>
        /// Current lock state as a LockStatus value, written by PrintObject through its ToString.
        /// </summary>
        public LockStatus LockStatusId { get; set; }

        public LockStatusResponse(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Tagged LockStatusResponse and broadcast with LockStatusId in Data.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.LockStatusResponse,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            var str = GetType().Name + Environment.NewLine;
            str += $"Lock status id: {LockStatusId}";
            return str;
        }
    }

    /// <summary>
    /// Request unlock command
    /// </summary>
    public class RequestUnlock : CommandBase
    {
        /// <summary>
        /// Has no data. ToMessage sets Data to null instead of serializing, so only the
        /// UnlockSession DataType is sent and the injected serializer is not used.
        /// </summary>
        public RequestUnlock(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Only DataType distinguishes this message from RequestLock's, since both carry null
            // Data.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = null,
                DataType = CommandCoreTypes.UnlockSession,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            var str = GetType().Name;
            return str;
        }
    }

    /// <summary>
    /// Request lock command
    /// </summary>
    public class RequestLock : CommandBase
    {
        /// <summary>
        /// Mirrors RequestUnlock: null Data, and the LockSession DataType carries the whole
        /// request.
        /// </summary>
        public RequestLock(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // The serializer passed to the constructor is never called here.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = null,
                DataType = CommandCoreTypes.LockSession,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            var str = GetType().Name;
            return str;
        }
    }

    /// <summary>
    /// Hub removed command (received from CMS)
    /// </summary>
    public class HubRemoved : CommandBase
    {
        /// <summary>
        /// Id of the hub that was removed; it is the only value serialized into Data.
        /// </summary>
        public Guid HubId { get; set; }

        public HubRemoved(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Tagged HubRemoved and broadcast.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.HubRemoved,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            // Writes the type name, then "Hub Id: " with the guid on a new line.
            var str = GetType().Name;
            str += $"{Environment.NewLine}Hub Id: {HubId}";
            return str;
        }
    }

    /// <summary>
    /// Hub added command (received from CMS)
    /// </summary>
    public class HubAdded : CommandBase
    {
        /// <summary>
        /// A HubInfo object containing the added Hub's information
        /// </summary>
        public HubInfo HubInfo { get; set; }

        /// <summary>
        /// HubInfo is not created here, so it is null until assigned; PrintObject checks for that.
        /// </summary>
        public HubAdded(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // The whole HubInfo is serialized into Data under the HubAdded type.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.HubAdded,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            var str = GetType().Name;

            // With no HubInfo, the result is the bare type name.
            if (HubInfo != null)
            {
                // Reads HubInfo.HubKeys.Count directly, so HubKeys must be non-null whenever
                // HubInfo is set, or this call throws.
                str += Environment.NewLine + "HubInfo Name: " + this.HubInfo.Name +
                       Environment.NewLine + "HubInfo Email: " + this.HubInfo.Email +
                       $"{Environment.NewLine}HubInfo Id: {this.HubInfo.Id}" +
                       $"{Environment.NewLine}HubKeys count: {this.HubInfo.HubKeys.Count}";
            }

            return str;
        }
    }

    /// <summary>
    /// Hub info changed command (received from CMS)
    /// </summary>
    public class HubInfoChanged : CommandBase
    {
        /// <summary>
        /// A HubInfo object containing the changed Hub's information
        /// </summary>
        public HubInfo HubInfo { get; set; }

        /// <summary>
        /// Same shape as HubAdded; only the DataType and the printed fields differ.
        /// </summary>
        public HubInfoChanged(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        /// <inheritdoc/>
        public override Message ToMessage()
        {
            // Tagged HubInfoChanged and broadcast with the changed HubInfo in Data.
            var message = new Message
            {
                Priority = MessagePriority.Medium,
                SourceId = MessageConstants.CoreId,
                Data = CommandSerializer.Serialize(this),
                DataType = CommandCoreTypes.HubInfoChanged,
                SourceModuleId = MessageConstants.CoreId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = MessageConstants.CoreId
            };
            return message;
        }

        /// <inheritdoc/>
        public override string PrintObject()
        {
            var str = GetType().Name;

            // Like HubAdded, prints hub details only when HubInfo is set.
            if (HubInfo != null)
            {
                // Prints name, email and id but not the key count, so HubKeys is not read here.
                str += Environment.NewLine + "HubInfo Name: " + HubInfo.Name +
                       Environment.NewLine + "HubInfo Email: " + HubInfo.Email +
                       $"{Environment.NewLine}HubInfo Id: {HubInfo.Id}";
            }

            return str;
        }
    }
}
