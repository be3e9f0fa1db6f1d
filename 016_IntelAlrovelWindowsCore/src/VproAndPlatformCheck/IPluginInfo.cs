using System;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    // Interface for information which is stored in the plugin
    public interface IPluginInfo
    {
        /// <summary>
        /// Id and descriptive fields stored in the plugin.
        /// </summary>
        Guid Id { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string Company { get; set; }
        string Copyright { get; set; }
    }
}
