/*
 * Source of cached and refreshable platform lists, injectable through MasterPlatformCheck's second
 * constructor in place of OnlineUpdate.
 */
using System.Threading.Tasks;

namespace Intel.Alrovel.PlatformCheck.Master
{
    public interface IOnlineUpdate
    {
        PlatformSet GetCachedPlatforms();

        byte[] AesDecrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes);

        bool IsValidFile(string filename);

        Task<bool> UpdateCachedPlatformsAsync();
    }
}
