/*
 * Client-side module runtime context: a lazily created shared instance that extends the base
 * module context with display, session and hotkey managers, which stay null until assigned.
 */
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Context.Client;
using Intel.Alrovel.Common.Display.Client;
using Intel.Alrovel.Common.HotKeys.Client;

namespace Intel.Alrovel.Windows.Core.Context.Client
{
	public class ClientModuleRuntimeContext : ModuleRuntimeContext, IClientModuleRuntimeContext
	{
		private static readonly object Sync = new object();

		private static ClientModuleRuntimeContext _instance;

		public static ClientModuleRuntimeContext Instance
		{
			get
			{
				// Locks on Sync so concurrent first reads create one instance.
				lock (Sync)
				{
					if (_instance == null)
					{
						_instance = new ClientModuleRuntimeContext();
					}
				}

				return _instance;
			}
		}

		public IClientDisplayManager DisplayManager { get; set; }
		public IClientSessionContext SessionContext { get; set; }
		public IClientHotKeysManager ClientHotKeysManager { get; set; }
	}
}
