using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Intel.Alrovel.ClientLauncher.Core
{
    /// <summary>
    /// Where the client's packages are kept: the core packages ({version}.bson) and the extracted
    /// client ("current") under CoreBsonFolder, each module package in Cache\{id}\{id}.bson.
    /// </summary>
    public class CacheManager
    {
        private static CacheManager _instance;
        private Task<Dictionary<string, string>> _cachedFiles;

        public static CacheManager Instance => _instance ?? (_instance = new CacheManager());

        public string CoreBsonFolder { get; }

        public string ModulesCacheFolder { get; }

        private CacheManager()
        {
            CoreBsonFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Intel\Intel Alrovel\Client";
            ModulesCacheFolder = CoreBsonFolder + @"\Cache";
        }

        /// <summary>
        /// The package file whose SHA-256 (BitConverter form, case ignored) is the given hash, or an
        /// empty string. The packages are hashed once, on the first search.
        /// </summary>
        public async Task<string> SearchModuleCached(string hash)
        {
            var cachedFiles = await (_cachedFiles ?? (_cachedFiles = Task.Run(() => LoadCachedFiles())));
            return cachedFiles.FirstOrDefault(x => string.Compare(x.Value, hash?.ToUpper(), StringComparison.Ordinal) == 0).Key ?? string.Empty;
        }

        private Dictionary<string, string> LoadCachedFiles()
        {
            var cachedFiles = new Dictionary<string, string>();
            if (Directory.Exists(CoreBsonFolder))
            {
                foreach (var file in Directory.EnumerateFiles(CoreBsonFolder, "*.bson", SearchOption.AllDirectories))
                {
                    using (var stream = File.OpenRead(file))
                    {
                        cachedFiles[file] = BitConverter.ToString(new SHA256Managed().ComputeHash(stream)).ToUpper();
                    }
                }
            }

            return cachedFiles;
        }
    }
}
