/*
 * Shared contracts for hub and client. The runtime context acts as a registry of managers and
 * helper services, the session context maintains the user and hub lists, and device info exposes
 * org connection settings. Most service properties have setters, so they can be assigned after
 * construction. OrgName, ServerConfiguration, PrivacyMode, PairingMode, OtaUpdateEnabled and
 * ApplicationType are get-only.
 */
using Intel.Alrovel.Windows.Core.Connection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Intel.Alrovel.Windows.Core.Display.Hub.Background;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Configuration;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Ui;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Windows.Core.Module.Feature;
using Intel.Alrovel.Windows.Core.Preview;
using Intel.Alrovel.Windows.Core.Utils;

namespace Intel.Alrovel.Windows.Core.Context
{
    public interface ICoreRuntimeContext : Common.Context.ICommonRuntimeContext
    {
        event EventHandler ServerConfigurationUpdated;
        Connection.Ranger.IRangerService RangerService { get; set; }
        string OrgName { get; }
        /// <summary>
        /// A mutable Dictionary behind a getter: the reference can't be replaced through this
        /// interface, but callers can still add, change or remove entries.
        /// </summary>
        Dictionary<string, string> ServerConfiguration { get; }
        PrivacyMode PrivacyMode { get; }
        PairingMode PairingMode { get;  }
        bool OtaUpdateEnabled { get; }
        IUiManager UiManager { get; set; }
        IBackgroundManager BackgroundManager { get; set; }
        IConnectionManager ConnectionManager { get; set; }
        IMessageRouter MessageRouter { get; set; }
        IFeatureModuleManager FeatureModuleManager { get; set; }
        ICommandSerializer CommandSerializer { get; set; }
        ICoreConfigurationManager ConfigurationManager { get; set; }
        ITelemetryManager TelemetryManager { get; set; }
        ILoggingManager LogManager { get; set; }
        IActiveDirectoryHelper ActiveDirectoryHelper { get; set; }
        bool IsShuttingDown { get; set; }
        IKpiManager KpiManager { get; set; }
        /// <summary>
        /// Hub, Client or Unknown, taken from the LoggingAndTelemetry enum and get-only here.
        /// </summary>
        ApplicationType ApplicationType { get; }
        IDispatcherHelper DispatcherHelper { get; set; }
        IDateTimeHelper DateTimeHelper { get; set; }
        IThreadHelper ThreadHelper { get; set; }
        INetwork Network { get; set; }
        IRegistryKeyHelper RegistryKeyHelper { get; set; }
        IDpapiHelper DpapiHelper { get; set; }
        IDnsRecordHelper DnsRecordHelper { get; set; }
        ITimerHelperFactory TimerHelperFactory { get; set; }
        ICoreLookAndFeelManager LafManager { get; set; }
        ICommandManager CommandManager { get; set; }
        IPathHelper PathHelper { get; set; }
        IFileHelper FileHelper { get; set; }
        ITaskHelper TaskHelper { get; set; }
        IRegexHelper RegexHelper { get; set; }
    }

    /// <summary>
    /// Session contract for changing the participant lists. Single users are added, removed by Guid
    /// or updated, while the whole user or hub list is replaced in one call.
    /// </summary>
    public interface ICoreSessionContext : Common.Context.ISessionContext
    {
        Common.Context.SessionPreviewStatus SessionPreviewStatus { get; set; }
        void AddUser(UserInfo userToAdd);
        /// <summary>
        /// Takes only the user's Guid, while AddUser and UpdateUser take a full UserInfo.
        /// </summary>
        void RemoveUser(Guid userIdToRemove);
        void UpdateUser(UserInfo updatedUser);
        void ReplaceUsers(System.Collections.ObjectModel.Collection<UserInfo> newUsers);
        void ReplaceHubs(System.Collections.ObjectModel.Collection<HubInfo> newHubs);
    }

    /// <summary>
    /// The active org connection is settable, while the registry org connections are exposed as a
    /// get-only collection.
    /// </summary>
    public interface IDeviceInfo
    {
        OrgConnectionInfo OrgConnectionInfo { get; set; }
        Collection<OrgConnectionInfo> OrgConnectionsInRegistry { get; }
        /// <summary>
        /// Returns the auto-discovery result as a bool and reports a RegistryKeyType through the
        /// out parameter. C# requires the out value to be assigned on every return path.
        /// </summary>
        bool IsAutoDiscoveryDisabled(out RegistryKeyType found);
    }
}
