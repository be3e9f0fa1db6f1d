// Stand-in: the platform lists' online update service is outside and cannot be had here. This
// OnlineUpdate, built into 006, has no cache and no download, so it never adds an allowed or a
// blocked entry, and the approved-hardware check stays with the built-in lists.
using System;
using System.Threading.Tasks;

namespace Intel.Alrovel.PlatformCheck.Master
{
    public class OnlineUpdate : IOnlineUpdate
    {
        /// <summary>
        /// No cache is present: nothing to merge.
        /// </summary>
        public PlatformSet GetCachedPlatforms()
        {
            return null;
        }

        /// <summary>
        /// The cache's encryption belongs to the update service, which is not here.
        /// </summary>
        public byte[] AesDecrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes)
        {
            throw new NotSupportedException("The platform list update service is not available.");
        }

        /// <summary>
        /// No downloaded file is ever valid, since none comes from the service.
        /// </summary>
        public bool IsValidFile(string filename)
        {
            return false;
        }

        /// <summary>
        /// The update cannot reach the service, so the cache is never refreshed.
        /// </summary>
        public Task<bool> UpdateCachedPlatformsAsync()
        {
            return Task.FromResult(false);
        }
    }
}
