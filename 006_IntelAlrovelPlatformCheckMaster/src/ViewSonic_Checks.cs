using System.Collections.Generic;

namespace Intel.Alrovel.PlatformCheck.Master
{
    /// <summary>
    /// ViewSonic platform definitions. The repository holds no ViewSonic entries, so the list is empty.
    /// </summary>
    public static class ViewSonic_Checks
    {
        public static List<Platform> GetPlatforms()
        {
            return new List<Platform>();
        }
    }
}
