using System.Collections.Generic;

namespace Intel.Alrovel.PlatformCheck.Master
{
    /// <summary>
    /// Newline platform definitions. The repository holds no Newline entries, so the list is empty.
    /// </summary>
    public static class Newline_Checks
    {
        public static List<Platform> GetPlatforms()
        {
            return new List<Platform>();
        }
    }
}
