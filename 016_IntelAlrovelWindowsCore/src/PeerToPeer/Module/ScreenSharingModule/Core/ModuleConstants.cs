using Intel.Alrovel.Common.Command;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.ScreenSharingModule.Core
{
    /// <summary>
    /// ModuleConstants class.
    /// </summary>
    public class ModuleConstants
    {
        /// <summary>
        /// The screen sharing module identifier.
        /// </summary>
        public const string ScreenSharingModuleId = "6E74DE91-1458-4793-9110-50DD087E6FCF";

        /// <summary>
        ///     The SW restore constant
        /// </summary>
        public const int SwRestore = 9;

#region Codecs

        /// <summary>
        /// List of supported codecs.
        /// </summary>
        public enum Codecs
        {
            /// <summary>
            /// The rft codec.
            /// </summary>
            Rft = 0,

            /// <summary>
            /// WebRTC codec.
            /// </summary>
            WebRtc = 1,

            /// <summary>
            /// The WebRtc with touchback codec.
            /// </summary>
            WebRtcTouchBack = 2
        }
        #endregion

        /// <summary>
        /// Registry key that maps to the client installation x64.
        /// </summary>
        public const string RegKeyClientInstallX64 = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Intel\Intel Alrovel\Client";

        /// <summary>
        /// Registry key that maps to the client installation.
        /// </summary>
        public const string RegKeyClientInstall = @"HKEY_LOCAL_MACHINE\SOFTWARE\Intel\Intel Alrovel\Client";
    }
}
