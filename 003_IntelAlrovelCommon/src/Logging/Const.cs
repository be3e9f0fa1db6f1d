/*
 * Module identifiers held as GUID-format strings for logging.
 */
namespace Intel.Alrovel.Common.Logging
{
    public static class Const
    {
        /// <summary>
        /// Being const, each value is copied into callers at compile time, so changing one means
        /// rebuilding them.
        /// </summary>
        public const string CommonModule = "A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A1";
        public const string GenericModule = "A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A1A1";
        public const string ScreenSharingModule = "A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A2";
        public const string RemoteViewModule = "A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A3";
        public const string FileSharingModule = "A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A3";
        public const string BackgroundModule = "A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A4";
        public const string WhiteBoardModule = "A0A0A0A0-A0A0-A0A0-A0A0-A0A0A0A0A0A5";
    }
}
