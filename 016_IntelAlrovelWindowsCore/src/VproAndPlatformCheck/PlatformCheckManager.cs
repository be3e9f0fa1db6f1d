/*
 * Finds plugin assemblies in a folder, loads those that pass a signature check, and runs them
 * until one accepts the platform. GetInstance fixes the folder and runtime context on its first
 * call. DoPlatformCheck then builds a fresh result. LoadPlugins records one entry per candidate
 * file and fills the plugin list, and RunPluginsForSku runs the loaded plugins in order, stopping
 * at the first whose ValidateSku returns without throwing. The finished result replaces the stored
 * one, which GetResult hands out.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Common.PlatformCheck;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public class PlatformCheckManager : IPlatformCheckManager
    {
        private static readonly Object Padlock = new Object();

        private readonly string _constClassName = typeof(PlatformCheckManager).Name;

        /// <summary>
        /// These statics are written only when the singleton is first made and are read by every
        /// instance method.
        /// </summary>
        private static string _pluginsRootFolder;
        private static PlatformCheckManager _instance;
        private ICheckResult _result;

        private static CoreRuntimeContext _coreRuntimeContext;

        /// <summary>
        /// Later calls return the existing instance and ignore both arguments, so the folder and
        /// context of the first caller stay in force.
        /// </summary>
        public static PlatformCheckManager GetInstance(string platformChecksPath, CoreRuntimeContext coreRuntimeContext)
        {
            lock (Padlock)
            {
                if (_instance == null)
                {
                    _pluginsRootFolder = platformChecksPath;
                    _instance = new PlatformCheckManager();
                    _coreRuntimeContext = coreRuntimeContext;
                }
                return _instance;
            }
        }

        /// <summary>
        /// Null until DoPlatformCheck has run; after that, the result of the latest run.
        /// </summary>
        public ICheckResult GetResult()
        {
            return _result;
        }

        public void DoPlatformCheck(IPluginHandler pluginHandler)
        {
            _coreRuntimeContext.LogManager.LogMessage(LogLevel.Information, _constClassName, "Do Platform Check");

            // A new result for each run, so entries from an earlier check never carry over; it is
            // stored only after loading and running finish.
            ICheckResult pcmResult = new CheckResult();

            // Load Plugins
            if (LoadPlugins(ref pcmResult, pluginHandler))
            {
                // Run Plugins Sku Validation
                RunPlugins(ref pcmResult, pluginHandler);
            }

            _result = pcmResult;
        }


        /// <summary>
        /// Returns true only when at least one plugin object was created. The finally block adds an
        /// entry to PluginResults for each candidate, whatever happens to it. The overall State is
        /// set only when the name lookup throws or returns no names.
        /// </summary>
        private bool LoadPlugins(ref ICheckResult pcmResult, IPluginHandler pluginHandler)
        {
            var loadResult = false;
            string[] assemblyNames;

            try
            {
                //Get Assemblies Names to Load
                assemblyNames = pluginHandler.GetAssemblyFullNames(_pluginsRootFolder);
            }
            catch (Exception exc)
            {
                pcmResult.State = VproAndPlatformCheckStateEnum.InvalidPluginsRootFolder;
                pcmResult.Message = "LoadPlugins: Error at Get Assembly Names: " + exc.Message;
                _coreRuntimeContext.LogManager.LogException(_constClassName, "LoadPlugins: Error at Get Assembly Names.", exc);
                return false;
            }

            // An empty name list leaves loadResult false, so DoPlatformCheck skips running
            // plugins.
            if (assemblyNames.Length > 0)
            {
                foreach (var assemblyName in assemblyNames)
                {

                    // The entry starts with the file name. On success it is renamed to the
                    // plugin's friendly name, which is the name RunPluginForSku later searches
                    // for.
                    ISingleCheckResult singlePcmResult = new SingleCheckResult
                    {
                        Name = assemblyName
                    };

                    //Load a single Plugin
                    try
                    {
                        //Check if assembly is signed
                        if (pluginHandler.IsIntelSigned(assemblyName, LoadIntelThumbprints()))
                        {
                            //Load the assembly
                            var assembly = pluginHandler.LoadFile(Path.GetFullPath(assemblyName));

                            //Test if assembly is a check plugin
                            IVproAndPlatformCheckPlugin plugin = pluginHandler.CreatePluginObject(assembly);

                            if (plugin != null)
                            // The instantiation result is not null
                            {
                                var pluginFriendlyName = GetPluginName(plugin);
                                // One loaded plugin is enough for a run, even if other files in
                                // the folder fail.
                                loadResult = true;
                                singlePcmResult.Name = pluginFriendlyName;
                                pcmResult.PluginList.Add(plugin);

                                _coreRuntimeContext.LogManager.LogMessage(LogLevel.Information, _constClassName, "'" + pluginFriendlyName +  "' loaded Successfully.");
                            }
                            else // Error: Not instance of IPlatformCheckPlugin
                            {
                                singlePcmResult.State = VproAndPlatformCheckStateEnum.InvalidPluginInstance;
                                _coreRuntimeContext.LogManager.LogMessage(LogLevel.Information, _constClassName,
                                    "Not instance of IPlatformCheckPlugin." + "Assembly: " + assemblyName);
                            }
                        }
                        else
                        {
                            singlePcmResult.State = VproAndPlatformCheckStateEnum.NotIntelSigned;
                            _coreRuntimeContext.LogManager.LogMessage(LogLevel.Information, _constClassName, "Not Intel Signed. Assembly: " + assemblyName);
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any exception while checking, loading or instantiating marks only this
                        // candidate, and the loop goes on to the next file.
                        singlePcmResult.State = VproAndPlatformCheckStateEnum.UnknownErrorOnLoad;

                        _coreRuntimeContext.LogManager.LogException(_constClassName, "", exc);
                    }
                    finally
                    {
                        pcmResult.PluginResults.Add(singlePcmResult);
                    }
                }
            }
            else
                pcmResult.State = VproAndPlatformCheckStateEnum.PluginsNotFound;

            return loadResult;
        }

        /// <summary>
        /// Built anew for each candidate and passed to IsIntelSigned as the accepted thumbprints;
        /// changing an entry changes which plugin files get loaded.
        /// </summary>
        private Collection<string> LoadIntelThumbprints()
        {
            Collection<string> intelThumbprints = new Collection<string>
            {
                "178154E2F6E4D3E87EBE08F49A98E87C9B63EB9C",
                "7D189C84751AC6EA17FA4A33C1813F7503036A52",
                "AC03A276AF1F750B758208BC254A2838D92E7D63",
                "CC0181AAEA9A49971280DA716D3DCDB30155A6C8"
            };

            return intelThumbprints;
        }

        /// <summary>
        /// Uses PluginInfo.Name when it holds non-blank text and otherwise falls back to
        /// plugin.ToString(), also when PluginInfo is null. For a type that does not override
        /// ToString, that is its full type name.
        /// </summary>
        private string GetPluginName(IVproAndPlatformCheckPlugin plugin)
        {
            IPluginInfo pluginInfo = plugin.PluginInfo;
            string pluginFriendlyName = string.IsNullOrWhiteSpace(pluginInfo?.Name) ? plugin.ToString() : pluginInfo.Name;
            return pluginFriendlyName;
        }

        private void RunPlugins(ref ICheckResult pcmResult, IPluginHandler pluginHandler)
        {
            RunPluginsForSku(pluginHandler, ref pcmResult);
        }

        /// <summary>
        /// Plugins run in load order. The first that validates ends the loop, so later plugins keep
        /// the state recorded at load time.
        /// </summary>
        private void RunPluginsForSku(IPluginHandler pluginHandler, ref ICheckResult pcmResult)
        {
            _coreRuntimeContext.LogManager.LogMessage(LogLevel.Information, _constClassName, "Start RunPlugins: ValidateSku");
            // Start loaded plugins
            foreach (var plugin in pcmResult.PluginList)
            {
                RunPluginForSku(plugin, pluginHandler, ref pcmResult);
                if (pcmResult.ValidPlatformCheck)
                    break;
            }
            _coreRuntimeContext.LogManager.LogMessage(LogLevel.Information, _constClassName, "Finish RunPlugins: ValidateSku");
        }

        /// <summary>
        /// ValidateSku signals failure by throwing. Returning normally marks both the whole check
        /// and this plugin's entry as valid, while the three catches map SMBIOS load errors,
        /// missing SMBIOS data and anything else to their own states.
        /// </summary>
        private void RunPluginForSku(IVproAndPlatformCheckPlugin plugin, IPluginHandler pluginHandler, ref ICheckResult pcmResult)
        {
            var pluginName = GetPluginName(plugin);
            // The entry is found by the same friendly name GetPluginName produced during loading;
            // with two plugins of the same name, both outcomes land on the first matching entry.
            var index = pcmResult.PluginResults.FindIndex(x => x.Name == pluginName);
            try
            {
                pluginHandler.ValidateSku(plugin);

                // ValidPlatformCheck is never set back to false in this class, so one success is
                // final for the run.
                pcmResult.ValidPlatformCheck = true;

                pcmResult.PluginResults[index].Valid = true;
                pcmResult.PluginResults[index].State = VproAndPlatformCheckStateEnum.Success;
            }
            catch (SmBiosLoadException exc)
            {
                string msg = "Error Running '" + pluginName + "' Plugin:  While Loading SMBios: " + exc.Message;
                _coreRuntimeContext.LogManager.LogMessage(LogLevel.Information, _constClassName, msg);
                pcmResult.PluginResults[index].State = VproAndPlatformCheckStateEnum.LoadSmBiosError;
            }
            catch (SmBiosDataMissingException exc)
            {
                string msg = "Error Running '" + pluginName + "' Plugin: SMBios missing data: " + exc.Message;
                _coreRuntimeContext.LogManager.LogMessage(LogLevel.Information, _constClassName, msg);
                pcmResult.PluginResults[index].State = VproAndPlatformCheckStateEnum.MissingSmBiosData;
            }
            catch (Exception exc)
            {
                // Errors here are logged as Information messages with only exc.Message, not
                // through LogException, so no stack trace is written.
                string msg = "Critic Error Running '" + pluginName + "' Plugin: " + exc.Message;
                _coreRuntimeContext.LogManager.LogMessage(LogLevel.Information, _constClassName, msg);
                pcmResult.PluginResults[index].State = VproAndPlatformCheckStateEnum.UnknownErrorOnRun;
            }
        }
    }
}
