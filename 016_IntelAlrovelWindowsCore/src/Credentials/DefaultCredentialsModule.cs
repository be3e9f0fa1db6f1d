/*
 * Provides the built-in credentials module. Translate returns the credential unchanged, Load and
 * Unload do nothing, the display may always sleep, and there is no manifest. CredentialsManager's
 * ID lookup can match the fixed ModuleInfo ID, and that manager also calls this module directly as
 * its fallback whenever no other module handles a credential.
 */
using System;
using System.Windows.Threading;
using Intel.Alrovel.Server.Manifest;
using Intel.Alrovel.Common.Module.Common;
using Intel.Alrovel.Common.Module.Credentials;
using ModuleType = Intel.Alrovel.Common.Module.Common.ModuleType;

namespace Intel.Alrovel.Windows.Core.Credentials
{
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once UnusedType.Global
    public class DefaultCredentialsModule : CredentialsModuleBase
    {
        public DefaultCredentialsModule()
        {
            ModuleInfo = new ModuleInfo
            {
                Description = "Default credentials module",
                Copyright = "Copyright (R) Intel Corporation",
                Id = new Guid("DB3FCBCB-8A14-438A-86CD-58FD297F3C7D"),
                Name = "DefaultCredentialsModule",
                Version = new Version(4, 0, 0, 0),
                ModuleType = ModuleType.Authentication,
                SupportedPlatforms = ModuleSupportedPlatform.Room
            };
        }

        public override string Translate(string credential)
        {
            return credential;
        }

        /// <summary>
        /// Only stored; nothing in this class reads it.
        /// </summary>
        public override Dispatcher CurrentUiDispatcher { get; set; }

        public override bool OkToSleepDisplay()
        {
            return true;
        }

        public override ModuleManifest ModuleManifest { get; } = null;
        public override ModuleInfo ModuleInfo { get; }

        public override void Load()
        {
        }

        public override void Unload()
        {
        }
    }
}
