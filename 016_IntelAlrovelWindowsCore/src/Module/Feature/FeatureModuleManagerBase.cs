/*
 * Fans out host events and command messages to the loaded feature modules held in ModuleProxyList.
 * Each public entry point copies the proxy list and wraps each proxy and the event data in a
 * ModuleThreadModel. It hands that model to a private worker, which runs on a ThreadManager thread
 * (or the thread pool for disconnects), casts the proxy's loaded module to FeatureModuleBase and
 * calls the matching module method. MessageReceived is the only entry point that returns a result
 * and the only one that can run a module on the caller's thread. Workers and entry points catch
 * and log their own exceptions, so a module that throws does not stop delivery to the others.
 */
using System;
using System.Threading;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Context;
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Common.Extensions;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Common.Module.Feature;
using Intel.Alrovel.Windows.Core.Module.Common;
using Intel.Alrovel.Windows.Core.Utils;
using System.Linq;
using System.Threading.Tasks;
using Intel.Alrovel.Utilities.Extension;
using Intel.Alrovel.Windows.Core.LoggingAndTelemetry;

namespace Intel.Alrovel.Windows.Core.Module.Feature
{
    /// <summary>
    /// Abstract class used for manage feature plugins.
    /// </summary>
    public abstract class FeatureModuleManagerBase : ModuleManagerBase, IFeatureModuleManager
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="runtimeContext"></param>
        protected FeatureModuleManagerBase(IModuleRuntimeContext runtimeContext) : base(runtimeContext)
        {

        }

