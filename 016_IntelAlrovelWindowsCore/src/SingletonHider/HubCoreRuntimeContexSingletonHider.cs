using Intel.Alrovel.Common.Calendar;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Kpi;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Notification;
using Intel.Alrovel.Common.Sensor;
using Intel.Alrovel.Common.Telemetry;
using Intel.Alrovel.Utilities.Helper;
using Intel.Alrovel.Windows.Core.Connection;
using Intel.Alrovel.Windows.Core.Connection.Hub;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Display.Hub;
using Intel.Alrovel.Windows.Core.Display.Hub.Background;
using Intel.Alrovel.Windows.Core.Preview.Hub;
using Intel.Alrovel.Windows.Core.Ui;
using Intel.Alrovel.Windows.Core.Utils;
using System;
using System.Collections.Generic;
using Intel.Alrovel.Windows.Core.Configuration;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;
using Intel.Alrovel.Windows.Core.Module.Background;
using Intel.Alrovel.Windows.Core.Module.Feature;
using Intel.Alrovel.Windows.Core.Module.Feature.Hub;
using Intel.Alrovel.Common.Module.Common.ErrorHandling;
using Intel.Alrovel.Windows.Core.Configuration.Hub;

namespace Intel.Alrovel.Windows.Core.SingletonHider
{
	/// <summary>
	/// Exposes the hub runtime context through the context interfaces without handing out the
	/// singleton itself. Every getter reads HubCoreRuntimeContext.Instance at the moment of the
	/// call, so this object holds no state and always reflects the current instance. Every setter
	/// throws AccessViolationException, so the context can be read here but not changed.
	/// ConnectionManager and FeatureModuleManager throw even on read and send callers to the
	/// hub-typed HubConnectionManager and HubFeatureModuleManager.
	/// </summary>
	public class HubCoreRuntimeContexSingletonHider : IHubCoreRuntimeContextSingletonHider, IHubCoreRuntimeContext, ICoreRuntimeContext, ICommonRuntimeContext
	{
		/// <summary>
		/// Instance is looked up anew on each access instead of being cached, so a replaced or
		/// updated singleton is seen at once.
		/// </summary>
		public IMessageSender MessageSender
		{
			get => HubCoreRuntimeContext.Instance.MessageSender;
			// Assigning through this object compiles but always throws at run time, so context
			// members cannot be changed through it.
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public ICalendarManager CalendarManager
		{
			get => HubCoreRuntimeContext.Instance.CalendarManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public INotificationManager NotificationManager
		{
			get => HubCoreRuntimeContext.Instance.NotificationManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public ModuleErrorHandlingService ModuleErrorHandling
		{
			get => HubCoreRuntimeContext.Instance.ModuleErrorHandling;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		/// <summary>
		/// These members have getters only, so assigning them does not compile, unlike the members
		/// whose setters throw.
		/// </summary>
		public string OrgName => HubCoreRuntimeContext.Instance.OrgName;
		public Dictionary<string, string> ServerConfiguration => HubCoreRuntimeContext.Instance.ServerConfiguration;
		public PrivacyMode PrivacyMode => HubCoreRuntimeContext.Instance.PrivacyMode;

		public string SupportLink
		{
			get => HubCoreRuntimeContext.Instance.SupportLink;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}
		/// <summary>
		/// Read-only like OrgName; the value always comes from the singleton.
		/// </summary>
		public PairingMode PairingMode => HubCoreRuntimeContext.Instance.PairingMode;
		public bool OtaUpdateEnabled => HubCoreRuntimeContext.Instance.OtaUpdateEnabled;

		public IUiManager UiManager
		{
			get => HubCoreRuntimeContext.Instance.UiManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public IBackgroundManager BackgroundManager
		{
			get => HubCoreRuntimeContext.Instance.BackgroundManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		/// <summary>
		/// Reading the base-typed manager fails as well; the hub connection manager is reachable
		/// here only through HubConnectionManager.
		/// </summary>
		public IConnectionManager ConnectionManager
		{
			get => throw new AccessViolationException("Use HubConnectionManager property instead.");
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}
		
		public IMessageRouter MessageRouter
		{
			get => HubCoreRuntimeContext.Instance.MessageRouter;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		/// <summary>
		/// Like ConnectionManager, the base-typed getter throws and HubFeatureModuleManager
		/// supplies the object instead.
		/// </summary>
		public IFeatureModuleManager FeatureModuleManager
		{
			get => throw new AccessViolationException("Use HubFeatureModuleManager property instead.");
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public ICommandSerializer CommandSerializer
		{
			get => HubCoreRuntimeContext.Instance.CommandSerializer;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		/// <summary>
		/// Typed as the hub configuration manager; the explicit ICoreRuntimeContext implementation
		/// below returns the same singleton member under the base type.
		/// </summary>
		public IHubCoreConfigurationManager ConfigurationManager
		{
			get => HubCoreRuntimeContext.Instance.ConfigurationManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public ISensorManager SensorManager
		{
			get => HubCoreRuntimeContext.Instance.SensorManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public IHubCorePreviewManager HubCorePreviewManager
		{
			get => HubCoreRuntimeContext.Instance.HubCorePreviewManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public IHubCoreDisplayManager DisplayManager
		{
			get => HubCoreRuntimeContext.Instance.DisplayManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public IHubCoreSessionContext SessionContext
		{
			get => HubCoreRuntimeContext.Instance.SessionContext;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public BackgroundModuleManager BackgroundModuleManager
		{
			get => HubCoreRuntimeContext.Instance.BackgroundModuleManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		/// <summary>
		/// Explicit implementation, reached only when this object is used as ICoreRuntimeContext,
		/// which lets the public property keep its hub type.
		/// </summary>
		ICoreConfigurationManager ICoreRuntimeContext.ConfigurationManager
		{
			get => HubCoreRuntimeContext.Instance.ConfigurationManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public ITelemetryManager TelemetryManager
		{
			get => HubCoreRuntimeContext.Instance.TelemetryManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public ILoggingManager LogManager
		{
			get => HubCoreRuntimeContext.Instance.LogManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public IActiveDirectoryHelper ActiveDirectoryHelper
		{
			get => HubCoreRuntimeContext.Instance.ActiveDirectoryHelper;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		/// <summary>
		/// Read live from the singleton on each access, so a caller checking it repeatedly sees the
		/// flag change; setting it here throws like the others.
		/// </summary>
		public bool IsShuttingDown
		{
			get => HubCoreRuntimeContext.Instance.IsShuttingDown;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public IKpiManager KpiManager
		{
			get => HubCoreRuntimeContext.Instance.KpiManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		/// <summary>
		/// Getter only, taken from the singleton rather than worked out in this class.
		/// </summary>
		public ApplicationType ApplicationType => HubCoreRuntimeContext.Instance.ApplicationType;

		public IDispatcherHelper DispatcherHelper
		{
			get => HubCoreRuntimeContext.Instance.DispatcherHelper;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public IDateTimeHelper DateTimeHelper
		{
			get => HubCoreRuntimeContext.Instance.DateTimeHelper;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public IThreadHelper ThreadHelper
		{
			get => HubCoreRuntimeContext.Instance.ThreadHelper;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public INetwork Network
		{
			get => HubCoreRuntimeContext.Instance.Network;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public IRegistryKeyHelper RegistryKeyHelper
		{
			get => HubCoreRuntimeContext.Instance.RegistryKeyHelper;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public ITimerHelperFactory TimerHelperFactory
		{
			get => HubCoreRuntimeContext.Instance.TimerHelperFactory;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public ICoreLookAndFeelManager LafManager
		{
			get => HubCoreRuntimeContext.Instance.LafManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public ICommandManager CommandManager
		{
			get => HubCoreRuntimeContext.Instance.CommandManager;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public IPathHelper PathHelper
		{
			get => HubCoreRuntimeContext.Instance.PathHelper;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public IFileHelper FileHelper
		{
			get => HubCoreRuntimeContext.Instance.FileHelper;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public ITaskHelper TaskHelper
		{
			get => HubCoreRuntimeContext.Instance.TaskHelper;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		public IRegexHelper RegexHelper
		{
			get => HubCoreRuntimeContext.Instance.RegexHelper;
			set => throw new AccessViolationException("This is not allowed to be set through this path");
		}

		/// <summary>
		/// Hands out the singleton's FeatureModuleManager under the hub interface; this is the path
		/// that replaces the throwing FeatureModuleManager getter.
		/// </summary>
		public IHubFeatureModuleManager HubFeatureModuleManager => HubCoreRuntimeContext.Instance.FeatureModuleManager;
		/// <summary>
		/// Hands out the singleton's ConnectionManager under the hub interface, in place of the
		/// throwing ConnectionManager getter.
		/// </summary>
		public IHubConnectionManager HubConnectionManager => HubCoreRuntimeContext.Instance.ConnectionManager;
	}
}
