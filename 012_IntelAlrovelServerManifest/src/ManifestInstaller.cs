/*
 * One installer a module carries: id, paths, bytes and URL, an InstallerFlags string, and whether
 * the module needs it, admin rights or a reboot.
 */
namespace Intel.Alrovel.Server.Manifest
{
    using System;

    [Serializable]
    public class ManifestInstaller
    {
        public Guid InstallerId { get; set; }
        public string SourcePath { get; set; }
        public string TargetPath { get; set; }
        public byte[] InstallerBytes { get; set; }
        public string InstallerFlags { get; set; }
        public bool RequiredForModule { get; set; }
        public bool RequiresAdminPriviledges { get; set; }
        public bool RequiresReboot { get; set; }
        public string InstallerUrl { get; set; }
    }
}
