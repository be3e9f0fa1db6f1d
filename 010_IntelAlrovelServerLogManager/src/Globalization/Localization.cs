namespace Intel.Alrovel.Server.Globalization
{
    using System.Resources;

    /// <summary>
    /// The server's messages, one for each ApiError name (Localization.resx).
    /// </summary>
    public class Localization
    {
        private static ResourceManager resourceMan;

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    // Some ApiError names differ only in case (InvalidOrgId, InvalidOrgID): one key serves both.
                    resourceMan = new ResourceManager("Intel.Alrovel.Server.Globalization.Localization", typeof(Localization).Assembly) { IgnoreCase = true };
                }
                return resourceMan;
            }
        }
    }
}
