namespace Intel.Alrovel.Server.Manifest
{
    // background: remains running after end-user disengages
    public enum ModuleType
    {
        /// <summary>
        /// Numeric order matters if values are stored as numbers; add new members at the end.
        /// </summary>
        Feature,
        Background,
        Credentials,
        Connection,
    }
}
