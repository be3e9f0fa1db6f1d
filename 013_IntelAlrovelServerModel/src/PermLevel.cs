namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Alrovel Permission Level
    /// </summary>
    public enum PermLevel
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Read
        /// </summary>
        Read = 0x01,

        /// <summary>
        /// Write
        /// </summary>
        Write = 0x02,

        // Other spellings that callers use for the levels above.
        View = Read,
        ViewLevel = Read,
        ReadOnly = Read,
        AccessPerm = Read,
        User = Read,
        Edit = Write,
        EditPerm = Write,
        ModifyLevel = Write,
        ReadAndModify = Write,
        ReadWrite = Write,
        Create = Write,
        Admin = Write,
        Full = Write
    }
}
