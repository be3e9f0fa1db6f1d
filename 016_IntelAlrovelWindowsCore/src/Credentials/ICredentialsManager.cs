/*
 * Manages credential modules: loading them, reacting to update and crash events, and translating a
 * credential through a module chosen by Guid.
 */
using System;

namespace Intel.Alrovel.Windows.Core.Credentials
{
    public interface ICredentialsManager
    {
        void OnModulesUpdated(object sender, System.EventArgs args);
        void LoadModules();
        string Translate(string credential, Guid credentialsModuleId);
        void OnModuleCrashed(object sender, Guid moduleId);
    }
}