        /// <summary>
        /// Pass message to modules
        /// </summary>
        /// <param name="messageReceived"></param>
        /// <returns></returns>
        public virtual bool MessageReceived(Message messageReceived)
        {
            try
            {
                // A null message throws here, but the outer catch below handles it, so the caller
                // gets false and a log entry instead of an exception.
                if (messageReceived == null)
                    throw new ArgumentNullException("messageReceived", "The messageReceived cannot be sent to modules if null");

                // Stays false unless at least one proxy is dispatched to. An empty proxy list, or
                // no module with a matching id, leaves the method returning false.
                var result = false;

                // Compares the target id with the value GuidExtensions.ToMax gives for a fresh
                // Guid. On a match the message goes to every proxy; otherwise it goes only to
                // modules whose ModuleInfo.Id equals TargetModuleId.
                if (messageReceived.TargetModuleId == GuidExtensions.ToMax(Guid.NewGuid()))
                {
                    // Iterates a copy taken by CloneCollectionWithLock rather than the live
                    // ModuleProxyList.
                    var mpCopy = ModuleProxyList.CloneCollectionWithLock();
                    foreach (var moduleProxyBase in mpCopy)
                    {
                        ModuleThreadModel model = new ModuleThreadModel()
                        {
                            ModuleProxyBase = moduleProxyBase,
                            Message = messageReceived
                        };
                        // This branch checks neither IsDisposed nor the module type before
                        // starting the thread. The IncomingMessage worker does the cast and logs
                        // the failure when the module is not a FeatureModuleBase.
                        Thread t = ThreadManager.Instance.CreateThread(IncomingMessage, "ModuleManagerBaseMessageReceived");
                        t.Start(model);
                        // Set once a thread has started, not once the module has handled the
                        // message, so true means only that dispatch began.
                        result = true;
                    }
                }
                else
                {
                    var mpCopy = ModuleProxyList.CloneCollectionWithLock();
                    foreach (var moduleProxyBase in mpCopy)
                    {
                        try
                        {
                            // A disposed proxy is logged by name and skipped without changing the
                            // result. The name falls back to the startup assembly name when
                            // ModuleInfoCopy is null.
                            if (moduleProxyBase.IsDisposed)
                            {
                                CoreRuntimeContext.LogManager?.LogMessage(LogLevel.Info, GetType().Name,
                                    "At MessageReceived, will not process received message since the module (" +
                                    (moduleProxyBase.ModuleInfoCopy?.Name ?? moduleProxyBase.ModuleStartupInfo?.AssemblyName) + ") has been Disposed.");
                                continue;
                            }
                            // The as-cast gives null for modules of other types, and the next
                            // check skips those instead of throwing.
                            var module = moduleProxyBase.GetModuleLoader().Module as FeatureModuleBase;

                            // There is no break after a match, so if several proxies carry the
                            // same module id, each of them receives the message.
                            if (module == null || module.ModuleInfo.Id != messageReceived.TargetModuleId)
                            {
                                continue;
                            }

                            var model = new ModuleThreadModel()
                            {
                                ModuleProxyBase = moduleProxyBase,
                                Message = messageReceived
                            };
                            // if the target module id is in the list, then we want to run it in same main thread
                            if (ProcessIncomingMessageInNewThread(messageReceived))
                            {
                                Thread t = ThreadManager.Instance.CreateThread(IncomingMessage, "ModuleManagerBaseMessageReceived");
                                t.Start(model);
                            }
                            else
                            {
                                // Runs synchronously on the caller's thread, so MessageReceived
                                // blocks until the module returns. If it throws, the catch below
                                // skips setting result and sending telemetry for this proxy, and
                                // the loop goes on.
                                module.IncomingMessage(model.Message);
                            }
                            result = true;

                            // only send plugin info from hub.
                            if (CoreRuntimeContext.ApplicationType == ApplicationType.Hub)
                            {
                                // Uses the id from ModuleInfoCopy when present and falls back to
                                // the loaded module's ModuleInfo.Id when the copy is null.
                                CoreRuntimeContext.TelemetryManager?.PluginUsed(moduleProxyBase.ModuleInfoCopy?.Id.ToString() ?? module.ModuleInfo.Id.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            // Per-proxy catch: one proxy's failure is logged and the remaining
                            // proxies are still tried.
                            CoreRuntimeContext.LogManager?.LogException(GetType().Name, "At MessageReceived", ex);
                        }
                    }
                }

                return result;
            }
            catch (Exception exception)
            {
                // Reached from the null-message check or from a failure outside the per-proxy
                // catch, such as thread creation in the first branch. The method then returns
                // false even if some threads have already started.
                Console.WriteLine(exception);
                CoreRuntimeContext.LogManager?.LogException(GetType().Name, "At MessageReceived", exception);
            }
            return false;
        }
        
        /// <summary>
        /// check if the receive meassage matches any module in the running list
        /// </summary>
        /// <param name="message"></param>
        private bool ProcessIncomingMessageInNewThread(Message message)
        {
            // Guid.ToString yields the hyphenated lowercase form. Because the comparison ignores
            // case, list entries written in uppercase still match. A null message gives a null
            // key, and the method returns true.
            var moduleKey = message?.TargetModuleId.ToString();
            if (moduleKey != null && GlobalConsts.ModulesRunInSameThread.Any(s => s.Equals(moduleKey, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pass OnModerationModeUpdated event to modules
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OnModerationModeUpdated(object sender, ModerationMode e)
        {
            try
            {
                // Every session and user event follows the same pattern: copy the list, build one
                // model per proxy and start one thread per proxy. Nothing waits for these threads,
                // so modules may receive the event concurrently and in any order.
                var mpCopy = ModuleProxyList.CloneCollectionWithLock();
                foreach (var moduleProxyBase in mpCopy)
                {
                    ModuleThreadModel model = new ModuleThreadModel()
                    {
                        ModuleProxyBase = moduleProxyBase,
                        ModerationMode = e
                    };
                    // Start passes the model through as object, so the worker has to pattern-match
                    // it back to ModuleThreadModel.
                    Thread t = ThreadManager.Instance.CreateThread(ModerationModeUpdated, "ModuleManagerBaseOnModerationModeUpdated");
                    t.Start(model);
                }
            }
            catch (Exception ex)
            {
                // Only failures while copying the list or creating and starting threads reach
                // here. Exceptions thrown inside a module are caught by the worker on its own
                // thread.
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At OnModerationModeUpdated", ex);
            }
        }

        /// <summary>
        /// Pass OnLockSession event to modules
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OnLockSession(object sender, EventArgs e)
        {
            try
            {
                var mpCopy = ModuleProxyList.CloneCollectionWithLock();
                foreach (var moduleProxyBase in mpCopy)
                {
                    ModuleThreadModel model = new ModuleThreadModel()
                    {
                        ModuleProxyBase = moduleProxyBase
                    };
                    // Lock and unlock events carry no payload in the model; the worker supplies
                    // the value it sends.
                    Thread t = ThreadManager.Instance.CreateThread(LockSession, "ModuleManagerBaseOnLockSession");
                    t.Start(model);
                }
            }
            catch (Exception ex)
            {
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At OnLockSession", ex);
            }
        }

        /// <summary>
        /// Pass OnUnlockSession event to modules
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OnUnlockSession(object sender, EventArgs e)
        {
            try
            {
                var mpCopy = ModuleProxyList.CloneCollectionWithLock();
                foreach (var moduleProxyBase in mpCopy)
                {
                    ModuleThreadModel model = new ModuleThreadModel()
                    {
                        ModuleProxyBase = moduleProxyBase
                    };
                    Thread t = ThreadManager.Instance.CreateThread(UnlockSession, "ModuleManagerBaseOnUnlockSession");
                    t.Start(model);
                }
            }
            catch (Exception ex)
            {
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At OnUnlockSession", ex);
            }
        }

        /// <summary>
        /// Pass OnUserConnected to modules
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OnUserConnected(object sender, UserInfo e)
        {
            try
            {
                var mpCopy = ModuleProxyList.CloneCollectionWithLock();
                foreach (var moduleProxyBase in mpCopy)
                {
                    ModuleThreadModel model = new ModuleThreadModel()
                    {
                        ModuleProxyBase = moduleProxyBase,
                        UserInfo = e
                    };
                    Thread t = ThreadManager.Instance.CreateThread(UserConnected, "ModuleManagerBaseOnUserConnected");
                    t.Start(model);
                }
            }
            catch (Exception ec)
            {
                Console.WriteLine(ec);
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At UserConnected", ec);
            }
        }

        /// <summary>
        /// Pass OnUserInfoChanged to modules
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OnUserInfoChanged(object sender, UserInfo e)
        {
            try
            {
                var mpCopy = ModuleProxyList.CloneCollectionWithLock();
                foreach (var moduleProxyBase in mpCopy)
                {
                    ModuleThreadModel model = new ModuleThreadModel()
                    {
                        ModuleProxyBase = moduleProxyBase,
                        UserInfo = e
                    };
                    Thread t = ThreadManager.Instance.CreateThread(UserInfoChanged, "ModuleManagerBaseOnUserInfoChanged");
                    t.Start(model);
                }
            }
            catch (Exception ec)
            {
                Console.WriteLine(ec);
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At OnUserInfoChanged", ec);
            }
        }

        /// <summary>
        /// Pass OnUserDisconnected to modules
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OnUserDisconnected(object sender, UserInfo e)
        {
            try
            {
                var mpCopy = ModuleProxyList.CloneCollectionWithLock();
                foreach (var moduleProxyBase in mpCopy)
                {
                    ModuleThreadModel model = new ModuleThreadModel()
                    {
                        ModuleProxyBase = moduleProxyBase,
                        UserInfo = e
                    };
                    // Uses Task.Run on the thread pool instead of ThreadManager. Because model is
                    // declared inside the loop, each lambda captures its own proxy rather than the
                    // last one.
                    Task.Run(() => { UserDisconnected(model); });
                }
            }
            catch (Exception ec)
            {
                Console.WriteLine(ec);
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At OnUserDisconnected", ec);
            }
        }

        /// <summary>
        /// Worker for the threads started by MessageReceived. An object that is not a
        /// ModuleThreadModel, or a model without a proxy or message, is ignored. The direct cast
        /// throws InvalidCastException for a module that is not a FeatureModuleBase, and a null
        /// module causes a NullReferenceException; the catch logs both.
        /// </summary>
        private void IncomingMessage(object obj)
        {
            try
            {
                if (obj is ModuleThreadModel model)
                {
                    if (model.ModuleProxyBase == null || model.Message == null) return;
                    ((FeatureModuleBase)model.ModuleProxyBase.GetModuleLoader().Module).IncomingMessage(model.Message);
                }
            }
            catch (Exception ec)
            {
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At IncomingMessage", ec);
            }
        }

        /// <summary>
        /// Turns the moderation event into a session key change. The enum's ToString gives the
        /// member name, so a module reads the mode as text from the "ModerationMode" key.
        /// </summary>
        private void ModerationModeUpdated(object obj)
        {
            try
            {
                if (obj is ModuleThreadModel model)
                {
                    if (model.ModuleProxyBase == null) return;
                    ((FeatureModuleBase)model.ModuleProxyBase?.GetModuleLoader().Module).SessionKeyChanged(
                        new KeyValuePair("ModerationMode", model.ModerationMode.ToString()));
                }
            }
            catch (Exception ec)
            {
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At ModerationModeUpdated", ec);
            }
        }

        /// <summary>
        /// Lock and unlock share the "LockSession" key, sending "1" here and "0" in UnlockSession,
        /// so a module can track lock state from that one key.
        /// </summary>
        private void LockSession(object obj)
        {
            try
            {
                if (obj is ModuleThreadModel model)
                {
                    if (model.ModuleProxyBase == null) return;
                    ((FeatureModuleBase)model.ModuleProxyBase?.GetModuleLoader().Module).SessionKeyChanged(
                        new KeyValuePair("LockSession", "1"));
                }
            }
            catch (Exception ec)
            {
                Console.WriteLine(ec);
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At LockSession", ec);
            }
        }

        /// <summary>
        /// Mirror of LockSession that sends "0". Lock and unlock events run on independent threads,
        /// so when both arrive close together a module may see them in either order.
        /// </summary>
        private void UnlockSession(object obj)
        {
            try
            {
                if (obj is ModuleThreadModel model)
                {
                    if (model.ModuleProxyBase == null) return;
                    ((FeatureModuleBase)model.ModuleProxyBase?.GetModuleLoader().Module).SessionKeyChanged(
                        new KeyValuePair("LockSession", "0"));
                }
            }
            catch (Exception ec)
            {
                Console.WriteLine(ec);
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At UnlockSession", ec);
            }
        }

        /// <summary>
        /// Needs UserInfo as well as the proxy. If OnUserConnected receives a null user, its
        /// threads return without calling the module.
        /// </summary>
        private void UserConnected(object obj)
        {
            try
            {
                if (obj is ModuleThreadModel model)
                {
                    if (model.ModuleProxyBase == null || model.UserInfo == null) return;
                    ((FeatureModuleBase)model.ModuleProxyBase?.GetModuleLoader().Module).UserConnected(model.UserInfo);
                }
            }
            catch (Exception ec)
            {
                Console.WriteLine(ec);
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At OnUserConnected", ec);
            }
        }

        /// <summary>
        /// Uses the same guard and cast as UserConnected and forwards to the module's
        /// UserInfoChanged.
        /// </summary>
        private void UserInfoChanged(object obj)
        {
            try
            {
                if (obj is ModuleThreadModel model)
                {
                    if (model.ModuleProxyBase == null || model.UserInfo == null) return;
                    ((FeatureModuleBase)model.ModuleProxyBase?.GetModuleLoader().Module).UserInfoChanged(model.UserInfo);
                }
            }
            catch (Exception ec)
            {
                Console.WriteLine(ec);
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At UserInfoChanged", ec);
            }
        }

        /// <summary>
        /// Runs on a thread-pool task instead of a ThreadManager thread, but keeps the same guards,
        /// cast and logging as the other workers.
        /// </summary>
        private void UserDisconnected(object obj)
        {
            try
            {
                if (obj is ModuleThreadModel model)
                {
                    if (model.ModuleProxyBase == null || model.UserInfo == null) return;
                    ((FeatureModuleBase)model.ModuleProxyBase?.GetModuleLoader().Module).UserDisconnected(model.UserInfo);
                }
            }
            catch (Exception ec)
            {
                Console.WriteLine(ec);
                RuntimeContext.LogManager?.LogException(new Guid("A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1"), GetType().Name, "At UserDisconnected", ec);
            }
        }

        /// <summary>
        /// Pass OnModulesUpdated to modules
        /// For Hub module manager only
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public abstract void OnModulesUpdated(object sender, EventArgs args);
    }
}
