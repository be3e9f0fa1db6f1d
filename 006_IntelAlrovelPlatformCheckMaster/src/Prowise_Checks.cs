using System.Collections.Generic;

namespace Intel.Alrovel.PlatformCheck.Master
{
    /// <summary>
    /// Prowise platform definitions. The repository holds no Prowise entries, so the list is empty.
    /// </summary>
    public static class Prowise_Checks
    {
        public static List<Platform> GetPlatforms()
        {
            return new List<Platform>();
        }
    }
}
