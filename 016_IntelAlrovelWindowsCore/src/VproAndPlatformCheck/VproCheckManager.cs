/*
 * Singleton that loads signed plugin DLLs from one folder and runs their SKU validation until one
 * plugin passes. The outcome is stored as a CheckResult. GetInstance must be called first because
 * it sets the static folder and logging context. DoVproCheck then fills the result that GetResult
 * returns. Only the first GetInstance call's arguments take effect.
 */
using System;
using System.Collections.ObjectModel;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.VproAndPlatformCheck;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public class VproCheckManager : IVProCheckManager
    {
        /// <summary>
        /// Static, so it is shared by every instance, including ones built with the public
        /// constructor.
        /// </summary>
        public static string PluginsRootFolder { get; set; }

        public VproCheckManager()
        {
        }

        public static VproCheckManager GetInstance(string vProChecksPath, CoreRuntimeContext coreRuntimeContext)
        {
            // The lock ensures concurrent first calls create a single instance.
            lock (Padlock)
            {
                if (_instance == null)
                {
                    PluginsRootFolder = vProChecksPath;
                    _instance = new VproCheckManager();
                    _coreRuntimeContext = coreRuntimeContext;
                }

                return _instance;
            }
        }

        public ICheckResult GetResult()
        {
            // Null until DoVproCheck has run on this instance.
            return _result;
        }

        public void DoVproCheck(IPluginHandler pluginHandler)
        {
            _coreRuntimeContext.LogManager.LogMessage(LogLevel.Debug, ConstClassName, "Doing Vpro Check");

            // A fresh result for each call keeps repeated checks from accumulating entries.
            ICheckResult pcmResult = new CheckResult();
            // Plugins run only if at least one loaded.
            if (LoadPlugins(ref pcmResult, pluginHandler))
            {
                RunPlugins(ref pcmResult, pluginHandler);
            }

            _result = pcmResult;
        }


        /// <summary>
        /// Returns true if any plugin loaded, and every file adds one SingleCheckResult. Example:
        /// two DLLs, one unsigned, give two entries (NotIntelSigned, and None for the loaded one),
        /// one plugin in PluginList, and true.
        /// </summary>
        private bool LoadPlugins(ref ICheckResult pcmResult, IPluginHandler pluginHandler)
        {
            var loadSuccess = false;
            string[] loadedFiles;

            try
            {
                loadedFiles = pluginHandler.GetAssemblyFullNames(PluginsRootFolder);
            }
            catch (Exception ex)
            {
                // A folder failure leaves PluginResults empty and stops loading.
                pcmResult.State = VproAndPlatformCheckStateEnum.InvalidPluginsRootFolder;
                pcmResult.Message = "LoadPlugins: Error at Get Assembly Names: " + ex.Message;
                _coreRuntimeContext.LogManager.LogException(ConstClassName, "LoadPlugins: Error at Get Assembly Names.", ex);

                return false;
            }

            if (loadedFiles.Length > 0)
            {
                foreach (var loadedFile in loadedFiles)
                {
                    ISingleCheckResult singleCheckResult = new SingleCheckResult() {Name = loadedFile};
                    try
                    {
                        // A new thumbprint collection is built for each file.
                        if (pluginHandler.IsIntelSigned(loadedFile, LoadIntelThumbprints()))
                        {
                            var assembly = pluginHandler.LoadFile(System.IO.Path.GetFullPath(loadedFile));

                            if (pluginHandler.CreatePluginObject(assembly) is IVproAndPlatformCheckPlugin plugin)
                            {
                                string pluginName = GetPluginName(plugin);
                                loadSuccess = true;
                                // Renames the entry from file path to plugin name, which
                                // RunPluginForSku later uses to find it.
                                singleCheckResult.Name = pluginName;
                                pcmResult.PluginList.Add(plugin);
                                _coreRuntimeContext.LogManager.LogMessage(LogLevel.Debug, ConstClassName, "'" + pluginName + "' loaded Successfully.");
                            }
                            else
                            {
                                singleCheckResult.State = VproAndPlatformCheckStateEnum.InvalidPluginInstance;
                                _coreRuntimeContext.LogManager.LogMessage(LogLevel.Debug, ConstClassName, "Not instance of IPlugin.Assembly: " + loadedFile);
                            }
                        }
                        else
                        {
                            singleCheckResult.State = VproAndPlatformCheckStateEnum.NotIntelSigned;
                            _coreRuntimeContext.LogManager.LogMessage(LogLevel.Debug, ConstClassName, "Not Intel Signed. Assembly: " + loadedFile);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any load or instantiation error marks only this file and the loop
                        // continues.
                        singleCheckResult.State = VproAndPlatformCheckStateEnum.UnknownErrorOnLoad;
                        _coreRuntimeContext.LogManager.LogException(ConstClassName, "", ex);
                    }
                    finally
                    {
                        // Added in finally so every file is reported whatever the outcome.
                        pcmResult.PluginResults.Add(singleCheckResult);
                    }
                }
            }
            else
                pcmResult.State = VproAndPlatformCheckStateEnum.PluginsNotFound;

            return loadSuccess;
        }

        private Collection<string> LoadIntelThumbprints()
        {
            // Fixed thumbprints accepted by the signature check.
            var lThumbprints = new Collection<string>
            {
                "178154E2F6E4D3E87EBE08F49A98E87C9B63EB9C",
                "7D189C84751AC6EA17FA4A33C1813F7503036A52",
                "AC03A276AF1F750B758208BC254A2838D92E7D63",
                "CC0181AAEA9A49971280DA716D3DCDB30155A6C8"
            };
            return lThumbprints;
        }
        
        private string GetPluginName(IVproAndPlatformCheckPlugin plugin)
        {
            var pluginInfo = plugin.PluginInfo;
            // A null PluginInfo or blank Name falls back to ToString().
            var pluginName = !string.IsNullOrWhiteSpace(pluginInfo?.Name) ? pluginInfo.Name : plugin.ToString();
            return pluginName;
        }

        private void RunPlugins(ref ICheckResult pcmResult, IPluginHandler pluginHandler)
        {
            RunPluginsForSku(pluginHandler, ref pcmResult);
        }
        private void RunPluginsForSku(IPluginHandler pluginHandler, ref ICheckResult pcmResult)
        {
            _coreRuntimeContext.LogManager.LogMessage(LogLevel.Debug, ConstClassName, "Start RunPlugins: ValidateSku");

            // Plugins after the first passing one are not run and keep state None.
            foreach (var plugin in pcmResult.PluginList)
            {
                RunPluginForSku(plugin, pluginHandler, ref pcmResult);
                if (pcmResult.ValidPlatformCheck)//when one vproPlugin pass that's enough.
                {
                    break;
                }
            }

            _coreRuntimeContext.LogManager.LogMessage(LogLevel.Debug, ConstClassName, "Finish RunPlugins: ValidateSku");
        }

        private void RunPluginForSku(IVproAndPlatformCheckPlugin plugin, IPluginHandler pluginHandler, ref ICheckResult pcmResult)
        {
            var pluginName = GetPluginName(plugin);
            // Matches by the name set during loading; if two plugins share a name, both write to
            // the first matching entry.
            var index = pcmResult.PluginResults
                .FindIndex(x => x.Name == pluginName);
            try
            {
                pluginHandler.ValidateSku(plugin);
                // Success means only that ValidateSku returned without throwing.
                pcmResult.ValidPlatformCheck = true;
                pcmResult.PluginResults[index].Valid = true;
                pcmResult.PluginResults[index].State = VproAndPlatformCheckStateEnum.Success;
            }
            catch (SmBiosLoadException ex)
            {
                var message = "Error Running '" + pluginName + "' Plugin:  While Loading SMBios: " + ex.Message;
                _coreRuntimeContext.LogManager.LogMessage(LogLevel.Debug, ConstClassName, message);
                pcmResult.PluginResults[index].State = VproAndPlatformCheckStateEnum.LoadSmBiosError;
            }
            catch (SmBiosDataMissingException ex)
            {
                var message = "Error Running '" + pluginName + "' Plugin: SMBios missing data: " + ex.Message;
                _coreRuntimeContext.LogManager.LogMessage(LogLevel.Debug, ConstClassName, message);
                pcmResult.PluginResults[index].State = VproAndPlatformCheckStateEnum.MissingSmBiosData;
            }
            catch (Exception ex)
            {
                var message = "Critic Error Running '" + pluginName + "' Plugin: " + ex.Message;
                _coreRuntimeContext.LogManager.LogMessage(LogLevel.Debug, ConstClassName, message);
                pcmResult.PluginResults[index].State = VproAndPlatformCheckStateEnum.UnknownErrorOnRun;
            }
        }


        /// <summary>
        /// Guards creation of the singleton.
        /// </summary>
        private static readonly object Padlock = new object();
        private static VproCheckManager _instance;
        private const string ConstClassName = "VproCheckManager";

        private ICheckResult _result;
        /// <summary>
        /// Static, set once by the first GetInstance, and used by every instance for logging.
        /// </summary>
        private static CoreRuntimeContext _coreRuntimeContext;
    }

    /// <summary>
    /// Both lists start empty so the loading code can add without null checks; ValidPlatformCheck
    /// starts false.
    /// </summary>
    internal class CheckResult : ICheckResult
    {
        public bool ValidPlatformCheck { get; set; }
        public string Message { get; set; }
        public VproAndPlatformCheckStateEnum State { get; set; }
        public System.Collections.Generic.List<ISingleCheckResult> PluginResults { get; set; }
        public System.Collections.Generic.List<IVproAndPlatformCheckPlugin> PluginList { get; set; }

        public CheckResult()
        {
            this.PluginResults = new System.Collections.Generic.List<ISingleCheckResult>();
            this.PluginList = new System.Collections.Generic.List<IVproAndPlatformCheckPlugin>();
        }
    }
}
