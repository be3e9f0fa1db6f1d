namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    ///     Verification Token Status
    /// </summary>
    public enum TokenStatus
    {
        /// <summary>
        ///     Valid
        /// </summary>
        Valid,

        /// <summary>
        ///     Invalid
        /// </summary>
        Invalid,

        /// <summary>
        ///     NotVerified
        /// </summary>
        NotVerified
    }
}
