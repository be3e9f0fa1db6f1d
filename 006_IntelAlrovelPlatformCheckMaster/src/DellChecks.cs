using System.Collections.Generic;

namespace Intel.Alrovel.PlatformCheck.Master
{
    /// <summary>
    /// Dell platform definitions. The repository holds no Dell entries, so the list is empty.
    /// </summary>
    public static class DellChecks
    {
        public static List<Platform> GetPlatforms()
        {
            return new List<Platform>();
        }
    }
}
