using System;
using System.Windows;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.UiControls.Hub.VproAndPlatformCheck;
using Intel.Alrovel.Windows.Core.Context;
using Intel.Alrovel.Windows.Core.SmBios;
using Intel.Alrovel.UiControls.Lang;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    /// <summary>
    /// Entry point that reads SMBIOS, runs platform and vPro checks, and reports failure.
    /// </summary>
    public static class VproAndPlatformManagersLauncher
    {
        private static readonly string ConstClassName = typeof(VproAndPlatformManagersLauncher).Name;
        private static CoreRuntimeContext _coreRuntimeContext;

        /// <summary>
        /// Validate infrastructure platform based on SMBios data
        /// </summary>
        /// <param name="platformCheckManager">
        /// return platformCheckManger object once the checks have run or in case of override validation
        /// otherwise null
        /// </param>
        /// <param name="vProCheckManager">
        /// return vProCheckManger object once the checks have run or in case of override validation
        /// otherwise null
        /// </param>
        /// <param name="coreRuntimeContext"></param>
        /// <param name="pathToDlls">The path to PlatformChecks folder (with or without last backslash e.g "<path>\PlatformChecks").
        /// If this parameter is not specified the LaunchManagers method will use the executording directory</param>
        /// <param name="showUi">Show UI error message</param>
        /// <param name="overrideChecks"> this flag override platfrom check</param>
        /// <returns>
        /// <see cref="bool"/> The platform check result value 
        /// true is success validation inluding use of override flag set to true
        /// false in case of failure or exeption
        /// </returns>
        public static bool LaunchManagers(out PlatformCheckManager platformCheckManager,
            out VproCheckManager vProCheckManager, CoreRuntimeContext coreRuntimeContext, string pathToDlls = "",
            bool showUi = true, bool overrideChecks = false)
        {
            _coreRuntimeContext = coreRuntimeContext;

            platformCheckManager = null;
            vProCheckManager = null;
            // Override returns true before any check runs; the managers returned are fresh
            // instances with no result.
            if (overrideChecks)
            {
                _coreRuntimeContext.LogManager.LogMessage(LogLevel.Debug, ConstClassName,
                    "vPro and Platform Check Override");
                platformCheckManager = new PlatformCheckManager();
                vProCheckManager = new VproCheckManager();
                return true;
            }

            string pluginsRootFolder;
            var executingDir = string.Empty;

            if (!pathToDlls.Equals(""))
            {
                // For "C:\App\PlatformChecks" the vPro root becomes "C:\App", so vProChecks is
                // looked up beside PlatformChecks.
                pluginsRootFolder = pathToDlls.Replace("\\PlatformChecks", "");
                executingDir = pathToDlls;
            }
            else
            {
                pluginsRootFolder = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                if (pluginsRootFolder != null)
                    executingDir = System.IO.Path.Combine(pluginsRootFolder, "PlatformChecks");
            }

            ISmBiosManager lmanager = new SmBiosManager();
            try
            {
                // A failure here is rethrown, not returned as false, so callers must catch
                // SmBiosLoadException.
                lmanager.GetSmBiosTables();
            }
            catch (Exception ex)
            {
                throw new SmBiosLoadException("Error while Loading the SmBios data. Error: " + ex.Message);
            }

            _coreRuntimeContext.LogManager.LogMessage(LogLevel.Debug, ConstClassName, "LoadSmBiosData: Success");

            var pcm = PlatformCheckManager.GetInstance(executingDir, _coreRuntimeContext);
            // One handler and one SMBIOS read are shared by both managers.
            IPluginHandler pluginHandler = new PluginHandler(lmanager, _coreRuntimeContext);
            pcm.DoPlatformCheck(pluginHandler);

            var pcmResult = pcm.GetResult();
            var validPcmResult = pcmResult.ValidPlatformCheck;

            // With no executable folder the vPro check is skipped and true is returned, whatever
            // the platform result.
            if (pluginsRootFolder == null)
                return true;

            var vproChecksPath = System.IO.Path.Combine(pluginsRootFolder, "vProChecks");
            var vpm = VproCheckManager.GetInstance(vproChecksPath, _coreRuntimeContext);
            vpm.DoVproCheck(pluginHandler);

            var vpmResult = vpm.GetResult();
            platformCheckManager = pcm;
            vProCheckManager = vpm;
                
            // Both checks must pass; either one failing gives false.
            if (!(vpmResult.ValidPlatformCheck && validPcmResult))
            {
                var platformErrorId = string.Empty;
                if (!validPcmResult)
                {
                    // Example: two platform results with states 3 and 5 give " - ID35"; with no
                    // results the overall state is used. Only platform states are appended, never
                    // vPro ones.
                    platformErrorId = " - ID";
                    if (pcmResult.PluginResults.Count > 0)
                        pcmResult.PluginResults.ForEach(x => platformErrorId += (int)x.State);
                    else
                        platformErrorId += (int) pcmResult.State;
                }

                var message = StringResources.U4_VproCheck_IntelAlrovelVproErrorMessage;
                var caption = StringResources.U4_VproCheck_IntelAlrovelVproErrorTitle;
                // With showUi false the failure is reported only by the return value.
                if (showUi)
                {
                    var visualMessage = new MessagesPopUp(caption, message + platformErrorId);
                    visualMessage.ShowDialog();
                }

                return false;
            }
            return true;
        }
    }
}
