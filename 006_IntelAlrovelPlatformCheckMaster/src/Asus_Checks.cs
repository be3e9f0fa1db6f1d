using System.Collections.Generic;

namespace Intel.Alrovel.PlatformCheck.Master
{
    /// <summary>
    /// Asus platform definitions. The repository holds no Asus entries, so the list is empty.
    /// </summary>
    public static class Asus_Checks
    {
        public static List<Platform> GetPlatforms()
        {
            return new List<Platform>();
        }
    }
}
