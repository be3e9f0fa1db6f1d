using System.Collections.Generic;

namespace Intel.Alrovel.PlatformCheck.Master
{
    /// <summary>
    /// Vestel platform definitions. The repository holds no Vestel entries, so the list is empty.
    /// </summary>
    public static class VestelChecks
    {
        public static List<Platform> GetPlatforms()
        {
            return new List<Platform>();
        }
    }
}
