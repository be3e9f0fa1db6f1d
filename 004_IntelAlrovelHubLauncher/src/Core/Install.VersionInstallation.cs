/*
 * Provides the shared unpacking steps for hub installers. A subclass decides where packages come
 * from. It then calls ExtractCore to rebuild core binaries from a BSON manifest stream in an
 * emptied folder, or ExtractCachedModule to rebuild one module from a BSON file on disk.
 */
using System;
using System.IO;
using Intel.Alrovel.Windows.Core.Context.Hub;
using Intel.Alrovel.Windows.Core.Manifest;
using Intel.Alrovel.Server.Manifest;

namespace Intel.Alrovel.HubLauncher.Core
{
    public abstract class VersionInstallation
    {
        /// <summary>
        /// A plain delegate property rather than an event: += reads it, combines the handler and
        /// writes it back, and any holder can invoke or replace it.
        /// </summary>
        public EventHandler HubLaunched { get; set; }

        /// <summary>
        /// Installs core and modules if needed
        /// </summary>
        protected abstract void InstallCore();

        /// <summary>
        /// Use manifest with special URLS to install or download modules
        /// </summary>
        protected abstract void InstallModules();

        /// <summary>
        /// Override this method and call it when the version is ready to be installed 
        /// </summary>
        public abstract void InstallVersion();

        /// <summary>
        /// Launch main HUB process
        /// </summary>
        public abstract void LaunchApp();

        protected void ExtractCore(Stream bsonContent, String folder)
        {
            // The folder is emptied first so files from an earlier core do not mix with the new
            // binaries; if cleaning fails it is only logged and extraction still runs.
            CleanFolder(folder);
            new ManifestManager(new BsonManifestSerializer()).GenerateBinariesFromCoreManifest(bsonContent, folder);
        }

        protected void ExtractCachedModule(string fileCached, string moduleType, string moduleId, string baseFolder)
        {
            using (var file = File.OpenRead(fileCached))
            {
                // Each module goes under a per-type subfolder of the base folder, e.g. base
                // X\current, type Foo, id m1 gives X\current\FooModules\m1.
                String path = baseFolder + @"\" + moduleType + @"Modules\" + moduleId;
                ExtractModule(file, path);
            }
        }

        private void ExtractModule(Stream bsonContent, String path)
        {
            new ManifestManager(new BsonManifestSerializer()).GenerateBinariesFromModuleManifest(bsonContent, path);
        }

        /// <summary>
        /// Empties the folder but keeps it, and leaves a missing folder alone. The first failing
        /// delete ends the whole pass with a log entry, so the remaining entries stay in place.
        /// </summary>
        private void CleanFolder(String folder)
        {
            if (!Directory.Exists(folder)) 
            {
                return;
            }

            try
            {
                DirectoryInfo di = new DirectoryInfo(folder);
                foreach (DirectoryInfo dir in di.EnumerateDirectories())
                {
                    dir.Delete(recursive: true);
                }

                foreach (var fi in di.EnumerateFiles())
                {
                    fi.Delete();
                }
            }
            catch (Exception ex)
            {
                HubCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name, "Error cleaning folder " + folder + ", at CleanFolder.", ex);
            }
        }
    }
}
