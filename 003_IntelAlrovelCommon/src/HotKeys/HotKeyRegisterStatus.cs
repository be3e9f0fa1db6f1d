namespace Intel.Alrovel.Common.HotKeys
{
    /// <summary>
    /// defines the status of the hot key register.
    /// </summary>
    public enum HotKeyRegisterStatus
    {
        /// <summary>
        /// cant register hot key.
        /// </summary>
        Error,
        InvalidArguements = Error,
        /// <summary>
        /// hot key is reserved by widnows os and cant be used for this hot key.
        /// </summary>
        HotKeyTaken,
        /// <summary>
        /// hot key is reserved by the Intel® Alrovel™ solution software and can not be used.
        /// </summary>
        HotKeyReserved,
        /// <summary>
        /// the hot key was already registered for this class; its existing command is returned.
        /// </summary>
        AlreadyExists,
        /// <summary>
        /// the hot key was registered.
        /// </summary>
        Added
    }
}
