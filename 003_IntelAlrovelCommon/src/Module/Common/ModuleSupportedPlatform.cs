using System;

namespace Intel.Alrovel.Common.Module.Common
{
    /// <summary>
    /// Power-of-two flags, so a module can declare several platforms; Undefined means none of them
    /// or an error.
    /// </summary>
    [Flags]
    public enum ModuleSupportedPlatform
    {
        /// <summary>
        /// No platforms defined or error condition
        /// </summary>
        Undefined = 0,

        // Each alias is placed so that ToString still gives its member's own name.
        Room = Windows, // a hub room device runs Windows

        /// <summary>
        /// Windows platform
        /// </summary>
        Windows = 1,

        /// <summary>
        /// OS X platform
        /// </summary>
        Mac = 2,

        /// <summary>
        /// iOS platform
        /// </summary>
        Ios = 4,

        /// <summary>
        /// Android platform
        /// </summary>
        Android = 8,

        /// <summary>
        /// Chrome OS
        /// </summary>
        Chrome = 16,

        /// <summary>
        /// Linux platform
        /// </summary>
        Linux = 32,

        /// <summary>
        /// Every platform above
        /// </summary>
        All = Windows | Mac | Ios | Android | Chrome | Linux,
    }
}
