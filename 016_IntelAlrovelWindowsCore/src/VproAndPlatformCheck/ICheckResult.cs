using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public enum VproAndPlatformCheckStateEnum
    {
        /// <summary>
        /// Default state, before any check has run.
        /// </summary>
        None,

        /// <summary>
        /// for the Platform Check/VPro
        /// </summary>
        PluginsNotFound,
        /// <summary>
        /// for the Platform Check/VPro
        /// </summary>
        InvalidPluginsRootFolder,
        /// <summary>
        /// for the Platform Check/VPro
        /// </summary>
        NotIntelSigned,
        /// <summary>
        /// for the Platform Check/VPro
        /// </summary>
        InvalidPluginInstance,
        /// <summary>
        /// for the Platform Check/VPro
        /// </summary>
        UnknownErrorOnLoad,
        /// <summary>
        /// Core check/VPro/ Platform check
        /// </summary>
        MissingSmBiosData,
        /// <summary>
        /// Core check/VPro/ Platform check
        /// </summary>
        LoadSmBiosError,
        /// <summary>
        /// for the Core Check
        /// </summary>
        Success,
        /// <summary>
        /// for the Platform Check/VPro
        /// </summary>
        UnknownErrorOnRun
    }

    /// <summary>
    /// Error codes for the processor generation check.
    /// </summary>
    public enum ProcessorGenerationCheckErrorCode
    {
        None,
        /// <summary>
        /// Returned when parsed strings do not have the expected length.
        /// </summary>
        InvalidStringsLength
    }

    public interface ICheckResult
    {
        /// <summary>
        /// Overall result of the check.
        /// </summary>
        bool ValidPlatformCheck { get; set; }

        string Message { get; set; }

        VproAndPlatformCheckStateEnum State { get; set; }

        /// <summary>
        /// One result per plugin that ran.
        /// </summary>
        List<ISingleCheckResult> PluginResults { get; set; }

        /// <summary>
        /// Plugins that were loaded for the check.
        /// </summary>
        List<IVproAndPlatformCheckPlugin> PluginList { get; set; }
    }
}
