/*
 * Descriptive plugin metadata; VproCheckManager uses Name as the plugin's display name and falls
 * back to ToString when it is blank.
 */
using System;
using Intel.Alrovel.Windows.Core.VproAndPlatformCheck;

namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public class PluginInfo : IPluginInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Company { get; set; }
        public string Copyright { get; set; }
    }
}
