namespace Intel.Alrovel.Windows.Core.VproAndPlatformCheck
{
    public static class ValidPlatforms
    {
        public static class Products
        {
            /// <summary>
            /// The HP array holds a single model string.
            /// </summary>
            public static readonly string[] Hp = { "HP EliteDesk 800 G1" };
        }

    }
}
